/*
 * A pressable DynamicObject that steps through its states array on each Use, activating and
 * deactivating the items the new state lists. The type decides when the next press is accepted:
 * WaitForNothing stays ready, WaitForSeconds reverses that state's items after waitingTime,
 * WaitForFinish waits for the state's itemsToActivate to switch off, and WaitForever has no path
 * here back to ready. The body and its ButtonCap child animator get the same triggers and bools,
 * and the three sounds follow Game.current.soundvol each frame.
 */
using UnityEngine;

public class Button : DynamicObject {
	
	public enum TypeOfButton {
		WaitForNothing,
		WaitForFinish,
		WaitForSeconds,
		WaitForever
	}
	
	[HideInInspector]
	public bool activated = true;
	[HideInInspector]
	public bool ready = true;
	
	public AudioSource useSound, pressSound, depressSound;
	public int currentState = 0;
	public ButtonState[] states;
	
	public TypeOfButton type = TypeOfButton.WaitForNothing;
	
	public float waitingTime = 1f;
	private float waitTime;
	
	//Button stuff
	Animator animator;
	
	private float soundvol;
	private Transform cap;
	
	public void SetSoundVolume(float vol) {
		useSound.volume = vol;
		pressSound.volume = vol;
		depressSound.volume = vol;
	}
	
	void Awake () {
		animator = GetComponent<Animator> ();
		// Every animation call also goes through cap, so a missing ButtonCap child is reported
		// with the button's name and position.
		if (transform.FindChild("ButtonCap")== null) {
			Debug.LogError("Missing ButtonCap on button " + gameObject.name + " at " + transform.position);
		} else {
			cap = transform.FindChild("ButtonCap");
		}
	}
	
	void Start () {
		soundvol = Game.current.soundvol;
		SetSoundVolume(soundvol);
		// If activated was cleared before Start, the button shows as deactivated from the first
		// frame.
		if (!activated) {
			Deactivate();
		}
	}
	
	public override void Use() {
		// unlocked comes from DynamicObject; a press is ignored unless the button is activated,
		// unlocked and ready.
		if (activated && unlocked && ready) {
			
			currentState++;
			// Wraps around: with three states, index 2 advances to 3 % 3 = 0.
			currentState %= states.Length;
			
			foreach (DynamicObject item in states[currentState].itemsToActivate) {
				item.Activate();
			}
			foreach (DynamicObject item in states[currentState].itemsToDeactivate) {
				item.Deactivate();
			}
			
			animator.SetTrigger("pressed");
			cap.GetComponent<Animator>().SetTrigger("pressed");
			if (type != TypeOfButton.WaitForNothing) {
				pressSound.Play ();
				ready = false;
				waitTime = waitingTime;
				animator.SetBool("wait", true);
				cap.GetComponent<Animator>().SetBool("wait", true);
			} else {
				useSound.Play ();
			}
		}
	}
	
	public override void Activate() {
		animator.SetBool ("activate", true);
		animator.SetBool ("deactivate", false);
		cap.GetComponent<Animator> ().SetBool ("activate", true);
		cap.GetComponent<Animator> ().SetBool ("deactivate", false);
		activated = true;
	}
	
	public override void Deactivate() {
		animator.SetBool ("activate", false);
		animator.SetBool ("deactivate", true);
		cap.GetComponent<Animator> ().SetBool ("activate", false);
		cap.GetComponent<Animator> ().SetBool ("deactivate", true);
		activated = false;
	}
	
	void Update () {
		
		if (soundvol != Game.current.soundvol) {
			soundvol = Game.current.soundvol;
			SetSoundVolume(soundvol);
		}
		
		if (type == TypeOfButton.WaitForSeconds) {
			if (!ready) {
				// Clamp01 caps one frame's countdown at one second, so a long hitch cannot skip
				// more than that.
				waitTime -= Mathf.Clamp01(Time.deltaTime);
				if (waitTime <= 0) {
					
					// Reverses the current state's effects without moving currentState, so the
					// next press still advances from here.
					foreach (DynamicObject item in states[currentState].itemsToActivate) {
						item.Deactivate();
					}
					foreach (DynamicObject item in states[currentState].itemsToDeactivate) {
						item.Activate();
					}
					
					animator.SetBool("wait", false);
					cap.GetComponent<Animator>().SetBool("wait", false);
					ready = true;
					waitTime = waitingTime;
					depressSound.Play ();
				}
			}
			
		} else if (type == TypeOfButton.WaitForFinish) {
			bool finished = false;
			foreach (DynamicObject item in states[currentState].itemsToActivate) {
				// finished is true while any of the state's itemsToActivate is still activated;
				// ready returns once all are off, or on the next frame if the list is empty.
				if (item.IsActivated()) {
					finished = true;
					break;
				}
			}
			if (!finished && !ready) {
				animator.SetBool("wait", false);
				cap.GetComponent<Animator>().SetBool("wait", false);
				ready = true;
				depressSound.Play ();
			}
		}
		
	}
	
	/// <summary>
	/// Draws a line to an item's world point: a sprite object's pivot, the vertex average of each
	/// polygon path (one line per path), or a box collider's offset; null items are skipped.
	/// </summary>
	private void DrawGizmo(DynamicObject item) {
		if (item) {
			if (item.GetComponent<SpriteRenderer>()) {
				Gizmos.DrawLine(transform.position, item.transform.position);
			} else if (item.GetComponent<PolygonCollider2D>()) {
				PolygonCollider2D collider = item.GetComponent<PolygonCollider2D>();
				for (int i = 0; i < collider.pathCount; i++) {
					Vector2[] path = collider.GetPath ( i );
					float avgx = 0, avgy = 0;
					// Example: a path (0,0),(2,0),(2,2),(0,2) averages to local (1,1).
					for (int j = 0; j < path.Length; j++) {
						avgx += path[j].x;
						avgy += path[j].y;
					}
					Vector2 avg;
					avg.x = avgx / path.Length;
					avg.y = avgy / path.Length;
					Gizmos.DrawLine(transform.position, item.transform.TransformPoint(avg));
				}
				
			} else if (item.GetComponent<BoxCollider2D>()) {
				BoxCollider2D collider = item.GetComponent<BoxCollider2D>();
				Gizmos.DrawLine(transform.position, item.transform.TransformPoint(collider.offset));
			}
		}
	}
	
	void OnDrawGizmos () {
		// Green lines lead to the items the current state activates, red to those it deactivates.
		Gizmos.color = Color.green;
		
		foreach(DynamicObject item in states[currentState].itemsToActivate) {
			DrawGizmo(item);
		}
		
		Gizmos.color = Color.red;
		
		foreach(DynamicObject item in states[currentState].itemsToDeactivate) {
			DrawGizmo(item);
		}
	}
}
