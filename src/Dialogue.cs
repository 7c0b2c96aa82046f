/*
 * Shows and hides a dialogue box built from a background and two message objects, writes the text
 * into the first message's Text component, and can point an animated icon at a speaker. All
 * overloads forward to the four-argument TriggerMessage. A nonzero timer starts a delayed hide
 * coroutine, and each new call cancels any pending one before doing its own work.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Dialogue : MonoBehaviour
{
    public GameObject Background;
    public GameObject MessageBox;
    public GameObject MessageBox2;
    public GameObject pointer;

    void Start()
    {
        // Calling with empty text and false hides the box, icon included, so the scene starts with
        // no dialogue showing.
        TriggerMessage(string.Empty, false);
    }

    public void TriggerMessage(string message, bool state)
    {
        TriggerMessage(message, state, 0, null);
    }

    public void TriggerMessage(string message, bool state, float timer)
    {
        TriggerMessage(message, state, timer, null);
    }

    /// <summary>
    /// Every overload lands here; a nonzero timer hides the box after that many seconds.
    /// </summary>
    public void TriggerMessage(string message, bool state, float timer, GameObject person)
    {
        Background.SetActive(state);
        MessageBox.SetActive(state);
        MessageBox2.SetActive(state);

        // Cancels a timed hide left over from an earlier message, so an old timer cannot close
        // this new one early.
        StopAllCoroutines();

        MessageBox.GetComponent<Text>().text = message;
        if (timer != 0f)
        {
            StartCoroutine(DisableMessage(message, timer, null));
        }

        if(person != null)
        {
            pointer.SetActive(state);
            // Layer -1 with normalized time 0 restarts the icon animation from its first frame on
            // each call.
            pointer.GetComponent<Animator>().Play("DialogueIcon", -1, 0f);
            // The icon sits 16 units above the speaker's position.
            pointer.transform.position = person.transform.position + (16 * Vector3.up);
        }
        else
        {
            pointer.SetActive(false);
        }
    }

    IEnumerator DisableMessage(string message, float timer, GameObject trigger)
    {
        yield return new WaitForSeconds(timer);
        if (trigger)
            trigger.SetActive(false);
        // Hides the box only if the shown text still matches this coroutine's message, so a
        // different message set in the meantime stays up.
        if(MessageBox.GetComponent<Text>().text == message)
        {
            Background.SetActive(false);
            MessageBox.SetActive(false);
            MessageBox2.SetActive(false);
        }
            
    }
}
