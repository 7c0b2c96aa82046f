/*
 * Runs a pressure plate. Each frame, two short upward rays from just below its top edge, 1 unit
 * either side of centre, test for objects on boxMask. The animator's "pressed" bool holds the
 * state. When it changes, every linked DynamicObject gets Activate or Deactivate, so the items are
 * called only on the frames the plate is pressed or released. All items are deactivated at Start.
 * In the editor, gizmo lines link the plate to each item.
 */
using UnityEngine;

public class PressurePad : MonoBehaviour {

    public LayerMask boxMask;
    public DynamicObject[] items;
    private Vector2 rayOrigin;

    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start () {
        Bounds bounds = GetComponent<Collider2D>().bounds;
        // Expand(−2) shrinks the bounds by 1 unit on each side. The ray origin therefore sits 1
        // unit below the top edge at the horizontal centre. With a top at y 10, the rays run from
        // y 9 up to 10.
        bounds.Expand(-2f);
        rayOrigin = (new Vector2(bounds.min.x, bounds.max.y) + new Vector2(bounds.max.x, bounds.max.y)) / 2;
        foreach (DynamicObject item in items) {
            item.Deactivate();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Either ray hitting counts as pressed, so a box resting off-centre still triggers the
        // plate.
        RaycastHit2D hitLeft = Physics2D.Raycast(rayOrigin + Vector2.right * 1f, Vector2.up, 1f, boxMask);
        RaycastHit2D hitRight = Physics2D.Raycast(rayOrigin - Vector2.right * 1f, Vector2.up, 1f, boxMask);
        if (hitLeft || hitRight) {
            if (!animator.GetBool("pressed")) {
                animator.SetBool("pressed", true);
                foreach (DynamicObject item in items) {
                    item.Activate();
                }
            }
        }
        else if (animator.GetBool("pressed")) {
            animator.SetBool("pressed", false);
            foreach (DynamicObject item in items) {
                item.Deactivate();
            }
        }
    }

    /// <summary>
    /// Draws from 7 units below the pad to the item. For a sprite it uses the item's pivot. For a
    /// polygon it uses each path's vertex average, converted to world space. For a box it uses the
    /// collider offset.
    /// </summary>
    void DrawGizmo(DynamicObject item) {
        if (item.GetComponent<SpriteRenderer>())
            Gizmos.DrawLine(transform.position + Vector3.down * 7f, item.transform.position);
        else if (item.GetComponent<PolygonCollider2D>()) {
            Vector2 loc;
            PolygonCollider2D p = item.GetComponent<PolygonCollider2D>();
            for (int i = 0; i < p.pathCount; i++) {
                Vector2[] path = p.GetPath(i);
                float midx = 0;
                float midy = 0;
                for (int j = 0; j < path.Length; j++) {
                    midx += path[j].x;
                    midy += path[j].y;
                }
                loc.x = midx / path.Length;
                loc.y = midy / path.Length;
                Gizmos.DrawLine(transform.position + Vector3.down * 7f, item.transform.TransformPoint(loc));
            }
        }
        else if (item.GetComponent<BoxCollider2D>()){
            Gizmos.DrawLine(transform.position + Vector3.down * 7f, item.transform.TransformPoint(item.GetComponent<BoxCollider2D>().offset));
        }
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.cyan;
        foreach (DynamicObject item in items) {
            DrawGizmo(item);
        }
    }
}
