/*
 * Runs a platform that switches between a solid state and a faded state. Use flips `activated` and
 * calls Activate or Deactivate. Those two methods set the object's layer and a target alpha, and
 * Update eases the alpha toward that target every frame. The alpha is applied to the platform's
 * mesh and to decorative mushroom sprites created once at Start, one for each path of the
 * PolygonCollider2D. The sprites and material come from the PlatformMushrooms object found in the
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformActivator : DynamicObject {

    public bool activated = false;
    /// <summary>
    /// The value Update fades toward. Only Activate and Deactivate set it.
    /// </summary>
    private float targetAlpha;
    private float alpha;
    public Color color = new Color(58f / 255f, 241f / 255f, 1f);
    /// <summary>
    /// Child sprites created by SpawnMushrooms. Update re-tints each one every frame.
    /// </summary>
    private List<GameObject> myMushrooms;

    private float activatedAlpha = 1f, deactivatedAlpha = 0.2f;
    private float alphaTime = 0.5f;

    void Start() {
        // The starting alpha matches the initial state, so the platform does not fade in when the
        // level loads.
        alpha = activated ? activatedAlpha : deactivatedAlpha;
        // Inverted here because the Use call below flips it back and runs the matching method. For
        // example, true becomes false here, then Use makes it true again and calls Activate.
        activated = !activated;
        PlatformMushrooms pm = FindObjectOfType<PlatformMushrooms>();
        myMushrooms = new List<GameObject>();
        SpawnMushrooms(pm.mushrooms, pm.mat);
        Use();
    }

    void SpawnMushrooms(Sprite[] shrooms, Material mat) {
        PolygonCollider2D pc = GetComponent<PolygonCollider2D>();
        for (int i = 0; i < pc.pathCount; i++) {
            GameObject go = new GameObject();
            go.AddComponent<SpriteRenderer>();
            go.GetComponent<SpriteRenderer>().sprite = shrooms[Random.Range(0, shrooms.Length)];
            go.GetComponent<SpriteRenderer>().sortingOrder = 1;
            go.GetComponent<SpriteRenderer>().color = color;
            go.GetComponent<SpriteRenderer>().material = mat;
            go.transform.SetParent(transform, false);

            // Either (-1)^0 = 1 or (-1)^1 = -1, which picks whether the mushroom sits at the right
            // or the left end of this path.
            float dir = Mathf.Pow(-1, Random.Range(0, 2));
            Vector2[] path = pc.GetPath(i);
            float max_x = path[0].x;
            float min_x = path[0].x;
            float min_y = path[0].y;
            for (int j = 0; j < path.Length; j++) {
                if (path[j].x < min_x) {
                    min_x = path[j].x;
                }
                if (path[j].x > max_x) {
                    max_x = path[j].x;
                }
                if (path[j].y < min_y) {
                    min_y = path[j].y;
                }
            }
            // Despite the name, this is the full width of the path, not its midpoint.
            float mid = max_x - min_x;
            // The x position is the centre plus (half width − 8) × dir, so the mushroom sits 8
            // units inside one end, at the path's lowest y. Example: min_x 0 and max_x 40 give a
            // centre of 20 and an offset of 12, so x is 32 or 8.
            go.transform.Translate(new Vector3(min_x + mid / 2 + ((mid / 2) - 8) * dir, min_y, 0));
            // A second, independent coin flip decides whether the sprite is mirrored.
            dir = Mathf.Pow(-1, Random.Range(0, 2));
            go.transform.localScale = new Vector3(dir, 1, 1);
            myMushrooms.Add(go);
        }
    }

    public override void Use() {
        activated = !activated;
        if (activated == true)
            Activate();
        else
            Deactivate();
    }

    void Update() {
        if (alpha < targetAlpha) {
            // The step is deltaTime / alphaTime, so a full 0→1 change takes 0.5 s and 0.2→1 takes
            // 0.4 s. The check below stops it from overshooting the target.
            alpha += Mathf.Clamp01(Time.deltaTime / alphaTime);
            if (alpha > targetAlpha)
                alpha = targetAlpha;
        }

        if (alpha > targetAlpha) {
            alpha -= Mathf.Clamp01(Time.deltaTime / alphaTime);
            if (alpha < targetAlpha)
                alpha = targetAlpha;
        }
       
        // The alpha goes into a white tint on the materials. The mushrooms keep their cyan colour
        // through SpriteRenderer.color.
        gameObject.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, alpha);
        foreach (GameObject go in myMushrooms) {
            go.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, alpha);
        }
    }

    public override void Activate() {
        // Switching the layer between PlatformLayer and Default changes how layer-filtered physics
        // queries see the platform. The fade is only visual.
        gameObject.layer = LayerMask.NameToLayer("PlatformLayer");
        targetAlpha = activatedAlpha;
    }

    public override void Deactivate() {
        gameObject.layer = LayerMask.NameToLayer("Default");
        targetAlpha = deactivatedAlpha;
    }

    public override bool IsActivated() {
        return activated;
    }
}
