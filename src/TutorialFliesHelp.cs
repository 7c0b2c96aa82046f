/*
 * Runs grandma's three-step warning about flies when the player enters the trigger. Entering takes
 * control away, hides any TutorialDisabling hint and starts step 0. Each later step needs a fresh
 * Submit press and canProceed from the previous PerformActions, which both callers start with a 0
 * s wait, so only the default pause applies. Steps 0 and 1 show grandma's lines; step 2 returns
 * control, allows form changes and shows no line.
 */
using System.Collections;
using UnityEngine;

public class TutorialFliesHelp : MonoBehaviour
{
	private bool active = false;
	private bool submitDown = false;
	private int state = 0;
	private Player player;
	private Grandma grandma;
	private bool canProceed;
	private float defaultWaitTime = 0.2f;
	/// <summary>
	/// Caps state at 2, the final step.
	/// </summary>
	int maxStates = 3;

	// Use this for initialization
	void Start()
	{
		player = FindObjectOfType<Player>();
		grandma = FindObjectOfType<Grandma>();
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "Player" && !active)
		{
			active = true;
			player.inControl = false;
            FindObjectOfType<TutorialDisabling>().TriggerMessage(string.Empty, false);

            StartCoroutine(PerformActions(state, 0f));
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (active)
		{
			// Proceed if submit button is down and this is not the first up frame
			if (Input.GetAxisRaw("Submit") != 0 && !submitDown)
			{
				submitDown = true;
				if (state < maxStates - 1 && canProceed)
				{
					++state;
					canProceed = false;
					StartCoroutine(PerformActions(state, 0f));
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
			case 0:
                grandma.GetComponent<Animator>().SetBool("talk", true);
                grandma.dir = -1;
				msg = "And avoid <color=red>flies</color>!";
				break;
			case 1:
				msg = "They will plunder the mushroom if they reach it, even if it's in the bag!";
				break;
			default:
                // The final step clears grandma's talk animation and passes an empty message with
                // disp false.
                grandma.GetComponent<Animator>().SetBool("talk", false);
                disp = false;
				break;
		}

        FindObjectOfType<Dialogue>().TriggerMessage(msg, disp, 0f, grandma.gameObject);
    }

	private IEnumerator PerformActions(int state, float wait)
	{
		if (wait != 0f)
		{
			FindObjectOfType<Dialogue>().TriggerMessage(string.Empty, false);
		}

		// Only step 2 acts before its line; steps 0 and 1 do nothing here.
		switch (state)
		{
			case 0:
				break;
			case 1:
				break;
			case 2:
				player.ReturnControl();
				player.canChangeForm = true;
				break;
			default:
				break;
		}

		yield return new WaitForSeconds(wait);
		ShowDialogue(state);
		if (wait == 0f)
		{
			yield return new WaitForSeconds(defaultWaitTime);
		}
		canProceed = true;
	}
}
