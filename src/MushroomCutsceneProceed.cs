/*
 * Trigger that, the first time a player carrying the backpack enters, advances the tutorial
 * mushroom sequence and optionally hides itself half a second later.
 */
using UnityEngine;
using System.Collections;

public class MushroomCutsceneProceed : MonoBehaviour
{
    bool active;
    public bool mushroom;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player" && other.GetComponent<Player>().hasBackpack && !active)
        {
            active = true;
            TutorialMagicMushroom mushSounds = FindObjectOfType<TutorialMagicMushroom>();
            // The mushroom's running coroutines are stopped before Proceed, so they do not run on
            // alongside the next step.
            mushSounds.StopAllCoroutines();
            mushSounds.Proceed();
            if (mushroom)
            {
                StartCoroutine(HideMe(0.5f));
            }
        }
    }

    IEnumerator HideMe(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(false);
    }
}
