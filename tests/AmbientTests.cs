/*
 * Builds ambient creatures, decorations, a tiled map and switch-like objects in level scene 2,
 * inside the setup callback given to Scenes.Load. Each test then steps the host by frames or
 * seconds and checks animator triggers, light intensity, renderer alpha, the positions of
 * generated children, or the gizmo lines and cubes the host records. The static helpers follow one
 * pattern: With adds an Animator before the component so Fired can read triggers back, Shape
 * builds a rectangle collider the way the map does, Child finds what a component spawned, and Line
 * asserts one recorded gizmo line.
 */
using Tiled2Unity;
using UnityEngine;
using Xunit;

// Ambient life, decorations, the tiled map and the editor gizmos.
public class AmbientTests
{
    /// <summary>
    /// The object is named after the component type, which lets other code find it by that name.
    /// The Animator is added before T, so it already exists when T is attached.
    /// </summary>
    static T With<T>(float x, float y) where T : Component
    {
        GameObject thing = Program.Make(typeof(T).Name, x, y);
        thing.AddComponent<Animator>();
        return thing.AddComponent<T>();
    }

    /// <summary>
    /// Reads the named trigger through GetBool on the Animator that With added, so it only tells
    /// whether the trigger has been set.
    /// </summary>
    static bool Fired(Component thing, string trigger)
    {
        return thing.GetComponent<Animator>().GetBool(trigger);
    }

    /// <summary>
    /// Generated decorations are looked up by the name a GameObject gets when it is created without
    /// one. A child given its own name would not be found here.
    /// </summary>
    static Transform Child(Component thing)
    {
        return thing.transform.FindChild("New Game Object");
    }

    static float Alpha(Component thing)
    {
        return thing.GetComponent<Renderer>().material.color.a;
    }

    // A rectangle below and right of (x, y), the object at the origin as the tiled map puts it.
    static T Shape<T>(float x, float y, float width, float height) where T : Component
    {
        GameObject shape = Program.Make("Shape", 0, 0);
        shape.AddComponent<MeshRenderer>();
        // The corners run clockwise from the top-left at (x, y), with y growing upwards. For
        // example, Shape(20, 60, 40, 4) gives (20, 60), (60, 60), (60, 56) and (20, 56), in local
        // space.
        shape.AddComponent<PolygonCollider2D>().SetPath(0, new Vector2[] {
            new Vector2(x, y), new Vector2(x + width, y), new Vector2(x + width, y - height), new Vector2(x, y - height) });
        return shape.AddComponent<T>();
    }

    static void Line(Color color, float x, float y, float toX, float toY)
    {
        // Lines are matched as exact (color, from, to) tuples, so direction matters: the same line
        // drawn from the target back to the source would not match.
        Assert.Contains((color, new Vector3(x, y), new Vector3(toX, toY)), Host.gizmoLines);
    }

    [Fact]
    public void AmbientLifeRunsOnItsTimersAndNearThePlayer()
    {
        Bat bat = null;
        Spider spider = null;
        HoleJumpscare hole = null;
        Torch torch = null;
        TorchMoving moving = null;
        LightFlicker flicker = null;
        BackgroundScrolling background = null;
        AudioSource river = null;
        // Setting each min equal to its max makes the timers deterministic: every rest lasts
        // exactly 1 second, and the spider's swings are fixed at 0.5.
        Scenes.Load(2, () =>
        {
            bat = With<Bat>(0, 200);
            bat.minRestTime = bat.maxRestTime = 1;
            hole = With<HoleJumpscare>(0, 200);
            hole.minRestTime = hole.maxRestTime = 1;
            spider = With<Spider>(0, 200);
            spider.minRestTime = spider.maxRestTime = 1;
            spider.minSwings = spider.maxSwings = 0.5f;
            // At x 500 the torch counts as away from the player, and at x 300 as near. The test
            // gives it a Light child itself, so the null check after the first step shows the
            // torch hid that light.
            torch = With<Torch>(500, 50);
            Program.Make("Light", 0, 0, torch.transform).AddComponent<Light>();
            moving = With<TorchMoving>(10, 50);
            moving.max = 100;
            moving.speed = 50;
            flicker = With<LightFlicker>(0, 0);
            flicker.gameObject.AddComponent<Light>();
            flicker.minimum = 0.2f;
            flicker.maximum = 0.6f;
            background = With<BackgroundScrolling>(0, 0);
            background.gameObject.AddComponent<MeshRenderer>();
            background.speed = 5;
            // The Game passed to Load starts soundvol at 0.3, and River copies it to its
            // AudioSource. A later change to Game.current.soundvol reaches the source in the steps
            // that follow.
            river = With<River>(0, 0).gameObject.AddComponent<AudioSource>();
            With<Flies>(0, 0);
        }, new Game { soundvol = 0.3f });
        Host.Step();
        Light light = flicker.GetComponent<Light>();
        Assert.Equal(0.3f, river.volume);
        Assert.True(Object.FindObjectOfType<Flies>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Flies"));
        Assert.Null(torch.GetComponentInChildren<Light>());

        // Both changes are made between frames and are checked only after the 20 steps below, once
        // the components have had frames to react.
        Game.current.soundvol = 0.8f;
        torch.transform.position = new Vector3(300, 50);
        for (int i = 0; i < 20; i++)
        {
            Host.Step();
            // The flicker stays within its minimum and maximum on every single frame, not only on
            // average.
            Assert.InRange(light.intensity, 0.2f, 0.6f);
        }
        float first = light.intensity;
        Assert.Equal(0.8f, river.volume);
        Assert.NotNull(torch.GetComponentInChildren<Light>());
        // 10 less 21 frames' 1 unit, plus max - min once.
        Assert.Equal(89, moving.transform.position.x, 0.01);
        Assert.Equal(Time.time / 2, background.GetComponent<Renderer>().material.mainTextureOffset.x, 0.001);

        // The frame count so far is one step plus 20 more, or 0.42 s at 0.02 s a frame. After
        // another 0.48 s the total is 0.90 s, still short of the 1 s rest, so no trigger has fired
        // yet. Meanwhile the flicker has picked a new intensity.
        Scenes.Seconds(0.48f);
        Assert.NotEqual(first, light.intensity);
        Assert.False(Fired(bat, "fly") || Fired(hole, "show") || Fired(spider, "rappelDown"));
        // This brings the total to 1.10 s, past the 1 s rest, so all three triggers have fired.
        // The spider's swings keep it from going back up yet.
        Scenes.Seconds(0.2f);
        Assert.True(Fired(bat, "fly") && Fired(hole, "show") && Fired(spider, "rappelDown") && !Fired(spider, "rappelUp"));
        Scenes.Seconds(0.5f);
        Assert.True(Fired(spider, "rappelUp"));
    }

    [Fact]
    public void MapOpacityAndDecorationsFadingWithTheirPlatforms()
    {
        MeshRenderer map = null;
        PlatformMushrooms sprites = null;
        PlatformActivator platform = null;
        WallUse wide = null, tall = null;
        MovingPlatformController mover = null;
        Scenes.Load(2, () =>
        {
            // Uses the scene's own PlatformMushrooms and gives it sprites, so the placed moss can
            // be compared by reference.
            sprites = Object.FindObjectOfType<PlatformMushrooms>();
            sprites.mossHorizonal = new Sprite();
            sprites.mossVertical = new Sprite();
            platform = Shape<PlatformActivator>(20, 60, 40, 4);
            wide = Shape<WallUse>(300, 100, 40, 10);
            // This wall differs from the wide one only in proportions, 10 by 60 against 40 by 10,
            // so the choice of moss sprite rests on shape alone.
            tall = Shape<WallUse>(400, 100, 10, 60);
            // Both objects sit at (0, 10), so their local shapes are shifted up by 10. The wide
            // wall's top-left corner at (300, 100) becomes (300, 110), where its moss is expected.
            platform.transform.position = wide.transform.position = new Vector3(0, 10);
            mover = PlatformTests.Mover(20, false, false);
            mover.activated = false;
            mover.GetComponent<BoxCollider2D>().offset = new Vector2(60, 120);
            map = Program.Make("Map", 0, 0).AddComponent<MeshRenderer>();
            map.gameObject.AddComponent<TiledInitialShaderProperties>().InitialOpacity = 0.4f;
        });
        // The initial opacity is already on the map's material when Load returns, before any frame
        // is stepped.
        Assert.Equal(new Color(1, 1, 1, 0.4f), map.material.color);
        Host.Step();
        Transform mushroom = Child(platform), moss = Child(wide);
        // Either of two spots is accepted, so the test does not depend on which one the mushroom
        // is placed at.
        Assert.Contains(mushroom.position, new[] { new Vector3(28, 66), new Vector3(52, 66) });
        Assert.Same(sprites.mossHorizonal, moss.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(new Vector3(300, 110), moss.position);
        Assert.Same(sprites.mossVertical, Child(tall).GetComponent<SpriteRenderer>().sprite);
        Assert.Contains(Child(mover).position, new[] { new Vector3(52, 140.5f), new Vector3(68, 140.5f) });
        // The decoration starts at alpha 0.2 while its platform is inactive.
        Assert.Equal(0.2f, Alpha(mushroom));

        // Both are used together, but after half a second the mushroom has followed its platform
        // to full alpha while the wall's moss keeps 0.2.
        platform.Use();
        wide.Use();
        Scenes.Seconds(0.5f);
        Assert.Equal((1, 1, 0.2f), (Alpha(platform), Alpha(mushroom), Alpha(moss)));
    }

    // Drawn as in the editor, before the level runs.
    [Fact]
    public void GizmosLinkSwitchesPadsCagesDoorsAndTeleportsToTargets()
    {
        Scenes.Load(2, () =>
        {
            // The door counts as a target because it is a DynamicObject, placed in the button's
            // activate list below.
            TeleportDoor door = With<TeleportDoor>(300, 50);
            door.gameObject.AddComponent<SpriteRenderer>();
            door.otherDoor = Program.Make("OtherDoor", 400, 50).transform;
            BoxCollider2D switched = Program.Box("Switched", 0, 0, 8, 8, "Default");
            switched.offset = new Vector2(500, 200);
            GameObject key = Program.Make("Key", 170, 100);
            key.AddComponent<SpriteRenderer>().color = Color.yellow;

            Button button = With<Button>(100, 100);
            Program.Make("ButtonCap", 0, 0, button.transform);
            button.states = new ButtonState[] { new ButtonState { itemsToActivate = new DynamicObject[] { door },
                itemsToDeactivate = new DynamicObject[] { Scenes.Platform(0, 0, 40, false) } } };
            // The lever's line ends at (500, 200), the switched collider's offset added to its
            // object at (0, 0), not at the object's own origin.
            With<Lever>(120, 100).items = new DynamicObject[] { switched.gameObject.AddComponent<MovingPlatformActivator>() };
            // The pad shares the button's deactivate list, so its cyan line ends at the same point
            // as the button's red one.
            With<PressurePad>(140, 100).items = button.states[0].itemsToDeactivate;
            // The cage and the door share one key, so both yellow lines end at the key's position
            // (170, 100).
            With<Cage>(160, 100).key = key;
            With<DoorUnlock>(180, 100).key = key;
            // These flies are drawn as a cube 16 units on a side, centred 8 right of and 8 below
            // their position (0, 200), at (8, 192).
            With<Flies>(0, 200);
        });
        // Gizmos are drawn straight after Load, without stepping a frame.
        Host.DrawGizmos();
        Line(Color.green, 100, 100, 300, 50);
        Line(Color.red, 100, 100, 20, -2);
        Line(Color.yellow, 120, 100, 500, 200);
        Line(Color.cyan, 140, 93, 20, -2);
        Line(Color.yellow, 160, 100, 170, 100);
        Line(Color.yellow, 180, 100, 170, 100);
        Line(Color.magenta, 300, 50, 400, 50);
        Assert.Contains((new Color(0.5f, 1, 1, 0.7f), new Vector3(8, 192), new Vector3(16, 16)), Host.gizmoCubes);
    }
}
