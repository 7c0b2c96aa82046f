/*
 * Plays the seven-step river-drinking sequence when the player enters the trigger, stopping the
 * forced run to the right. Update advances state on a fresh Submit press or a needSubmit false
 * entry, gated by canProceed from PerformActions. Each step fires a player animator trigger, waits
 * waitTime[state] seconds, then shows the player's line on odd steps. The last step returns
 * control, turns the player into a ghost, shows a 3 s flying hint and deactivates this object.
 */
using System.Collections;
using UnityEngine;

public class TutorialDrinkWater : MonoBehaviour
{
    private bool active = false;
    private bool submitDown = false;
    private int state = 0;
    private Player player;
    private Grandma grandma;
    private bool canProceed;
    private float defaultWaitTime = 0.2f;

    /// <summary>
    /// Must match both array lengths. Even steps run on their own after their waits; odd steps show
    /// a line and wait for Submit.
    /// </summary>
    int maxStates = 7;
    bool[] needSubmit = new bool[] { false, true, false, true, false, true, false };
    float[] waitTime = new float[] { 2f, 0f, 1.5f, 0f, 1.2f, 0f, 0f };


    void Start()
    {
        player = FindObjectOfType<Player>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Starts once; entering again while active does nothing.
        if (other.tag == "Player" && !active)
        {
            active = true;
            player.forceRunningRight = false;
            StartCoroutine(PerformActions(state, waitTime[state]));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (active)
        {
            // Proceed if submit button is down and this is not the first up frame
            if ((Input.GetAxisRaw("Submit") != 0 && !submitDown) || !needSubmit[state])
            {
                submitDown = true;
                // Entries with needSubmit false still wait here for canProceed.
                if (state < maxStates - 1 && canProceed)
                {
                    ++state;
                    canProceed = false;
                    StartCoroutine(PerformActions(state, waitTime[state]));
                }
            }

            // Update submit down
            if (Input.GetAxisRaw("Submit") == 0)
            {
                submitDown = false;
            }
        }
    }

    private void ShowDialogue(int state)
    {
        string msg = string.Empty;
        bool disp = true;
        switch (state)
        {
            case 1:
                msg = "I feel weird... What kind of water is this?";
                break;
            case 3:
                msg = "Oouch! ... What is going on?!";
                break;
            case 5:
                msg = "What is this?!";
                break;
            default:
                disp = false;
                break;
        }
        
        // Steps without a line pass an empty message with disp false.
        FindObjectOfType<Dialogue>().TriggerMessage(msg, disp, 0f, player.gameObject);
    }

    private IEnumerator PerformActions(int state, float wait)
    {
        if (wait != 0f)
        {
            FindObjectOfType<Dialogue>().TriggerMessage(string.Empty, false);
        }

        switch (state)
        {
            case 0:
                player.animator.SetTrigger("drink");
                break;
            case 1:
                player.animator.SetTrigger("tutTalk1");
                break;
            case 2:
                player.animator.SetTrigger("tutChange1");
                break;
            case 3:
                player.animator.SetTrigger("tutTalk2");
                break;
            case 4:
                player.animator.SetTrigger("tutChange2");
                break;
            case 6:

                player.animator.SetTrigger("tutEndOfChange");
                active = false;
                player.ReturnControl();
                player.ChangeToGhost();
                FindObjectOfType<Dialogue>().TriggerMessage(string.Empty, false);
                // The 3 s timer lets TutorialDisabling hide this hint by itself.
                FindObjectOfType<TutorialDisabling>().TriggerMessage("You can fly freely as the ghost using <color=yellow>WASD</color> or <color=yellow>arrow keys</color>", true, 3f);

                // Deactivating the object also stops this coroutine, so step 6 never reaches its
                // ShowDialogue or canProceed.
                gameObject.SetActive(false);

                break;
            default:
                break;
        }

       

        yield return new WaitForSeconds(wait);
        
        ShowDialogue(state);
        if (wait == 0f)
        {
            // Zero-wait steps pause briefly before the next press is accepted.
            yield return new WaitForSeconds(defaultWaitTime);
        }
        canProceed = true;
    }
}
