/*
 * A door that opens once, when a non-ghost player who carries the backpack and holds the door's
 * key object enters its trigger. Opening plays a sound, moves the door to the Default layer, takes
 * the key from the player and fires "open" on both door and knob animators. The sound's volume
 * follows Game.current.soundvol.
 */
using UnityEngine;

public class DoorUnlock : MonoBehaviour {
    public GameObject key;
    public AudioSource unlockSound;

    bool opened = false;
    float soundvol;
    Transform knob;

    public void SetSoundVolume(float vol)
    {
        unlockSound.volume = vol;
    }

    // Use this for initialization
    void Start () {
        soundvol = Game.current.soundvol;
        SetSoundVolume(soundvol);

        // If the DoorKnob child is missing, an error with the door's name and position is logged
        // and knob stays null.
        if (transform.FindChild("DoorKnob") == null)
            Debug.LogError("Missing DoorKnob on door " + gameObject.name + " at " + transform.position);
        else
            knob = transform.FindChild("DoorKnob");
    }
    void Update()
    {
        // Polls the global volume each frame and reapplies it only when it differs from the cached
        // copy.
        if(soundvol != Game.current.soundvol)
        {
            soundvol = Game.current.soundvol;
            SetSoundVolume(soundvol);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The opened flag makes the unlock happen a single time, even if the player re-enters the
        // trigger.
        if (opened)
            return;

        if (other.tag == "Player")
        {
            Player p = other.GetComponent<Player>();
            if (p.isGhost)
                return;
            if(p.hasBackpack)
            {
                if(p.HasItem(key))
                {
                    unlockSound.Play();
                    gameObject.layer = LayerMask.NameToLayer("Default");
                    p.DropItem(key);
                    opened = true;
                    GetComponent<Animator>().SetTrigger("open");
                    knob.GetComponent<Animator>().SetTrigger("open");
                }
                else
                {
                    Debug.Log("No key!");

                }
            }
            else {
                Debug.Log("No backpack!");
            }
        }
    }

    void OnDrawGizmos()
    {
        if (key)
        {
            // In the editor, a line drawn in the key sprite's color links the door to its key.
            Gizmos.color = key.GetComponent<SpriteRenderer>().color;
            Gizmos.DrawLine(transform.position, key.transform.position);
        }
    }
}
