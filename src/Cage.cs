/*
 * Keeps its DynamicObject item locked until a non-ghost Player carrying a backpack and the key
 * enters the trigger; then the item is unlocked, the key dropped, the open animation played and
 * the cage and its CageBack child fade out. Once opened, further trigger entries are ignored, and
 * the unlock sound follows Game.current.soundvol.
 */
using UnityEngine;

public class Cage : MonoBehaviour {
	
	public DynamicObject item;
	public GameObject key;
	public AudioSource unlockSound;
	
	//Fading stuff
	private float alphaTime = 1.25f;
	private float targetAlpha;
	private float alpha;
	
	private bool opened = false;
	
	private Animator animator;
	private float soundvol;
	
	public void SetSoundVolume(float vol) {
		unlockSound.volume = vol;
	}
	
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();
		
		soundvol = Game.current.soundvol;
		SetSoundVolume(soundvol);
		
		item.Lock ();
		
		if (transform.FindChild("CageBack")== null) {
			Debug.LogError("Missing CageBack on cage " + gameObject.name + " at " + transform.position);
		} else {
			cageback = transform.FindChild("CageBack");
			// The back copies the cage's renderer tint; Update fades only the material color, so
			// the tint is kept.
			cageback.GetComponent<SpriteRenderer>().color = GetComponent<SpriteRenderer>().color;
		}
		
		// Both start opaque; nothing fades until opening sets targetAlpha to 0.
		targetAlpha = alpha = 1;
	}
	
	private Transform cageback;
	
	// Update is called once per frame
	void Update () {
		
		if (soundvol != Game.current.soundvol) {
			soundvol = Game.current.soundvol;
			SetSoundVolume(soundvol);
		}
		
		// Fading stuff
		if (alpha > targetAlpha) {
			// Fades from 1 to 0 over alphaTime: at 60 fps each frame removes about 1/75, and the
			// check below stops exactly at targetAlpha.
			alpha -= Mathf.Clamp01(Time.deltaTime / alphaTime);
			if (alpha < targetAlpha) {
				alpha = targetAlpha;
			}
		}
		gameObject.GetComponent<SpriteRenderer> ().material.color = new Color (
			1f, 1f, 1f, alpha);
		cageback.GetComponent<SpriteRenderer>().material.color = new Color(
			1f, 1f, 1f, alpha);
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		if (opened) {
			return;
		}
		if (other.tag == "Player") {
			Player player = other.GetComponent<Player>();
			// Ghost players pass through without opening the cage.
			if (player.isGhost) {
				return;
			}
			if (player.hasBackpack) {
				if (player.HasItem(key)) {
					unlockSound.Play ();
					item.Unlock();
					player.DropItem (key);
					opened = true;
					animator.SetTrigger("open");
					targetAlpha = 0;
				} else {
					Debug.Log ("No key!");
				}
			} else {
				Debug.Log ("No backpack!");
			}
		}
	}
	
	//Highlight the key to this Cage
	void OnDrawGizmos() {
		// The line takes the key's sprite color, matching the cage to its key.
		if (key) {
			Gizmos.color = key.GetComponent<SpriteRenderer>().color;
			Gizmos.DrawLine(transform.position, key.transform.position);
		}
	}
}
