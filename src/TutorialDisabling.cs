/*
 * Shows or hides a tutorial message box with its background, optionally hiding it again after a
 * timer. The shorter TriggerMessage overloads pass to the four-argument one, and Start hides the
 * box when the scene begins.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDisabling : MonoBehaviour
{

    public GameObject Background;
    public GameObject MessageBox;

    private void Start()
    {
        TriggerMessage(string.Empty, false);
    }

    public void TriggerMessage(string message, bool state)
    {
        TriggerMessage(message, state, 0f, null);
    }

    public void TriggerMessage(string message, bool state, float timer)
    {
        TriggerMessage(message, state, timer, null);
    }

    public void TriggerMessage(string message, bool state, float timer, GameObject trigger)
    {
        Background.SetActive(state);
        MessageBox.SetActive(state);
        // Stopping earlier timers means only the latest timed message can hide the box.
        StopAllCoroutines();
        MessageBox.GetComponent<Text>().text = message;
		if (timer != 0f)
		{
			StartCoroutine(DisableMessage(message, timer, trigger));
		}
        else if(trigger)
        {
            trigger.SetActive(false);
        }
    }

    IEnumerator DisableMessage(string message, float timer, GameObject trigger)
    {
        yield return new WaitForSeconds(timer);
        
        if (trigger){
            trigger.SetActive(false);
        }
        // Hides the box only if the text is still this message, so a newer message shown meanwhile
        // stays visible.
        if (MessageBox.GetComponent<Text>().text == message)
        {
            Background.SetActive(false);
            MessageBox.SetActive(false);
        }
    }
}
