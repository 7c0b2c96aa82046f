/*
 * Runs the cave-collapse sequence once the player stands in the trigger carrying the backpack;
 * without the backpack, a 3 s reminder is shown instead. Its eleven steps advance on Submit edges
 * or needSubmit false entries, gated by canProceed. PerformActions drives the player's movement
 * flags, animations, sounds, explosions and a shake counter that Update decays. Step 5 calls
 * TutorialCaveFallDown.FallDown. Update also follows Game.current.soundvol, so volume changes
 * apply while the sequence runs.
 */
using System.Collections;
using UnityEngine;

public class TutorialMagicMushroom : MonoBehaviour
{
    private bool active = false;
    private bool submitDown = false;
    private int state = 0;
    private Player player;
    private AudioSource audiosrc;
    private bool canProceed;
    private TutorialCaveFallDown caveFallDown;
    private float defaultWaitTime = 0.2f;
    int maxStates = 11;
    /// <summary>
    /// Seconds waited before each line; steps 0 and 3 wait 10 s unless Proceed sets canProceed
    /// sooner.
    /// </summary>
    float[] waitTime = new float[] { 10f, 1.4f, 0.2f, 10f, 1f, 0.3f, 0.9f, 3f, 0f, 0f, 0f };
    /// <summary>
    /// Only steps 1, 4, 8 and 9, the four with lines, wait for Submit; the rest advance on their
    /// own.
    /// </summary>
    bool[] needSubmit = new bool[] { false, true, false, false, true, false, false, false, true, true, false };
    private float soundvol;

    public GameObject magicMushroom;
    public AudioClip rumbleSound;
    public AudioClip earthquakeSound;
    public GameObject[] explosions;
    /// <summary>
    /// Remaining shake. Update lowers it by decreaseFactor per second, so 10 lasts about 1.4 s and
    /// 20 about 2.9 s.
    /// </summary>
    private float shake = 0f;
    /// <summary>
    /// Radius of each frame's random camera offset.
    /// </summary>
    private float shakeAmount = 5f;
    private float decreaseFactor = 7f;

    void Start()
    {
        player = FindObjectOfType<Player>();
        audiosrc = GetComponent<AudioSource>();
        caveFallDown = FindObjectOfType<TutorialCaveFallDown>();
        // Must be found before it is hidden, since FindObjectOfType skips inactive objects; step 1
        // activates it again.
        caveFallDown.gameObject.SetActive(false);

        // Set sound volume
        soundvol = Game.current.soundvol;
        // Applies the saved effects volume before any clip plays.
        SetSoundVolume(soundvol);
    }


    // Set sfx volume
    public void SetSoundVolume(float vol)
    {
        audiosrc.volume = vol;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "Player" && !active)
        {
            // Without the backpack, the reminder is sent again on each contact callback, which
            // restarts its 3 s timer.
            if (player.hasBackpack)
            {
                active = true;
                player.inControl = false;
                player.forceRunningRight = true;
                StartCoroutine(PerformActions(state, waitTime[state]));
            }
            else
            {
                FindObjectOfType<TutorialDisabling>().TriggerMessage("You forgot the <color=yellow>backpack</color>!", true, 3f);

            }
        }
    }

    public void Proceed()
    {
        canProceed = true;
    }

    IEnumerator DisableExplosions(float wait)
    {
        yield return new WaitForSeconds(wait);
        foreach (GameObject g in explosions)
        {
            g.SetActive(false);
        }
    }

    void Update()
    {
        if (active)
        {
            // Update sound
            if (soundvol != Game.current.soundvol)
            {
                soundvol = Game.current.soundvol;
                SetSoundVolume(soundvol);
            }

            // Proceed if submit button is down and this is not the first up frame
            if ((Input.GetAxisRaw("Submit") != 0 && !submitDown) || !needSubmit[state])
            {
                submitDown = true;
                // Step 10 is final; later presses do nothing.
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

            // Camera shake magic here
            if (shake > 0)
            {
                // Adds a random offset inside a sphere of radius shakeAmount each frame, then pins
                // z to -10 on the next line.
                Camera.main.transform.localPosition += Random.insideUnitSphere * shakeAmount;
                Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, -10);
                shake -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                // Clamps a negative remainder back to 0.
                shake = 0.0f;
            }
        }
    }

    /// <summary>
    /// Sets the player's talk pose to match the line; each line step swaps one pose bool for
    /// another, and steps without a line clear talk and show nothing.
    /// </summary>
    void ShowDialogue(int state)
    {
        string msg = string.Empty;
        bool disp = true;
        switch (state)
        {
            case 1:
                player.animator.SetBool("talk", true);
                msg = "That was pretty easy.";
                break;
            case 4:
                player.animator.SetBool("talk", false);
                player.animator.SetBool("talkSuspicious", true);
                msg = "What the...?";
                break;
            case 8:
                player.animator.SetBool("talkSuspicious", false);
                player.animator.SetBool("talkScared", true);
                msg = "Oh my god! The cave fell down!";
                break;
            case 9:
                player.animator.SetBool("talkScared", false);
                player.animator.SetBool("talk", true);
                msg = "Well, I guess I'll need to find another way out.";
                break;
            default:   
                player.animator.SetBool("talk", false);
                disp = false;
                break;
        }

        FindObjectOfType<Dialogue>().TriggerMessage(msg, disp, 0f, player.gameObject); 
    }

    IEnumerator PerformActions(int state, float wait)
    {
        // A non-zero wait hides the line and resets all three talk poses before the pause.
        if (wait != 0f)
        {
            FindObjectOfType<Dialogue>().TriggerMessage(string.Empty, false);
            player.animator.SetBool("talk", false);
            player.animator.SetBool("talkSuspicious", false);
            player.animator.SetBool("talkScared", false);
        }

        switch (state)
        {
            case 1:
                player.forceRunningRight = false;
                player.animator.SetTrigger("bend");
                // Activating the collapse object here lets step 5 call FallDown on it.
                caveFallDown.gameObject.SetActive(true);
                // Play animation of picking up mushroom 
                break;
            case 2:
                // The walk left continues until step 4 clears the flag.
                player.forceRunningLeft = true;
                // Player walks back a bit
                break;
            case 3:
                shake = 10f;
                audiosrc.clip = rumbleSound;
                audiosrc.Play();
                break;
            case 4:
                player.forceRunningLeft = false;
                // Player stops and disabled moving
                break;
            case 5:
                foreach (GameObject g in explosions)
                {
                    g.SetActive(true);
                }
                // The explosion objects stay visible for 1 s.
                StartCoroutine(DisableExplosions(1f));

                player.forceRunningLeft = true;
                shake = 20f;
                audiosrc.clip = earthquakeSound;
                audiosrc.Play();

                caveFallDown.FallDown();

                // Play earthquake sound and shake camera
                // Explode cave
                break;
            case 6:
                player.animator.Play("PlayerTakeoff", -1, 0f);
                player.Jump();
                player.animator.Play("PlayerTakeoff", -1, 0f); // Make it stop after the jump animation
                // Make player take off
                break;
            case 7:
                player.forceRunningLeft = false;
                // Player can move back
                break;
            case 10:
                player.ReturnControl();
                // Player has control but cant change forms yet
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
