/*
 * Runs the grandma conversation as a 25-step state machine. Entering the trigger takes control
 * from the player and starts step 0. Update then advances one step per fresh Submit press, or on
 * its own for steps whose needSubmit is false, but only once canProceed is set by the running
 * PerformActions coroutine or by Proceed. Each PerformActions call does the step's scene actions,
 * waits waitTime[state], switches which character has the talk animation and calls ShowDialogue.
 * ShowDialogue sends the line to Dialogue, or sends the final hint to TutorialDisabling.
 */
using System.Collections;
using UnityEngine;

public class TutorialCutscene : MonoBehaviour
{

    /// <summary>
    /// Number of steps, 0 to 24; sizes both per-step arrays and caps state at 24 in Update.
    /// </summary>
    const int maxStates = 25;
    private bool active = false;
    private bool submitDown = false;
    private int state = 0;
    private Player player;
    private Grandma grandma;
    private bool canProceed;
    /// <summary>
    /// Pause added after a zero-wait step before canProceed is set, so the next press is not
    /// accepted the moment the line appears.
    /// </summary>
    private float defaultWaitTime = 0.2f;
    /// <summary>
    /// Seconds PerformActions waits before showing a step's line; a non-zero value also hides the
    /// current line first.
    /// </summary>
    private float[] waitTime = new float[maxStates];
    /// <summary>
    /// Steps marked false advance without a Submit press as soon as canProceed is set.
    /// </summary>
    private bool[] needSubmit = new bool[maxStates];

    void Start()
    {
        player = FindObjectOfType<Player>();
        grandma = FindObjectOfType<Grandma>();

        // Defaults: every step shows its line at once and waits for Submit.
        for (int i = 0; i < maxStates; i++)
        {
            waitTime[i] = 0f;
            needSubmit[i] = true;
        }

        // Steps 10 and 14, which call grandma.Move, wait 100 s; since needSubmit is false there,
        // they advance once canProceed is set, after that wait or sooner through Proceed.
        waitTime[10] = 100f;
        // Steps 11 and 15 hold grandma's back-facing pose for 1 s and 1.5 s before her line shows.
        waitTime[11] = 1f;
        waitTime[14] = 100f;
        waitTime[15] = 1.5f;

        needSubmit[10] = false;
        needSubmit[14] = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // active is never cleared here, so the cutscene starts only once; the first call uses
        // state 0.
        if (other.tag == "Player" && !active)
        {
            active = true;
            player.inControl = false;
            StartCoroutine(PerformActions(state, waitTime[state]));
        }
    }

    /// <summary>
    /// Marks the current step finished from outside, which lets the 100 s steps move on before
    /// their wait ends.
    /// </summary>
    public void Proceed()
    {
        canProceed = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (active)
        {
            // Proceed if submit button is down and this is not the first up frame
            if ((Input.GetAxisRaw("Submit") != 0 && !submitDown) || !needSubmit[state])
            {
                // A Submit edge or an auto step gets here; submitDown is set either way, so a held
                // key counts only once.
                submitDown = true;
                // State stops at maxStates - 1, so step 24 is final and later presses do nothing.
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


    /// <summary>
    /// Picks the speaker and text for a step. Steps 10 and 14 only turn grandma around, so an empty
    /// message with no speaker is passed on; steps 11 and 15 turn her back before she speaks.
    /// </summary>
    private void ShowDialogue(int state)
    {
        string msg = string.Empty;
        GameObject speaker = null;
        switch (state)
        {
            case 0:
                speaker = grandma.gameObject;
                msg = "Hello traveller! I knew you would come... You are too <color=blue>transparent</color>.";
                break;
            case 1:
                speaker = player.gameObject;
                msg = "What?";
                break;
            case 2:
                speaker = grandma.gameObject;
                msg = "Excuse the pun. I didn't mean to be <color=blue>ghostile</color>.";
                break;
            case 3:
                speaker = player.gameObject;
                msg = "Oh come on. Can you help me somehow, or are you just wasting my time?";
                break;
            case 4:
                speaker = grandma.gameObject;
                msg = "I'm sorry. You drank from the river, right?";
                break;
            case 5:
                speaker = player.gameObject;
                msg = "Yes...";
                break;
            case 6:
                speaker = grandma.gameObject;
                msg = "It happens to all tourists, that's fine!";
                break;
            case 7:
                speaker = grandma.gameObject;
                msg = "You will die in like a week.";
                break;
            case 8:
                speaker = player.gameObject;
                msg = "WHAT?!";
                break;
            case 9:
                speaker = grandma.gameObject;
                msg = "Don't worry! I can heal you easily with a potion I make.";
                break;
            case 10:
            case 14:
                grandma.GetComponent<Animator>().SetBool("back", true);
                break;
            case 11:
                speaker = grandma.gameObject;
                grandma.GetComponent<Animator>().SetBool("back", false);
                msg = "Uhm... Except that the previous guy drank the last one a few minutes ago.";
                break;
            case 12:
                speaker = player.gameObject;
                msg = "No!";
                break;
            case 13:
                speaker = grandma.gameObject;
                msg = "It's alright, I can make a new one!";
                break;
            case 15:
                speaker = grandma.gameObject;
                grandma.GetComponent<Animator>().SetBool("back", false);
                msg = "Uhm, I also spent the last mushroom on it.";
                break;
            case 16:
                speaker = player.gameObject;
                msg = "No!!!";
                break;
            case 17:
                speaker = grandma.gameObject;
                msg = "No need to panic! It grows right here, in a cave...";
                break;
            case 18:
                speaker = grandma.gameObject;
                msg = "However, I'm too old to go hiking now. Could you bring it yourself?";
                break;
            case 19:
                speaker = player.gameObject;
                msg = "I guess I don't really have a choice.";
                break;
            case 20:
                speaker = grandma.gameObject;
                msg = "That's the <color=blue>spirit</color>!";
                break;
            case 21:
                speaker = player.gameObject;
                msg = "Argh.";
                break;
            case 22:
                speaker = grandma.gameObject;
                msg = "And by the way, you can change back from the ghost form any time!";
                break;
            case 23:
                speaker = grandma.gameObject;
                msg = "You will need your human form to carry the mushroom. Here, take my backpack.";
                break;
            case 24:
                // The last step hides the dialogue box and sends its Enter hint through
                // TutorialDisabling instead.
                FindObjectOfType<Dialogue>().TriggerMessage(string.Empty, false);
                msg = "Press <color=yellow>Enter</color> to change between ghost form and human form.";
                break;
			default:
				break;
        }

        if (state == 24)
        {
            FindObjectOfType<TutorialDisabling>().TriggerMessage(msg, true);
        }
        else
        {
            FindObjectOfType<Dialogue>().TriggerMessage(msg, true, 0f, speaker);
        }
    }

    /// <summary>
    /// Runs one step in three phases: scene actions, the wait, then the talk animations and line.
    /// canProceed is set only at the end, so Update cannot start the next step while this one runs
    /// unless Proceed is called.
    /// </summary>
    private IEnumerator PerformActions(int state, float wait)
    {
        if (wait != 0f)
        {
            FindObjectOfType<Dialogue>().TriggerMessage(string.Empty, false);
        }

        switch (state)
        {
            case 0:
                // Deactivating the TutorialFlyIntoHouse object stops its FixedUpdate from moving
                // the player any further.
                FindObjectOfType<TutorialFlyIntoHouse>().gameObject.SetActive(false);
                player.flyingIntoHouse = false;
                break;
            case 10:
                grandma.GetComponent<Animator>().SetBool("talk", false);
                // Grandma stops talking and calls Move; her back pose is set by this step's
                // ShowDialogue once the wait ends.
                grandma.Move(-2.5f);
                break;
            case 11:
                // Faces grandma away and stops her walk animation for the short pause before step
                // 11's line.
                grandma.GetComponent<Animator>().SetBool("back", true);
                grandma.GetComponent<Animator>().SetBool("moving", false);
                break;
            case 14:
                grandma.GetComponent<Animator>().SetBool("talk", false);
                grandma.Move(-3f);
                break;
            case 15:
                grandma.GetComponent<Animator>().SetBool("back", true);
                grandma.GetComponent<Animator>().SetBool("moving", false);
                break;
            case 23:
                // Grandma drops the backpack before her line telling the player to take it.
                grandma.DropBackpack();
                break;
            case 24:
                // Form changing is enabled together with the Enter hint.
                player.cutsceneChangeForm = true;
                player.canChangeForm = true;
                break;
            default:
                break;
        }

        yield return new WaitForSeconds(wait);

        // After the wait, the speaker's talk animation is switched on and the listener's off;
        // steps 10 and 14 are not listed and leave both as they are.
        switch (state)
        {
            case 0:
            case 2:
            case 4:
            case 6:
            case 7:
            case 9:
            case 11:
            case 13:
            case 15:
            case 17:
            case 18:
            case 20:
            case 22:
            case 23:
                player.animator.SetBool("talk", false);
                grandma.GetComponent<Animator>().SetBool("talk", true);
                break;
            case 1:
            case 3:
            case 5:
            case 8:
            case 12:
            case 16:
            case 19:
            case 21:
                player.animator.SetBool("talk", true);
                grandma.GetComponent<Animator>().SetBool("talk", false);
                break;
            case 24:
                player.animator.SetBool("talk", false);
                grandma.GetComponent<Animator>().SetBool("talk", false);
                break;
            default:
                break;
        }

        

        ShowDialogue(state);
        // Zero-wait steps get the short default pause; steps that already waited are ready at
        // once.
        if (wait == 0f)
        {
            yield return new WaitForSeconds(defaultWaitTime);
        }
        canProceed = true;
    }
}
