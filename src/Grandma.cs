/*
 * A cutscene character that walks a set number of tiles and drops the backpack. Move sets a target
 * x 16 units per tile away and faces it. Update steps toward the target at moveSpeed and snaps to
 * it once within 1 unit. It then stops TutorialCutscene's coroutines and calls Proceed so the
 * cutscene advances. The drop sound's volume follows Game.current.soundvol.
 */
using UnityEngine;

public class Grandma : MonoBehaviour {
    public GameObject backpack;
    public AudioSource backpackDropSound;
    public float moveSpeed;
    public bool isMoving;

    float targetx;

    Animator animator;

    float soundvol;

    public float dir = 1.0f;
    void Start()
    {
        animator = GetComponent<Animator>();
        soundvol = Game.current.soundvol;
        SetSoundVolume(soundvol);
    }

    public void SetSoundVolume(float vol)
    {
        backpackDropSound.volume = vol;
    }

    // Update is called once per frame
    void Update () {
        if(soundvol != Game.current.soundvol)
        {
            soundvol = Game.current.soundvol;
            SetSoundVolume(soundvol);
        }

        if (isMoving)
        {
            // Recomputing the sign each frame turns her back toward the target after an overshoot.
            transform.Translate(Mathf.Sign(targetx - transform.position.x) * Time.deltaTime * moveSpeed * Vector2.right);
            if(Mathf.Abs(targetx - transform.position.x) < 1.0f)
            {
                transform.position = new Vector2(targetx, transform.position.y);
                isMoving = false;
                FindObjectOfType<TutorialCutscene>().StopAllCoroutines();
                FindObjectOfType<TutorialCutscene>().Proceed();
            }
        }
        else
        {
            // While idle, facing is reapplied from dir every frame, replacing the facing that Move
            // set.
            transform.localScale = new Vector3(dir, 1, 1);
        }
    }

    public void Move(float tile)
    {
        isMoving = true;
        // From x = 0, Move(2) gives targetx 32, and Move(-1) gives -16.
        targetx = transform.position.x + tile * 16;
        animator.SetBool("moving", true);
        transform.localScale = new Vector3(Mathf.Sign(targetx - transform.position.x), 1, 1);
    }

    public void DropBackpack()
    {
        backpack.SetActive(true);

        backpack.GetComponent<RigidItem>().enabled = true;
        // The backpack reappears 8 units left of her with zero rotation and its RigidItem enabled.
        backpack.transform.position = transform.position + Vector3.left*8;

        backpack.transform.rotation = Quaternion.Euler(0,0,0);
        backpackDropSound.Play();
    }
}
