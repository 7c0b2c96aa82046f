using UnityEngine;

/// <summary>
/// Moves its object by a velocity, cut short where rays from its leading edges hit a collider on
/// collisionMask. Colliders on PlatformLayer are one-way platforms: they hold it only when it comes
/// down on them from above.
/// </summary>
public class Controller2D : RaycastController
{
    public CollisionInfo collisions;
    /// <summary>
    /// True while it stands on a one-way platform, or when a moving platform carried it this step.
    /// </summary>
    [HideInInspector]
    public bool standingOnPlatform;

    public void Move(Vector3 velocity, Vector2 input)
    {
        Move(velocity, false);
    }

    public void Move(Vector3 velocity, bool standingOnPlatform = false)
    {
        Move(velocity, standingOnPlatform, false);
    }

    /// <summary>
    /// The ghost flies on both axes and is never held by a one-way platform.
    /// </summary>
    public void MoveGhost(Vector3 velocity, Vector2 input)
    {
        Move(velocity, false, true);
    }

    void Move(Vector3 velocity, bool standingOnPlatform, bool ghost)
    {
        UpdateRaycastOrigins();
        collisions.Reset();
        this.standingOnPlatform = false;

        if (velocity.x != 0)
        {
            HorizontalCollisions(ref velocity, ghost);
        }
        if (velocity.y != 0)
        {
            VerticalCollisions(ref velocity, ghost);
        }

        transform.Translate(velocity);

        if (standingOnPlatform)
        {
            collisions.below = true;
        }
    }

    void HorizontalCollisions(ref Vector3 velocity, bool ghost)
    {
        float directionX = Mathf.Sign(velocity.x);
        float rayLength = Mathf.Abs(velocity.x) + skinWidth;

        for (int i = 0; i < horizontalRayCount; i++)
        {
            Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            rayOrigin += Vector2.up * (horizontalRaySpacing * i);
            RaycastHit2D hit = Cast(rayOrigin, Vector2.right * directionX, rayLength, false);

            if (hit)
            {
                velocity.x = (hit.distance - skinWidth) * directionX;
                rayLength = hit.distance;

                collisions.left = directionX == -1;
                collisions.right = directionX == 1;

                if (!ghost)
                {
                    PushBox(hit.collider.GetComponent<Box>(), directionX);
                }
            }
        }
    }

    void VerticalCollisions(ref Vector3 velocity, bool ghost)
    {
        float directionY = Mathf.Sign(velocity.y);
        float rayLength = Mathf.Abs(velocity.y) + skinWidth;
        int platformLayer = LayerMask.NameToLayer("PlatformLayer");

        for (int i = 0; i < verticalRayCount; i++)
        {
            Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
            // Shifted by the horizontal move already allowed, so the rays start where it will be.
            rayOrigin += Vector2.right * (verticalRaySpacing * i + velocity.x);
            RaycastHit2D hit = Cast(rayOrigin, Vector2.up * directionY, rayLength, directionY == -1 && !ghost);

            if (hit)
            {
                velocity.y = (hit.distance - skinWidth) * directionY;
                rayLength = hit.distance;

                collisions.below = directionY == -1;
                collisions.above = directionY == 1;
                standingOnPlatform = hit.collider.gameObject.layer == platformLayer;
            }
        }
    }

    /// <summary>
    /// The nearest hit that holds it. Its own colliders never do. Sideways, what it starts inside
    /// doesn't either, so it can move out. A one-way platform holds only when oneWayHolds is set
    /// and the ray starts above it.
    /// </summary>
    RaycastHit2D Cast(Vector2 origin, Vector2 direction, float length, bool oneWayHolds)
    {
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(origin, direction, length, collisionMask))
        {
            if (hit.transform == transform || (direction.y == 0 && hit.distance == 0))
            {
                continue;
            }
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("PlatformLayer") && (!oneWayHolds || hit.distance == 0))
            {
                continue;
            }
            return hit;
        }
        return new RaycastHit2D();
    }

    /// <summary>
    /// A human Player walking into a Box pushes it at boxPushingSpeed for the box's next step.
    /// </summary>
    void PushBox(Box box, float directionX)
    {
        Player player = GetComponent<Player>();
        if (box && player)
        {
            box.velocity.x = directionX * player.boxPushingSpeed;
            player.isPushing = true;
            player.animator.SetBool("isPushing", true);
        }
    }

    /// <summary>
    /// Whether its collider, less the skin, overlaps a collider on mask: rays up through it find
    /// anything inside or crossing it.
    /// </summary>
    public bool isInWall(LayerMask mask)
    {
        UpdateRaycastOrigins();
        float height = raycastOrigins.topLeft.y - raycastOrigins.bottomLeft.y;

        for (int i = 0; i < verticalRayCount; i++)
        {
            Vector2 rayOrigin = raycastOrigins.bottomLeft + Vector2.right * (verticalRaySpacing * i);
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(rayOrigin, Vector2.up, height, mask))
            {
                if (hit.transform != transform)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;

        public void Reset()
        {
            above = below = false;
            left = right = false;
        }
    }
}
