/*
 * Controls the player character, which switches between a gravity-bound human and a free-flying
 * ghost. Update reads input, or uses a forced direction while entering or exiting a level or
 * during cutscenes. It also handles form switching, door travel, landing, jumping, dropping
 * through platforms, the backpack and interaction. FixedUpdate turns that input into a velocity
 * and passes it to Controller2D. The "Down" flags latch each button, so a press acts once and must
 * be released before it acts again. Trigger callbacks track flies, the current interactive object,
 * item pickup and backpack pickup. A coroutine replaces the Animator whenever the backpack is
 * taken or dropped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Controller2D))]
public class Player : MonoBehaviour {

    public AudioSource headBumpSound;
    public AudioSource landSound;
    public AudioSource jumpSound;

    public AudioSource backpackDropSound;
    public AudioSource backpackPickupSound;

    public AudioSource toGhostFormSound;
    public AudioSource toHumanFormSound;

    public float jumpHeight = 52;
    private bool jumpDown = false;
    public float timeToJumpApex = 0.4f;
    public float moveSpeed = 110;
    public float flySpeed = 130;
    public float boxPushingSpeed = 50;

    private bool switchFormDown = false;
    private bool interactDown = false;
    private bool backpackDown = false;
    private bool platformFallDown = false;

    /// <summary>
    /// Blocks automatic pickup of a backpack just dropped as a human, until the player leaves its
    /// trigger.
    /// </summary>
    private bool justDroppedBackpack = false;

    private int humanSortingOrder = 200;
    private int ghostSortingOrder = 1000;
    public bool inFlies = false;

    private float soundvol = 0f;
    private Color normalColor;

    private float gravity;
    private float jumpVelocity;

    [HideInInspector]
    public bool forceRunningRight = false;
    [HideInInspector]
    public bool forceRunningLeft = false;
    [HideInInspector]
    public bool flyingIntoHouse = false;
    private int dir = 1;

    public Vector3 velocity;

    public bool hasBackpack = true;
    public bool isGhost = false;
    public RuntimeAnimatorController playerWithoutBackpack;
    public RuntimeAnimatorController playerWithBackpack;
    [HideInInspector]
    public Animator animator;
    public bool startingDirectionRight = true;
    public bool exitingDirectionRight = true;
    /// <summary>
    /// Item GameObjects picked up by walking over them. PickupItem and DropItem keep this list and
    /// the UI in step.
    /// </summary>
    public ArrayList collectedItems;
    public GameObject specialItem;
    public bool hasSpecialItem = false;
    public bool onGround = false;
    public bool isRunning = false;
    public bool isPushing = false;

    //Items
    public GameObject sprite;
    public GameObject backpack;

    private Controller2D controller;
    private UIController ui;

    //Input
    private Vector2 input;
    /// <summary>
    /// When false, Update uses scripted input and skips jumping, backpack and interaction handling.
    /// </summary>
    public bool inControl = false;
    public bool canChangeForm = true;
	public bool cutsceneChangeForm = false;
	public DynamicObject interactWith;

    BoxCollider2D collider;

    Vector2 otherDoor;
    Vector2 thisDoor;
    public Vector2 backpackPosition;

    bool mustPickupBackpackManually = false;
    bool hideMessageWhenTurningToHuman = false;
    bool hideMessageWhenInteracting = false;

    bool returnControl = false;

    void Start() {
        collectedItems = new ArrayList();
        controller = GetComponent<Controller2D>();
        collider = GetComponent<BoxCollider2D>();
        animator = gameObject.GetComponentInChildren<Animator>();
		// Derives the physics from the jump shape: g = −2h/t² and v = |g|·t. With the defaults of
		// 52 and 0.4, g = −650 and v = 260.
		gravity = -(2 * jumpHeight) / Mathf.Pow(timeToJumpApex, 2);
		jumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
        // Stored so PickupBackpack can put the backpack back in its carried spot.
        backpackPosition = backpack.transform.localPosition;
        ui = FindObjectOfType<UIController>();
        dir = startingDirectionRight ? 1 : -1;
        normalColor = sprite.GetComponent<SpriteRenderer>().color;
        onGround = true;
        soundvol = Game.current.soundvol;
        SetSoundVolume(soundvol);
		// The player starts able to pass the LevelBoundary layer. AddMask can restore it.
		RemoveMask ("LevelBoundary");

		// Start Level 1 Tutorials:
		if (SceneManager.GetActiveScene().buildIndex == 1) {
			mustPickupBackpackManually = true;
			hideMessageWhenTurningToHuman = true;
			hideMessageWhenInteracting = true;
		}
    }

	public void AddMask(string mask){
		// Sets or clears this layer's bit in the controller's collision mask.
		controller.collisionMask |= (1 << LayerMask.NameToLayer(mask)); 
	}

	public void RemoveMask(string mask){
		controller.collisionMask &=  ~(1 << LayerMask.NameToLayer(mask));  
	}

	public void SetSoundVolume(float vol)
	{
		headBumpSound.volume = vol;
		landSound.volume = vol;
		jumpSound.volume = vol;
		backpackDropSound.volume = vol;
		backpackPickupSound.volume = vol;
		toGhostFormSound.volume = vol;
		toHumanFormSound.volume = vol;
	}

	/// <summary>
	/// jumpDown blocks repeats until the button is released on the ground. Clearing
	/// collisions.below stops Update from zeroing velocity.y before the next Move runs.
	/// </summary>
	public void Jump(){
		jumpSound.Play ();
		animator.SetTrigger("jumped");
		velocity.y = jumpVelocity;
		onGround = false;
		controller.collisions.below = false;
		jumpDown = true;
	}

    void FixedUpdate()
    {
        // The pushing state is cleared at the start of every physics step.
        animator.SetBool("isPushing", false);
        isPushing = false;
        if (!isGhost)
        {
            // Human movement: horizontal speed comes straight from raw input, and vertical speed
            // builds up under gravity. Update zeroes velocity.y on landing or a head bump.
            velocity.x = input.x * moveSpeed;
            velocity.y += gravity * Time.deltaTime;
            controller.Move(velocity * Time.deltaTime, input);
            // Pressing into a wall stops the running animation, even though input is non-zero.
            if (controller.collisions.left && velocity.x < 0)
            {
                animator.SetBool("isRunning", false);
                isRunning = false;
            }
            else if (controller.collisions.right && velocity.x > 0)
            {
                animator.SetBool("isRunning", false);
                isRunning = false;
            }
            else
            {
                animator.SetBool("isRunning", !(input.x == 0));
                isRunning = !(input.x == 0);
            }
        }
        else
        {
            // Ghost movement has no gravity. Both axes are set directly, so any fall speed from
            // human form is dropped.
            velocity.x = input.x * flySpeed;
            velocity.y = input.y * flySpeed;
            controller.MoveGhost(velocity * Time.deltaTime, input);
        }
    }

    public void ChangeToGhost() {
        // Dropping the backpack does nothing if it is not carried. The player is then lifted 4
        // units.
        DropBackpack();
        gameObject.layer = LayerMask.NameToLayer("Ghost");
        sprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
        transform.Translate(Vector3.up * 4f);
        toGhostFormSound.Play();
        isGhost = true;
        animator.SetBool("onGround", false);
        sprite.GetComponent<SpriteRenderer>().sortingOrder = ghostSortingOrder;
    }

    /// <summary>
    /// Marks jump and form switch as already held, so a key still pressed when control returns does
    /// not fire at once.
    /// </summary>
    public void ReturnControl() {
        inControl = true;
        jumpDown = true;
        switchFormDown = true;
    }

    public void ChangeToHuman() {
        // The change back to human is refused while the player overlaps the collision mask. The
        // player then stays a ghost.
        if (!controller.isInWall(controller.collisionMask)) {
            gameObject.layer = LayerMask.NameToLayer("Player");
            sprite.GetComponent<SpriteRenderer>().color = normalColor;
            toHumanFormSound.Play();
            isGhost = false;
            sprite.GetComponent<SpriteRenderer>().sortingOrder = humanSortingOrder;

			// Tutorial: the first return to human form hides the message, gives control back and
			// locks further form changes.
			if (hideMessageWhenTurningToHuman) {
				FindObjectOfType<TutorialDisabling>().TriggerMessage(string.Empty, false);
				hideMessageWhenTurningToHuman = false;
                inControl = true;
                canChangeForm = false;
            }
        }
        else Debug.Log("tried to transform into human in a wall");
    }

    void Update() {
		// The volume setting is checked every frame, so changes made in a menu apply right away.
		if (soundvol != Game.current.soundvol) {
			soundvol = Game.current.soundvol;
			SetSoundVolume (soundvol);
		}

        animator.SetBool("isGhost", isGhost);
        animator.SetBool("onGround", onGround);
        // Input priority: player control, then scripted walk-in on level entry, then walk-out on
        // exit, then forced right, then forced left, otherwise no input.
        if (inControl)
            input = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        else if (ui.enteredLevel)
            input = startingDirectionRight ? Vector2.right : Vector2.left;

        else if (ui.exitingLevel)
            input = exitingDirectionRight ? Vector2.right : Vector2.left;
		else if (forceRunningRight) {
			input = Vector2.right;
		}
        else if (forceRunningLeft) {
            input = Vector2.left;
        } else input = Vector2.zero; 

        // dir keeps the last non-zero horizontal direction for sprite facing.
        if (input.x > 0)
            dir = 1;
        else if (input.x < 0)
            dir = -1;

        // A form switch needs a fresh press, an allowed change, and either player control or a
        // cutscene permission. switchFormDown is reset near the end of Update when the key is
        // released.
        if (Input.GetAxisRaw("SwitchForm") != 0) {
            if (!switchFormDown && canChangeForm) {
                if (inControl || cutsceneChangeForm) {
                    if (isGhost)
                        ChangeToHuman();
                    else ChangeToGhost();
                    animator.SetBool("isGhost", isGhost);
                }
            }
            switchFormDown = true;
        }
        if (!isGhost) {
            // While the door animation plays, the player slides toward this door at 100 units/s.
            // Once the state is no longer PlayerIntoDoor, the player jumps to 8 units below the
            // other door and regains control.
            if (animator.GetBool("intoDoor")) {
                transform.position = Vector3.MoveTowards(transform.position, thisDoor, 100 * Time.deltaTime);
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("PlayerIntoDoor")) {
                    transform.position = otherDoor + Vector2.down * 8;
                    animator.SetBool("intoDoor", false);
                    inControl = true;
                }
            }
            if (onGround && (!isRunning) && !isPushing) // if player is grounded is not running and not pushing - don`t flip animation
            {
                sprite.transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                // Otherwise the sprite faces the last input direction.
                sprite.transform.localScale = new Vector3(dir, 1, 1);
            }
            if (controller.collisions.below) {
                // Runs on the frame of landing: the camera snaps to the bottom except during level
                // entry or exit, and a landing sound plays.
                if (!onGround) {
					if (ui.exitingLevel==false && ui.enteringLevel==false) Camera.main.GetComponent<CameraScript>().Bottom ();
					if (!landSound.isPlaying) {
						float vy = velocity.y;
						// The impact speed is clamped. Speeds slower than −100 make no sound, and
						// speeds past −250 play at full volume. Example: vy −175 with soundvol 0.5
						// gives 175/250 × 0.5 = 0.35.
						if (vy < -250) vy = -250;
						else if (vy > -100) vy = 0;
						float ratio = -vy / 250 * soundvol;
						landSound.volume = ratio;
						landSound.Play ();
					}
				}
                onGround = true;

                animator.SetBool("onGround", onGround);
                animator.SetBool("inAir", false);
                animator.SetBool("falling", false);
            }
            else {
                onGround = false;
                animator.SetBool("onGround", onGround);
            }

            // On a head bump, upward speed is cancelled and the player is nudged 2 units down,
            // away from the ceiling.
            if (controller.collisions.above) {
                velocity.y = 0;
                transform.Translate(Vector3.down * 2);
                headBumpSound.Play();
            }

            // When descending, speeds above −120 show "inAir" and faster ones show "falling". Both
            // are cleared on landing.
            if (controller.collisions.below)
                velocity.y = 0;
            else if (velocity.y < 0)
            {
                if (velocity.y > -120)
                {
                    animator.SetBool("inAir", true);
                }
                else
                {
                    animator.SetBool("falling", true);
                }
            }
            
            if (inControl) {
                // The backpack drops on a fresh press of its key, and only when carried.
                if (Input.GetAxisRaw("Backpack") != 0 && !backpackDown && hasBackpack) {
                    DropBackpack();
                    backpackDown = true;
                }
                if (controller.collisions.below) {
                    // Both latches are released only on the ground. While airborne they are forced
                    // true, so a jump held through a landing must be released before the next
                    // jump.
                    if (Input.GetAxisRaw("Vertical") == 0)
                        platformFallDown = false;

                    if (Input.GetAxisRaw("Jump") == 0)
                        jumpDown = false;

                    if (Input.GetAxisRaw("Jump") != 0) {
                        if (!jumpDown)
                            Jump();
                    }
                    else if (controller.standingOnPlatform && Input.GetAxisRaw("Vertical") < 0 && !platformFallDown) {
                        animator.SetBool("onGround", false);
                        transform.position += Vector3.down * 3;
                        platformFallDown = true;
                    }
                }
                else {
                    jumpDown = true;
                    platformFallDown = true;
                }
                // interactWith is set by OnTriggerStay2D. Each press calls Use once.
                if (Input.GetAxisRaw("Interact") != 0 && interactWith && !interactDown) { 
                    interactWith.Use();
                    interactDown = true;

		            if (hideMessageWhenInteracting) {
			            FindObjectOfType<TutorialDisabling>().TriggerMessage(string.Empty, false);
			            hideMessageWhenInteracting = false;
		            }
	            }
                if (Input.GetAxisRaw("Interact") == 0)
                    interactDown = false;      
            }
        }
        else {
            // The ghost's moving animation also plays while it is scripted into a house, even with
            // no input.
            if (!input.Equals(Vector2.zero) || flyingIntoHouse)
                animator.SetBool("ghostMoving", true);
            else animator.SetBool("ghostMoving", false);
            if (animator.GetBool("ghostMoving"))
                sprite.transform.localScale = new Vector3(dir, 1, 1);
            else sprite.transform.localScale = new Vector3(1, 1, 1);

        }
        if (Input.GetAxisRaw("SwitchForm") == 0)
            switchFormDown = false;
        // Releasing the key clears the latch used here and in OnTriggerStay2D.
        if (Input.GetAxisRaw("Backpack") == 0)
            backpackDown = false;
    }

    /// <summary>
    /// Only records the two points and takes control away. Update does the movement and the
    /// teleport.
    /// </summary>
    public void intoDoor(Vector2 thisdoor, Vector2 otherdoor)
    {
        animator.SetBool("intoDoor", true);
        thisDoor = thisdoor;
        otherDoor = otherdoor;
        inControl = false;
    }

    // a workaround that allows changing the animator controller after Unity has lerped to the new poses with the backpack version
    private IEnumerator SwitchAnimatorToBackpack() {
        // Waits for the end of the frame, then swaps in a new Animator. Until then, `animator`
        // still refers to the old component.
        yield return new WaitForEndOfFrame();
            DestroyImmediate(sprite.GetComponent<Animator>());
            Animator newAnimator = sprite.AddComponent<Animator>();
            newAnimator.runtimeAnimatorController = playerWithBackpack;
            newAnimator.applyRootMotion = false;
            animator = newAnimator;
    }
    private IEnumerator SwitchAnimatorToNoBackpack() {
        yield return new WaitForEndOfFrame();
            DestroyImmediate(sprite.GetComponent<Animator>());
            Animator newAnimator = sprite.AddComponent<Animator>();
            newAnimator.runtimeAnimatorController = playerWithoutBackpack;
            newAnimator.applyRootMotion = false;
            animator = newAnimator;
    }

    /// <summary>
    /// The backpack appears at the player's position and starts falling through RigidItem.
    /// </summary>
    public void DropBackpack() {
		if (hasBackpack == true) {
			backpack.SetActive (true);
			backpack.GetComponent<RigidItem> ().enabled = true;
            backpack.transform.position = transform.position;
			backpack.transform.rotation = Quaternion.Euler(0, 0, 0);
            StartCoroutine("SwitchAnimatorToNoBackpack");
            backpackDropSound.Play();
			hasBackpack = false;
            // Only a human drop blocks auto-pickup. A backpack dropped by turning into a ghost can
            // be picked up again at once.
            if (!isGhost)
                justDroppedBackpack = true;
        }
    }

    public void PickupBackpack() {
		// Pickup is refused while the player is inside flies.
		if (hasBackpack == false && inFlies == false) {
			backpack.SetActive(false);
			backpack.transform.rotation = sprite.transform.rotation;
			backpack.transform.localPosition = backpackPosition;
			backpack.GetComponent<RigidItem>().enabled = false;
            StartCoroutine("SwitchAnimatorToBackpack");
            backpackPickupSound.Play();
            hasBackpack = true;

			// Tutorial: pickup key to commence level
			// It doesn`t matter whether the player drops the backpack after picking it up
			if (mustPickupBackpackManually) {
				FindObjectOfType<TutorialDisabling> ().TriggerMessage ("Pick up the <color=yellow>yellow key</color> by walking over it.", true);
				mustPickupBackpackManually = false;
                inControl = true;
            }
        }
    }

    public bool HasItem(GameObject searchedItem) {
        return collectedItems.Contains(searchedItem);
    }

    public void PickupItem(GameObject item) {
        collectedItems.Add(item);
        ui.AddItem(item);
    }

    public void DropItem(GameObject item) {
        collectedItems.Remove(item);
        ui.RemoveItem(item);
    }

    /// <summary>
    /// The item is added to the inventory and UI, then hidden.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other) {
        // A human carrying the backpack picks up an item by walking over it.
        if (!isGhost && hasBackpack && other.tag == "Item") {
            PickupItem(other.gameObject);
            other.gameObject.SetActive(false);
        }
    }

    void OnTriggerStay2D(Collider2D other) {
        // Set on every stay. OnTriggerExit2D clears it only when no Flies layer is still touching.
        if (other.gameObject.layer == LayerMask.NameToLayer("Flies")) {
            inFlies = true;
        }
        if (!isGhost) {
		
            // Manual pickup needs a fresh press of the Backpack key. Auto-pickup needs the setting
            // on, no tutorial requirement, no fresh drop, and the player's collider bottom at or
            // above the backpack's bottom.
            if (other.gameObject == backpack) {
                if (Input.GetAxisRaw("Backpack") != 0) {
                    if (!backpackDown && !hasBackpack) {
                        PickupBackpack();
                        backpackDown = true;
                    }
                }
				else if (Game.current.autopickup && !mustPickupBackpackManually && !justDroppedBackpack && !hasBackpack) {
					if (GetComponent<BoxCollider2D>().bounds.min.y >= backpack.GetComponent<BoxCollider2D>().bounds.min.y) {
						PickupBackpack();
					}
				}
            }
            // Holds the most recently touched interactive object. Leaving any Interactive trigger
            // clears it.
            if (other.tag == "Interactive") {
                interactWith = other.gameObject.GetComponent<DynamicObject>();
            }
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        if (other.gameObject == backpack && justDroppedBackpack)
            justDroppedBackpack = false;
        if (other.tag == "Interactive") {
            interactWith = null;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("Flies") && GetComponent<BoxCollider2D>().IsTouchingLayers(LayerMask.GetMask("Flies")) == false) {
            inFlies = false;
        }
    }
}
