/*
 * A wall that toggles between closed and opened. Closed puts it on BlockingLayer at full alpha.
 * Opened puts it on the Default layer at alpha 0.2. Use, Activate and Deactivate all route to Open
 * or Close, which set only the layer and a target alpha, and Update eases the visible alpha toward
 * that target on the wall and its moss sprites. Start adds one moss sprite per collider path from
 * the scene's PlatformMushrooms settings. While closed, the trigger nudges an object tagged
 * Backpack when the player isn't carrying the backpack.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallUse : DynamicObject {
    /// <summary>
    /// Read in Start to choose the starting state and alpha.
    /// </summary>
    public bool opened = false;

    /// <summary>
    /// Value Update eases toward: activatedAlpha when closed, deactivatedAlpha when opened.
    /// </summary>
    private float targetAlpha;
    private float alpha;
    private float activatedAlpha = 1f;
    private float deactivatedAlpha = 0.2f;
    /// <summary>
    /// Seconds for a full 0-to-1 change, so fading from 1 to 0.2 takes 0.4 s.
    /// </summary>
    private float alphaTime = 0.5f;

    public Color color;
    /// <summary>
    /// Cached volume, so Update calls SetSoundVolume only when Game.current.soundvol changes.
    /// </summary>
    private float soundvol;
    public void SetSoundVolume(float vol) {

    }

    void Start() {
        soundvol = Game.current.soundvol;
        SetSoundVolume(soundvol);
        // Alpha starts at its target, so no fade plays at scene start.
        alpha = opened ? deactivatedAlpha : activatedAlpha;
        if (opened) {
            Open();
        } else {
            Close();
        }
        // myMoss must exist before SpawnMushroom fills it, and Update iterates it every frame.
        myMoss = new List<GameObject>();
        // Needs a PlatformMushrooms object in the scene to supply the sprites and material.
        PlatformMushrooms tempMushroomSettings = FindObjectOfType<PlatformMushrooms>();
        SpawnMushroom(tempMushroomSettings.mossHorizonal, tempMushroomSettings.mossVertical, tempMushroomSettings.mat);
    }

    List<GameObject> myMoss;
    void SpawnMushroom(Sprite hor, Sprite ver, Material mat) {
        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
        // Each collider path gets one moss sprite placed from that path's bounding box.
        for (int i = 0; i < collider.pathCount; i++) {
            //Get the path as a list of points
            Vector2[] path = collider.GetPath(i);
            // The bounds start at the first point, so each path needs at least one point.
            float minX=path[0].x, maxX = path[0].x;
            float minY = path[0].y, maxY = path[0].y;
            for (int j = 0; j < path.Length; j++) {
                if (path[j].x < minX) minX = path[j].x;
                if (path[j].x > maxX) maxX = path[j].x;
                if (path[j].y < minY) minY = path[j].y;
                if (path[j].y > maxY) maxY = path[j].y;
            }

            GameObject moss = new GameObject();
            moss.AddComponent<SpriteRenderer>();
            // Wider-than-tall boxes get the horizontal sprite, and a box with equal extents gets
            // the vertical one.
            if (maxX - minX > maxY - minY)
                moss.GetComponent<SpriteRenderer>().sprite = hor;
            else moss.GetComponent<SpriteRenderer>().sprite = ver;
            moss.GetComponent<SpriteRenderer>().sortingOrder = 50;
            moss.GetComponent<SpriteRenderer>().color = color;
            moss.GetComponent<SpriteRenderer>().material = mat;

            moss.transform.SetParent(transform, false);
            // Offsets the moss from the wall's origin by the box's top-left corner (minX, maxY).
            moss.transform.Translate(new Vector3(minX, maxY, 0));
            myMoss.Add(moss);
        }
    }

    public override void Use() {
        // Opening goes through Deactivate and closing through Activate, so activated means closed.
        opened = !opened;
        if (opened) {
            Deactivate();
        } else {
            Activate();
        }
    }

    void Update() {
        if (soundvol != Game.current.soundvol) {
            soundvol = Game.current.soundvol;
            SetSoundVolume(soundvol);
        }
        // Alpha moves toward the target at 1/alphaTime per second and is clamped so it stops
        // exactly on it. Example: at 60 fps with alphaTime 0.5, each step is about 0.033.
        if (alpha < targetAlpha) {
            alpha += Mathf.Clamp01(Time.deltaTime / alphaTime);
            if (alpha > targetAlpha) {
                alpha = targetAlpha;
            }
        }
        if (alpha > targetAlpha) {
            alpha -= Mathf.Clamp01(Time.deltaTime / alphaTime);
            if (alpha < targetAlpha) {
                alpha = targetAlpha;
            }
        }
        // The tint is rewritten every frame as white with the current alpha, and a SpriteRenderer
        // takes precedence over a MeshRenderer.
        if (gameObject.GetComponent<SpriteRenderer>()) {
            gameObject.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, alpha) ;
        }
        else if (gameObject.GetComponent<MeshRenderer>()) {
            gameObject.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, alpha);
        }
        // Moss materials get the same alpha, while the SpriteRenderer color set in SpawnMushroom
        // stays separate.
        foreach (GameObject moss in myMoss) {
            moss.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, alpha);
        }
    }

    void Open() {
        // Changing the layer is what moves the wall on or off BlockingLayer.
        gameObject.layer = LayerMask.NameToLayer("Default");
        targetAlpha = deactivatedAlpha;
        opened = true;
    }

    void Close() {
        gameObject.layer = LayerMask.NameToLayer("BlockingLayer");
        targetAlpha = activatedAlpha;
        opened = false;
    }

    public override void Deactivate() {
        Open();
    }

    public override void Activate() {
        Close();
    }

    public override bool IsActivated() {
        return !opened;
    }

    void OnTriggerStay2D(Collider2D other) {
        // The object moves up one unit, then one unit away from the wall's x if it hits something
        // above, then back down. Example: with the wall at x 5 and the object at x 3, dis is 2 and
        // the object moves to the left.
        if (!opened && other.tag == "Backpack" && !FindObjectOfType<Player>().hasBackpack) {
            other.GetComponent<Controller2D>().Move(Vector3.up, false);
            if (other.GetComponent<Controller2D>().collisions.above) {
                float dis = (transform.position - other.transform.position).x;
                other.GetComponent<Controller2D>().Move(Vector3.right * -Mathf.Sign(dis), false);
            }
            other.GetComponent<Controller2D>().Move(Vector3.down, false);
        }
    }
}
