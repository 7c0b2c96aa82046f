/*
 * A fly swarm that makes the player drop the backpack on contact and pushes a loose backpack out
 * of its area sideways.
 */
using UnityEngine;

public class Flies : MonoBehaviour {
    BoxCollider2D collider;
	// Use this for initialization
	void Start () {
        collider = GetComponent<BoxCollider2D>();
        // Starting at a random normalized time keeps several swarms from animating in step.
        GetComponent<Animator>().Play("Flies", -1, Random.Range(0.0f,1.0f));
	}

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.5f, 1.0f, 1.0f, 0.7f);
        Gizmos.DrawCube(transform.position + new Vector3(8,-8,0), new Vector3(16,16,0));
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if(other.tag == "Player")
        {
            FindObjectOfType<Player>().DropBackpack();
        }

        if(other.tag == "Backpack" && !(FindObjectOfType<Player>().hasBackpack))
        {
            // The swarm's center is taken 8 units right of the transform, matching the gizmo's
            // 16-wide square. Sign 1 means the backpack is left of center: with backpack max.x 105
            // and collider min.x 100, amount is 5 and it moves 5 left. Otherwise amount is
            // negative and the backpack moves right.
            float sign = Mathf.Sign(transform.position.x+8 - other.transform.position.x);
            float amount;
            if (sign == 1)
                amount = other.bounds.max.x - collider.bounds.min.x;
            else
                amount = other.bounds.min.x - collider.bounds.max.x;
               
            other.transform.Translate(amount * Vector2.left);
        }
    }

}
