/*
 * Alternates a spider between resting and hanging. After a random rest time it fires rappelDown.
 * After a random time from the swing range it fires rappelUp, and the cycle repeats.
 */
using UnityEngine;

public class Spider : MonoBehaviour {

    public float minRestTime;
    public float maxRestTime;
    public float minSwings;
    public float maxSwings;

    private float time = 0;
    private float targetTime;
    private Animator animator;
    private bool rappeled = false;

	void Start () {
        targetTime = Random.Range(minRestTime, maxRestTime);
        animator = GetComponent<Animator>();
	}

	void Update () {
        time += Time.deltaTime;
        if (!rappeled)
        {
            if (time >= targetTime)
            {
                animator.SetTrigger("rappelDown");
                // minSwings and maxSwings are used as seconds here, since they are compared with
                // accumulated time.
                targetTime = Random.Range(minSwings, maxSwings);
                time = 0;
                rappeled = true;
            }
        }
        else
        {
            if (time >= targetTime)
            {
                animator.SetTrigger("rappelUp");
                targetTime = Random.Range(minRestTime, maxRestTime);
                time = 0;
                rappeled = false;
            }
        }
	}
}
