/*
 * Lever that, when used while ready, calls Use on every linked DynamicObject, plays its press
 * animations and sound, then ignores further use for half a second. Its switch sound follows the
 * global sound volume by checking Game.current.soundvol each frame, and in the editor it draws
 * yellow lines to each linked object.
 */
using UnityEngine;

public class Lever : DynamicObject
{
    public AudioSource switchSound;

    /// <summary>
    /// Objects triggered together on each successful use, in array order.
    /// </summary>
    public DynamicObject[] items;

    /// <summary>
    /// Seconds left before the lever can be used again; ready starts false with this at zero, so
    /// the lever becomes ready on its first Update.
    /// </summary>
    float waitTime;
    bool ready;
    float waitingTime = 0.5f;
    /// <summary>
    /// Last sound volume applied, kept so the AudioSource is only updated when the global setting
    /// changes.
    /// </summary>
    float soundvol;

    Transform ball;

    public void SetSoundVolume(float vol)
    {
        switchSound.volume = vol;
    }

    void Start()
    {
        soundvol = Game.current.soundvol;
        SetSoundVolume(soundvol);
        // A lever without a LeverBall child only logs an error here, leaving ball unset.
        if (transform.FindChild("LeverBall") == null)
        {
            Debug.LogError("Missing LeverBall on lever " + gameObject.name + " at " + transform.position);
        }
        else
        {
            ball = transform.FindChild("LeverBall");
        }
    }

    void Update()
    {
        if (soundvol != Game.current.soundvol)
        {
            soundvol = Game.current.soundvol;
            SetSoundVolume(soundvol);
        }
        if (!ready)
        {
            // Counts down in seconds, at most one per frame, so it is ready waitingTime after use.
            waitTime -= Mathf.Clamp01(Time.deltaTime);
            if (waitTime <= 0)
            {
                ready = true;
            }
        }
    }

    public override void Use()
    {
        // The unlocked flag comes from DynamicObject; both it and the cooldown must allow the use.
        if (ready && unlocked)
        {
            foreach (DynamicObject item in items)
            {
                item.Use();
            }
            ready = false;
            // Restarts the cooldown at 0.5 seconds.
            waitTime = waitingTime;
            GetComponent<Animator>().SetTrigger("pressed");
            ball.GetComponent<Animator>().SetTrigger("pressed");
            switchSound.Play();
        }
    }

    /// <summary>
    /// Picks a target point per object kind: a sprite's transform position, the average vertex of
    /// each polygon path, or a box collider's offset. For a path with vertices (0,0), (4,0), (4,2),
    /// the average is (8/3, 2/3), converted to world space by the item's transform.
    /// </summary>
    void DrawGizmo(DynamicObject item)
    {
        // Empty slots in items are skipped, so an unassigned entry draws nothing.
        if (item)
        {
            if (item.GetComponent<SpriteRenderer>())
            {
                Gizmos.DrawLine(transform.position, item.transform.position);
            }
            else if (item.GetComponent<PolygonCollider2D>())
            {
                PolygonCollider2D polyCol = item.GetComponent<PolygonCollider2D>();
                for (int i = 0; i < polyCol.pathCount; i++)
                {
                    Vector2[] path = polyCol.GetPath(i);
                    float bigX = 0;
                    float bigY = 0;
                    for (int v = 0; v < path.Length; v++)
                    {
                        bigX += path[v].x;
                        bigY += path[v].y;
                    }
                    Vector2 vectorAvg;
                    vectorAvg.x = bigX / path.Length;
                    vectorAvg.y = bigY / path.Length;
                    Gizmos.DrawLine(transform.position, item.transform.TransformPoint(vectorAvg));
                }
            }
            else if (item.GetComponent<BoxCollider2D>())
            {
                BoxCollider2D boxCol = item.GetComponent<BoxCollider2D>();
                Gizmos.DrawLine(transform.position, item.transform.TransformPoint(boxCol.offset));
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        foreach (DynamicObject item in items)
        {
            DrawGizmo(item);
        }
    }
}
