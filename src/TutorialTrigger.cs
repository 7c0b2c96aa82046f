/*
 * While the player stays in the trigger, repeats a TutorialDisabling message with its show flag
 * and timer. It passes gameobj, or this object if none is set, to be deactivated at once or when
 * the timer ends.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{

    public string message;
	public bool startingTrigger;
	public float timer;
    public GameObject gameobj;

    private TutorialDisabling script;

    void Awake()
    {
        script = FindObjectOfType<TutorialDisabling>();
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if(other.tag == "Player")
        {
            if (gameobj == null)
            {
                gameobj = gameObject;
            }
            script.TriggerMessage(message, startingTrigger, timer, gameobj);
        }
    }
}
