/*
 * Fires the animator's "show" trigger at random intervals. Each wait is drawn between minRestTime
 * and maxRestTime seconds, and elapsed time resets after each trigger.
 */
using UnityEngine;

public class HoleJumpscare : MonoBehaviour {
    float time;
    float targetTime;

    public float minRestTime = 20f;
    public float maxRestTime = 30f;
    void Start()
    {
        targetTime = Random.Range(minRestTime, maxRestTime);
    }
	// Update is called once per frame
	void Update () {
        time += Time.deltaTime;

        if(time >= targetTime)
        {
            GetComponent<Animator>().SetTrigger("show");
            targetTime = Random.Range(minRestTime, maxRestTime);
            time = 0.0f;
        }
	}

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Marks the spot with a small red cube offset (16, -16) from the transform.
        Gizmos.DrawCube(transform.position + new Vector3(16, -16, 0), Vector3.one * 3);
    }
}
