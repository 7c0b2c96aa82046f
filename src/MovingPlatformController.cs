/*
 * Moves a platform along world waypoints built from local offsets, with easing, pauses at each
 * waypoint, and either looping or ping-pong routes. Each physics step computes this step's
 * displacement, finds passengers with raycasts from the RaycastController origins, moves some of
 * them before and some after the platform itself, and caches each passenger's Controller2D. Other
 * DynamicObject components drive it through activated, Reverse and fromWaypointIndex.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingPlatformController : RaycastController
{
    public LayerMask passengerMask;

    public bool activated;
    public bool stopInEnd;

    /// <summary>
    /// Offsets from the platform's start position; they become absolute positions in
    /// globalWaypoints.
    /// </summary>
    public Vector3[] localWaypoints;
    Vector3[] globalWaypoints;
    Vector3 startingPosition;

    public float speed;
    public bool cyclic;
    public float waitTime;

    [Range(0, 2)]
    public float easeAmount;

    /// <summary>
    /// Index of the waypoint the current segment starts from. A value of -1 makes the segment start
    /// from startingPosition instead.
    /// </summary>
    public int fromWaypointIndex;
    float percentBetweenWaypoints;
    float nextMoveTime;
    float distanceBetweenWaypoints;

    public List<PassengerMovement> passengerMovement;
    Dictionary<Transform, Controller2D> passengerDictionary = new Dictionary<Transform, Controller2D>();
    public Vector3 velocity;

    /// <summary>
    /// Tint applied to the decorative mushroom sprite spawned on the platform.
    /// </summary>
    public Color color = new Color(58f/255f, 241f/255f, 1, 1);

    public override void Start()
    {
        horizontalRayCount = 2;
        // One vertical ray per 4 units of collider width, truncated: width 18 gives 4 rays, and a
        // width under 4 gives none.
        verticalRayCount = (int)( GetComponent<BoxCollider2D>().size.x / 4 );
        base.Start();

        // Captured before changeWaypoints, because waypoints are offset from this fixed start and
        // not from the current position.
        startingPosition = transform.position;
        changeWaypoints(localWaypoints);

        PlatformMushrooms mushrooms = FindObjectOfType<PlatformMushrooms>();
        SpawnMushroom(mushrooms.mushrooms, mushrooms.mat);
    }

    void SpawnMushroom(Sprite[] shrooms, Material mat)
    {
        GameObject shroom = new GameObject();
        shroom.AddComponent<SpriteRenderer>();
        shroom.GetComponent<SpriteRenderer>().sprite = shrooms[Random.Range(0, shrooms.Length)];
        shroom.GetComponent<SpriteRenderer>().sortingOrder = 1;
        shroom.GetComponent<SpriteRenderer>().color = color;
        shroom.GetComponent<SpriteRenderer>().material = mat;
         shroom.transform.SetParent(transform, false);
        // Randomly +1 or -1, picking the left or right end of the platform; with a width of 32,
        // the mushroom sits 8 units from the collider centre, 0.5 above it. The second roll below
        // randomly mirrors the sprite.
        float lado = Mathf.Pow(-1, Random.Range(0, 2));
        shroom.transform.Translate(new Vector3(collider.offset.x + (collider.size.x / 2 - 8) * lado, collider.offset.y + 0.5f, 0)); 
		lado = Mathf.Pow(-1, Random.Range(0, 2));
		shroom.transform.localScale = new Vector3(lado,1,1);
    }
    void FixedUpdate()
    {
        if (activated)
        {
            UpdateRaycastOrigins();

            velocity = CalculatePlatformMovement();

            CalculatePassengerMovement(velocity);

            // Passengers flagged to move first are moved, then the platform, then the rest.
            MovePassengers(true);
            transform.Translate(velocity);
            MovePassengers(false);
        }
    }

    public void changeWaypoints(Vector3[] localWaypoints)
    {
        globalWaypoints = new Vector3[localWaypoints.Length];
        for (int i = 0; i < localWaypoints.Length; i++)
        {
            globalWaypoints[i] = localWaypoints[i] + startingPosition;
        }
    }

    float Ease(float x)
    {
        // With easeAmount 0 this is linear; with easeAmount 1 and x = 0.25 it gives 0.0625 /
        // (0.0625 + 0.5625) = 0.1, slow at the ends and fast in the middle.
        float a = easeAmount + 1;
        return Mathf.Pow(x, a) / (Mathf.Pow(x, a) + Mathf.Pow(1 - x, a));
    }

    public void Reverse()
    {
        // Mirrors the segment index onto the reversed array: with 4 waypoints, segment 0 becomes
        // 2; the percent is flipped so the position does not jump. A cyclic index left at Length
        // after the last segment is wrapped first.
        fromWaypointIndex %= globalWaypoints.Length;
        if (fromWaypointIndex != globalWaypoints.Length - 1)
        {
            fromWaypointIndex = (globalWaypoints.Length - 2) - fromWaypointIndex;
        }
        System.Array.Reverse(globalWaypoints);
        percentBetweenWaypoints = 1 - percentBetweenWaypoints;
    }

    Vector3 CalculatePlatformMovement()
    {

        // Holds still during the pause after reaching a waypoint.
        if (Time.time < nextMoveTime)
        {
            return Vector3.zero;
        }

        // Wraps a cyclic index that ran to Length. In C#, -1 % n stays -1, so the start-position
        // case survives this line and its target becomes waypoint 0.
        fromWaypointIndex %= globalWaypoints.Length;
        int toWaypointIndex = (fromWaypointIndex + 1) % globalWaypoints.Length;

        if (fromWaypointIndex == -1)
        {
            distanceBetweenWaypoints = Vector3.Distance(startingPosition, globalWaypoints[toWaypointIndex]);
        }
        else
        {
            distanceBetweenWaypoints = Vector3.Distance(globalWaypoints[fromWaypointIndex], globalWaypoints[toWaypointIndex]);
        }

        // Advances by distance covered rather than by a fixed fraction: speed 10 over a 50-unit
        // segment with 0.02-second steps adds 0.004 a step, taking 5 seconds before easing.
        percentBetweenWaypoints += Time.deltaTime * speed / distanceBetweenWaypoints;
        percentBetweenWaypoints = Mathf.Clamp01(percentBetweenWaypoints);
        float easedPercentBetweenWaypoints = Ease(percentBetweenWaypoints);

        Vector3 newPos;
        if (fromWaypointIndex == -1)
        {
            newPos = Vector3.Lerp(startingPosition, globalWaypoints[toWaypointIndex], easedPercentBetweenWaypoints);
        }
        else
        {
            newPos = Vector3.Lerp(globalWaypoints[fromWaypointIndex], globalWaypoints[toWaypointIndex], easedPercentBetweenWaypoints);
        }

        if (percentBetweenWaypoints >= 1)
        {
            percentBetweenWaypoints = 0;
            fromWaypointIndex++;

            // On reaching the last waypoint, a non-cyclic route restarts from index 0 on the
            // reversed array (ping-pong). A cyclic route keeps going, so index Length-1 runs the
            // closing segment back to waypoint 0. stopInEnd deactivates the platform whenever this
            // condition is met.
            if (fromWaypointIndex >= globalWaypoints.Length - 1)
            {
                if (!cyclic)
                {
                    fromWaypointIndex = 0;
                    System.Array.Reverse(globalWaypoints);
                }
                if (stopInEnd)
                {
                    activated = false;
                }
            }

            nextMoveTime = Time.time + waitTime;
        }

        // Returns the displacement to apply this step, not a position.
        return newPos - transform.position;
    }

    public void MovePassengers(bool beforeMovePlatform)
    {
        foreach (PassengerMovement passenger in passengerMovement)
        {
            // Each passenger's Controller2D is looked up once and cached by transform.
            if (!passengerDictionary.ContainsKey(passenger.transform))
            {
                passengerDictionary.Add(passenger.transform, passenger.transform.GetComponent<Controller2D>());
            }

            if (passenger.moveBeforePlatform == beforeMovePlatform)
            {
                passengerDictionary[passenger.transform].Move(passenger.velocity, passenger.standingOnPlatform);
                passengerDictionary[passenger.transform].standingOnPlatform = true;
            }
        }

    }

    /// <summary>
    /// Rebuilds the passenger list for one step in three passes: riders pushed vertically, objects
    /// pushed sideways, and riders carried on top of a platform moving down or sideways. The set
    /// ensures a passenger is moved once even when several rays hit it. Every pass only accepts
    /// passengers whose bottom is above the platform's top, and skips hits reported at zero
    /// distance.
    /// </summary>
    void CalculatePassengerMovement(Vector3 velocity)
    {
        HashSet<Transform> movedPassengers = new HashSet<Transform>();
        passengerMovement = new List<PassengerMovement>();

        float directionX = Mathf.Sign(velocity.x);
        float directionY = Mathf.Sign(velocity.y);

        //vertically moving platform
        if (velocity.y != 0)
        {
            // The extra unit reaches passengers just beyond the edge the rays start from.
            float rayLength = Mathf.Abs(velocity.y) + 1;

            for (int i = 0; i < verticalRayCount; i++)
            {
                Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
                rayOrigin += Vector2.right * (verticalRaySpacing * i);
                RaycastHit2D[] hits = Physics2D.RaycastAll(rayOrigin, Vector2.up * directionY, rayLength, passengerMask);

                for (int j = 0; j < hits.Length; j++)
                {
                    if (hits[j].distance != 0)
                    {
                        if (!movedPassengers.Contains(hits[j].transform))
                        {
                            if ( hits[j].collider.GetComponent<RaycastController>().raycastOrigins.bottomLeft.y > raycastOrigins.topLeft.y )
                            {
                                movedPassengers.Add(hits[j].transform);
                                float pushX = (directionY == 1) ? velocity.x : 0;
                                // Moves the passenger by the platform's move minus the gap already
                                // between them. Moving up 2 with a hit at distance 1.5 gives pushY
                                // = 2 - 0.5 = 1.5. Horizontal carry applies only when rising.
                                float pushY = velocity.y - (hits[j].distance - 1) * directionY;

                                passengerMovement.Add(new PassengerMovement(hits[j].transform, new Vector3(pushX, pushY), (directionY == 1), true));
                            }
                        }
                    }
                }
            }
        }

        //horizontally moving platform
        if (velocity.x != 0)
        {
            float rayLength = Mathf.Abs(velocity.x) + 1;

            for (int i = 0; i < horizontalRayCount; i++)
            {
                Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
                rayOrigin += Vector2.up * (horizontalRaySpacing * i);
                RaycastHit2D[] hits = Physics2D.RaycastAll(rayOrigin, Vector2.right * directionX, rayLength, passengerMask);

                for (int j = 0; j < hits.Length; j++)
                {
                    if (hits[j].distance != 0)
                    {
                        if (!movedPassengers.Contains(hits[j].transform))
                        {
                            if (hits[j].collider.GetComponent<RaycastController>().raycastOrigins.bottomLeft.y > raycastOrigins.topLeft.y)
                            {
                                movedPassengers.Add(hits[j].transform);
                                float pushX = velocity.x - (hits[j].distance - 1) * directionX;
                                // A fixed downward push of 1 is added to the sideways push.
                                float pushY = -1;

                                passengerMovement.Add(new PassengerMovement(hits[j].transform, new Vector3(pushX, pushY), false, true));
                            }
                        }
                    }
                }
            }
        }

        //passenger on top of a horizontally or downward moving platform
        if (directionY == -1 || (velocity.y == 0 && velocity.x != 0))
        {
            float rayLength = 2;

            for (int i = 0; i < verticalRayCount; i++)
            {
                Vector2 rayOrigin = raycastOrigins.topLeft + Vector2.right * (verticalRaySpacing * i);
                RaycastHit2D[] hits = Physics2D.RaycastAll(rayOrigin, Vector2.up, rayLength, passengerMask);

                for (int j = 0; j < hits.Length; j++)
                {
                    if (hits[j].distance != 0)
                    {
                        if (!movedPassengers.Contains(hits[j].transform))
                        {
                            if (hits[j].collider.GetComponent<RaycastController>().raycastOrigins.bottomLeft.y > raycastOrigins.topLeft.y)
                            {
                                movedPassengers.Add(hits[j].transform);
                                float pushX = velocity.x;
                                float pushY = velocity.y;

                                // These riders take the full platform velocity and are moved after
                                // the platform.
                                passengerMovement.Add(new PassengerMovement(hits[j].transform, new Vector3(pushX, pushY), true, false));
                            }
                        }
                    }
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        if (localWaypoints != null && localWaypoints.Length != 0)
        {
            float size = 3;

            // In play mode the drawing uses the stored world waypoints, which a ping-pong route
            // may have reversed; in the editor it uses offsets from the current position. All
            // points are shifted by the collider offset.
            Vector3 previousPos = (Application.isPlaying) ? globalWaypoints[0] : localWaypoints[0] + transform.position;
            previousPos += new Vector3(GetComponent<BoxCollider2D>().offset.x, GetComponent<BoxCollider2D>().offset.y, 0);
            for (int i = 0; i < localWaypoints.Length; i++)
            {
                Vector3 globalWaypointPos = (Application.isPlaying) ? globalWaypoints[i] : localWaypoints[i] + transform.position;
                globalWaypointPos += new Vector3(GetComponent<BoxCollider2D>().offset.x, GetComponent<BoxCollider2D>().offset.y, 0);
                if (i == 1)
                {
                    Gizmos.color = Color.green;
                }
                else
                {
                    Gizmos.color = Color.red;
                }
                Gizmos.DrawLine(globalWaypointPos - Vector3.up * size, globalWaypointPos + Vector3.up * size);
                Gizmos.DrawLine(globalWaypointPos - Vector3.left * size, globalWaypointPos + Vector3.left * size);

                if (i == 0)
                {
                    Gizmos.color = Color.green;
                }
                else
                {
                    Gizmos.color = Color.magenta;
                }
                if (i < localWaypoints.Length - 1)
                {
                    Vector3 localWaypointPos = (Application.isPlaying) ? globalWaypoints[i + 1] : localWaypoints[i + 1] + transform.position;
                    localWaypointPos += new Vector3(GetComponent<BoxCollider2D>().offset.x, GetComponent<BoxCollider2D>().offset.y, 0);
                    Gizmos.DrawLine(globalWaypointPos, localWaypointPos);
                }
                else if (cyclic)
                {
                    // The closing segment of a cyclic route is drawn back to waypoint 0.
                    Gizmos.DrawLine(globalWaypointPos, previousPos);
                }
            }
        }
    }

    /// <summary>
    /// One passenger's move for this step: the displacement, whether it counts as standing on the
    /// platform, and whether it moves before the platform does.
    /// </summary>
    public struct PassengerMovement
    {
        public Transform transform;
        public Vector3 velocity;
        public bool standingOnPlatform;
        public bool moveBeforePlatform;

        public PassengerMovement(Transform _transform, Vector3 _velocity, bool _standingOnPlatform, bool _moveBeforePlatform)
        {
            transform = _transform;
            velocity = _velocity;
            standingOnPlatform = _standingOnPlatform;
            moveBeforePlatform = _moveBeforePlatform;
        }
    }
}
