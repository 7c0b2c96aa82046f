/*
 * Checks moving platforms and pushable boxes in scene 2, building each platform with Mover and
 * sampling positions after set spans of simulated time. Mover's fixed speed of 40 makes the
 * expected spots easy to work out, for example 10 units after a quarter second. At allows 3 units
 * of error for frame rounding. Mover is internal because AmbientTests builds a platform with it
 * too.
 */
using UnityEngine;
using Xunit;

// Moving platforms and boxes (and the waypoint gizmo).
public class PlatformTests
{
    /// <summary>
    /// Builds a 32 by 8 box on PlatformLayer that carries the Player layer. Its waypoints are local
    /// to it, and it starts activated, so tests that need it still must set activated to false
    /// after the call.
    /// </summary>
    internal static MovingPlatformController Mover(float y, bool cyclic, bool stopInEnd, params Vector3[] waypoints)
    {
        MovingPlatformController mover = Program.Box("Mover", 0, y, 32, 8, "PlatformLayer").gameObject.AddComponent<MovingPlatformController>();
        mover.passengerMask = LayerMask.GetMask("Player");
        mover.localWaypoints = waypoints;
        mover.speed = 40;
        mover.cyclic = cyclic;
        mover.stopInEnd = stopInEnd;
        mover.activated = true;
        return mover;
    }

    // Within 3 units: a waypoint can take a frame more than its time.
    static void At(Component thing, float x, float y)
    {
        Assert.InRange(Vector3.Distance(new Vector3(x, y), thing.transform.position), 0, 3);
    }

    /// <summary>
    /// Two waypoints with a right angle between them. With the start, they make a triangle whose
    /// closing edge is the diagonal back to the start.
    /// </summary>
    static readonly Vector3 right = new Vector3(40, 0), corner = new Vector3(40, 40);

    [Fact]
    public void MovingPlatformCarriesThePlayerStandingOnIt()
    {
        MovingPlatformController mover = null;
        Scenes.Load(2, () => mover = Mover(40, false, false, Vector3.zero, new Vector3(60, 0)));
        // Held still until the player has landed on it. After activation, one second at speed 40
        // carries both 40 units right.
        mover.activated = false;
        Scenes.Enter();
        Scenes.player.transform.position = new Vector3(0, 60);
        Scenes.Seconds(0.5f);
        mover.activated = true;
        Scenes.Seconds(1);
        At(Scenes.player, 40, 52);
    }

    [Fact]
    public void PlatformsEaseWaitStopAndRunCyclicOrBackAndForth()
    {
        MovingPlatformController linear = null, eased = null, cyclic = null, stopping = null, back = null;
        Scenes.Load(2, () =>
        {
            linear = Mover(100, false, false, Vector3.zero, right);
            linear.waitTime = 0.5f;
            eased = Mover(150, false, false, Vector3.zero, right);
            eased.easeAmount = 1;
            cyclic = Mover(200, true, false, Vector3.zero, right, corner);
            stopping = Mover(300, false, true, Vector3.zero, right);
            back = Mover(400, true, false, Vector3.zero, right, corner);
            back.speed = 80;
            back.waitTime = 1;
        });
        Scenes.Seconds(0.25f);
        At(linear, 10, 100);
        // After 0.25 s the linear platform has gone 40 × 0.25 = 10 units. The eased one lags at 4,
        // since easing slows the start.
        At(eased, 4, 150);
        Host.DrawGizmos();
        // The cyclic platform at y 200 draws its closing edge from the corner (40, 240) back to
        // the start (0, 200).
        Assert.Contains((Color.magenta, new Vector3(40, 240), new Vector3(0, 200)), Host.gizmoLines);
        Scenes.Seconds(0.25f);
        // Reversed at 0.5 s, the eased platform is back at its start within the next half second.
        eased.Reverse();
        Scenes.Seconds(0.5f);
        At(eased, 0, 150);

        // Half a second's wait at each end.
        Scenes.Seconds(0.4f);
        At(linear, 40, 100);
        Scenes.Seconds(0.6f);
        At(linear, 20, 100);
        At(cyclic, 40, 240);
        At(stopping, 40, 300);

        // The cyclic one goes straight back to its start.
        Scenes.Seconds(1);
        At(linear, 0, 100);
        // The diagonal back is 40√2, about 56.6 units. After 1 s at 40 a second the platform has
        // covered 40 of it, which is 40/√2, about 28.3, on each axis.
        At(cyclic, 40 - 40 / Mathf.Pow(2, 0.5f), 240 - 40 / Mathf.Pow(2, 0.5f));

        // Reversed while it waits at its start, the one with a wait runs back along its closing edge.
        Scenes.Seconds(1);
        // At 4 s the fast platform has done: the right leg (0.5 s), a wait (1 s), the corner leg
        // (0.5 s), a wait (1 s) and the 56.6-unit diagonal at speed 80 (about 0.71 s). That is
        // about 3.71 s, so it is still waiting at its start.
        back.Reverse();
        Scenes.Seconds(2.5f);
        At(back, 40, 440);
    }

    [Fact]
    public void BoxFallsWithItsRiderAndIsPushedByThePlayerNotAGhost()
    {
        Box box = null;
        Scenes.Load(2, () =>
        {
            box = Program.Box("Box", 40, 108, 16, 16, "Box").gameObject.AddComponent<Box>();
            box.GetComponent<Controller2D>().collisionMask = LayerMask.GetMask("BlockingLayer");
            box.passengerMask = LayerMask.GetMask("Player");
            GameObject.Find("Player").transform.position = new Vector3(40, 124);
        });
        // The player placed on the box rides it down, staying 16 units above it while they fall.
        Scenes.Seconds(0.3f);
        Assert.Equal(box.transform.position.y + 16, Scenes.player.transform.position.y, 0.1);
        Scenes.Seconds(0.5f);
        At(box, 40, 8);
        At(Scenes.player, 40, 24);

        // The level's entry walk takes the player off it; back into it.
        Scenes.Enter();
        Host.SetAxis("Horizontal", -1);
        Scenes.Until(() => Scenes.player.isPushing, 2);
        // Pushing moves the box at half the player's pushing speed, so over half a second it goes
        // a quarter of that speed to the left.
        float x = box.transform.position.x - Scenes.player.boxPushingSpeed / 2;
        Scenes.Seconds(0.5f);
        Assert.Equal(x, box.transform.position.x, 1.0);

        // As a ghost the player cannot push, so the box does not move.
        Scenes.Press("SwitchForm");
        x = box.transform.position.x;
        Scenes.Seconds(0.5f);
        Assert.Equal(x, box.transform.position.x);
    }
}
