/*
 * Fires the Animator's "fly" trigger after a random rest between minRestTime and maxRestTime
 * seconds, then restarts the count with a fresh rest time.
 */
using UnityEngine;

public class Bat : MonoBehaviour {
	
	private float time, targetTime;
	public float minRestTime = 20f, maxRestTime = 30f;
	
	void Start () {
		targetTime = Random.Range (minRestTime, maxRestTime);
	}
	
	void Update () {
		time += Time.deltaTime;
		if (time >= targetTime) {
			GetComponent<Animator>().SetTrigger("fly");
			targetTime = Random.Range(minRestTime, maxRestTime);
			time = 0f;
		}
	}
	
	//Show sound radius
	void OnDrawGizmos() {
		float d = 4f;
		Gizmos.color = Color.magenta;
		// Draws a 4-unit cube offset by -2 on every axis from the bat.
		Gizmos.DrawCube(transform.position - Vector3.one*(d/2), Vector3.one*d);
	}
}
