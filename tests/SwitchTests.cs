/*
 * Drives level 2 frame by frame to check the backpack, keys and locks, levers, buttons, pressure
 * pads, walls, moving platforms, teleport doors and flies. Each fact passes Scenes.Load an action
 * that builds its objects into the level scene and stores them in the fields. Scenes.Enter then
 * waits until the player has control, and the fact holds or presses input axes through Host and
 * reads back positions, layers, readiness and activation. The builders stack: Part makes the box,
 * child and renderers, and Lever, Button, Cage, Door and Mover set up the component that Part
 * adds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The backpack, keys and locks, switches, switchable things, flies.
// The entry fade leaves the player at x=110; the action is set right of it.
public class SwitchTests
{
    // Set by each test's scene.
    GameObject key, key2;
    Lever caged;
    DoorUnlock door;
    PlatformActivator platform, platform2;
    Button button;
    WallUse wall;
    MovingPlatformActivator toggled;
    MovingPlatformSwitcher switched;

    /// <summary>
    /// Looked up again on each read, so it follows the scene that each Load builds.
    /// </summary>
    static Player player => Scenes.player;

    static Vector3 At(Component c) => c.transform.position;

    /// <summary>
    /// Read while the player carries the backpack and after it is dropped, since several facts
    /// trace where it lands.
    /// </summary>
    static Vector3 Bag => player.backpack.transform.position;

    // Off is the Default layer, 0.
    static bool Solid(Component c) => c.gameObject.layer != 0;

    /// <summary>
    /// Each call adds a new AudioSource, so every object keeps its own sound and play count.
    /// </summary>
    static AudioSource Sound(Component c) => c.gameObject.AddComponent<AudioSource>();

    // A 16 wide trigger (solid on BlockingLayer) and a child, with Animators and SpriteRenderers.
    static T Part<T>(string child, float x, float height, string layer = "Default") where T : Component
    {
        // The trigger flag is false only for BlockingLayer, so the door's box stops the player and
        // the other parts can be walked through.
        BoxCollider2D box = Program.Box(typeof(T).Name, x, height / 2, 16, height, layer, layer != "BlockingLayer");
        foreach (GameObject g in new[] { Program.Make(child, 0, 0, box.transform), box.gameObject })
        {
            g.AddComponent<Animator>();
            g.AddComponent<SpriteRenderer>();
        }
        // The component is added last, once the collider, the child and both renderers already
        // exist on the object.
        return box.gameObject.AddComponent<T>();
    }

    static Lever Lever(float x, params DynamicObject[] items)
    {
        Lever lever = Part<Lever>("LeverBall", x, 16);
        (lever.tag, lever.switchSound, lever.items) = ("Interactive", Sound(lever), items);
        return lever;
    }

    static Button Button(params ButtonState[] states)
    {
        Button button = Part<Button>("ButtonCap", 0, 16);
        // One AudioSource serves as the use, press and release sound.
        button.useSound = button.pressSound = button.depressSound = Sound(button);
        button.states = states;
        return button;
    }

    /// <summary>
    /// The first argument is the array to turn on and the params the ones to turn off, so
    /// State(new[] { a }, b) turns a on and b off.
    /// </summary>
    static ButtonState State(DynamicObject[] on, params DynamicObject[] off) => new ButtonState { itemsToActivate = on, itemsToDeactivate = off };

    static GameObject Key(float x)
    {
        // An 8 by 8 trigger tagged Item; picking it up deactivates it, which the tests read
        // through activeSelf.
        GameObject key = Program.Box("Key", x, 4, 8, 8, "Default", true).gameObject;
        key.tag = "Item";
        key.AddComponent<SpriteRenderer>();
        return key;
    }

    static void Cage(float x, GameObject key, DynamicObject item)
    {
        // The cage's lock is read through its item, a Lever, by that lever's unlocked flag.
        Cage cage = Part<Cage>("CageBack", x, 16);
        (cage.unlockSound, cage.key, cage.item) = (Sound(cage), key, item);
    }

    // The player gets a larger trigger to touch the door.
    static DoorUnlock Door(float x, GameObject key)
    {
        BoxCollider2D touch = player.gameObject.AddComponent<BoxCollider2D>();
        (touch.size, touch.isTrigger) = (new Vector2(12, 18), true);
        // On BlockingLayer the door counts as solid for Solid until unlocking takes it off that
        // layer.
        DoorUnlock door = Part<DoorUnlock>("DoorKnob", x, 32, "BlockingLayer");
        (door.unlockSound, door.key) = (Sound(door), key);
        return door;
    }

    static WallUse Wall(float x)
    {
        GameObject wall = Program.Make("Wall", x, 0);
        wall.AddComponent<MeshRenderer>();
        // The polygon is 16 wide and 48 high, from x to x + 16; at 130 it spans 130 to 146, the
        // edge a pushed-out backpack has to pass.
        wall.AddComponent<PolygonCollider2D>().SetPath(0, new[] { Vector2.zero, new Vector2(16, 0), new Vector2(16, 48), Vector2.up * 48 });
        return wall.AddComponent<WallUse>();
    }

    // 16 right and back at 64 a second; a stopping one loops once.
    static T Mover<T>(float x, bool stop = false) where T : DynamicObject
    {
        MovingPlatformController mover = Part<MovingPlatformController>("Mushroom", x, 8);
        // The waypoints are local, out 16 and back. At speed 64 each leg takes 0.25 s, so one loop
        // takes 0.5 s and 0.1 s moves a platform 6.4.
        mover.localWaypoints = new[] { Vector3.zero, Vector3.right * 16, Vector3.zero };
        (mover.speed, mover.stopInEnd, mover.cyclic) = (64, stop, stop);
        return mover.gameObject.AddComponent<T>();
    }

    [Fact]
    public void BackpackDropsAndIsTakenByItsKey()
    {
        // Index 2 is Level2 in the order that Scenes.Load registers the scenes.
        Scenes.Load(2);
        Scenes.Enter();
        Image hud = GameObject.Find("HUD_Backpack").GetComponent<Image>();
        Scenes.Press("Backpack");
        Scenes.Seconds(0.5f);
        // It falls and stays under the player, the HUD dimmed, until the key.
        Assert.Equal((false, 4f, 1 / 3f), (player.hasBackpack, Bag.y, hud.color.a));
        // A second press over the backpack takes it back: hasBackpack is set, the backpack object
        // goes inactive and the HUD image returns to full alpha.
        Scenes.Press("Backpack");
        Assert.Equal((true, false, 1f), (player.hasBackpack, player.backpack.activeSelf, hud.color.a));
    }

    [Fact]
    public void AutoPickupNeedsTheSettingAndTheFeetAboveIt()
    {
        // The platform's top runs from x 100 to 120 at y 24, over the player's starting x of 110,
        // so a jump can land on it.
        Scenes.Load(2, () => Scenes.Platform(100, 24, 20, true));
        Scenes.Enter();
        // With the setting off, walking right and then back over the dropped backpack leaves it
        // where it is.
        Game.current.autopickup = false;
        Scenes.Press("Backpack");
        Scenes.Hold("Horizontal", 1, 0.2f);
        Scenes.Hold("Horizontal", -1, 0.2f);
        Assert.False(player.hasBackpack);
        Game.current.autopickup = true;
        // One frame after the setting is turned on, the player, standing back over the backpack,
        // takes it.
        Host.Step();
        Assert.True(player.hasBackpack);
        // Dropped from a jump onto the platform, it is taken from below only coming down.
        Scenes.Hold("Jump", 1, 0.4f);
        Scenes.Press("Backpack");
        Scenes.Seconds(1);
        Scenes.Hold("Vertical", -1, 0.5f);
        Scenes.Hold("Jump", 1, 0.1f);
        Assert.False(player.hasBackpack);
        Scenes.Seconds(1);
        Assert.True(player.hasBackpack);
    }

    [Fact]
    public void AKeyOpensItsCageAndDoor()
    {
        // Keys at 120 and 128 lie inside the first 0.12 s of walking from 110. The cage at 145
        // takes key and the door at 160 takes key2, and both lie on the rest of the walk.
        Scenes.Load(2, () =>
        {
            key = Key(120);
            key2 = Key(128);
            Cage(145, key, caged = Lever(145));
            door = Door(160, key2);
        });
        Scenes.Enter();
        Assert.False(caged.unlocked);
        Scenes.Hold("Horizontal", 1, 0.12f);
        Assert.False(key.activeSelf || key2.activeSelf);
        // Instantiated copies carry the (Clone) suffix, so this is the HUD item spawned for the
        // carried keys; it is gone once both keys are used.
        Assert.NotNull(GameObject.Find("HUD_Item(Clone)"));
        Scenes.Hold("Horizontal", 1, 0.45f);
        // x above 165 is past the door, which shows it no longer stopped the player.
        Assert.True(caged.unlocked && !Solid(door) && At(player).x > 165);
        Assert.Null(GameObject.Find("HUD_Item(Clone)"));
    }

    [Fact]
    public void NothingOpensForAGhostOrWithoutBackpackOrKey()
    {
        Scenes.Load(2, () =>
        {
            key = Key(125);
            // The cage's key lies at -40, left of the start, and is never reached, so the cage
            // stays locked throughout.
            Cage(145, Key(-40), caged = Lever(145));
            door = Door(165, key);
        });
        Scenes.Enter();
        // A ghost, then a human without the backpack, leave the key.
        Scenes.Press("SwitchForm");
        Scenes.Hold("Horizontal", 1, 0.2f);
        Assert.True(key.activeSelf);
        Scenes.Press("SwitchForm");
        Scenes.Hold("Horizontal", -1, 0.3f);
        Assert.True(key.activeSelf && player.hasBackpack);
        // The cage's key missing, then the backpack at the door.
        Scenes.Hold("Horizontal", 1, 0.35f);
        Scenes.Press("Backpack");
        Scenes.Hold("Horizontal", 1, 0.3f);
        // The key has been taken on the walk, but with the backpack dropped short of the door, the
        // door stays solid and holds the player left of 153.
        Assert.False(key.activeSelf || caged.unlocked);
        Assert.True(Solid(door) && At(player).x < 153);
    }

    [Fact]
    public void InteractUsesALeverInReachThenItWaits()
    {
        // The lever stands at the entry x of 110, so it is in reach at once; the platform at (130,
        // 40) starts off, so the first Interact turns it on.
        Scenes.Load(2, () => Lever(110, platform = Scenes.Platform(130, 40, 16, false)));
        Scenes.Enter();
        Scenes.Press("Interact");
        Assert.True(Solid(platform));
        // Refused 0.3 s later, used 0.5 s later.
        Scenes.Seconds(0.26f);
        Scenes.Press("Interact");
        Assert.True(Solid(platform));
        Scenes.Seconds(0.2f);
        Scenes.Press("Interact");
        Assert.False(Solid(platform));
        // Out of reach Interact does nothing; the platform has faded.
        Scenes.Hold("Horizontal", 1, 0.2f);
        Scenes.Seconds(0.5f);
        Scenes.Press("Interact");
        // The alpha is compared exactly with 0.2f after half a second of fading.
        Assert.Equal((false, 0.2f), (Solid(platform), platform.GetComponent<Renderer>().material.color.a));
    }

    [Fact]
    public void ButtonSwitchesStateByStateWhenActiveAndUnlocked()
    {
        // platform at x 0 starts on and platform2 at 20 starts off; the first state turns platform
        // on and platform2 off, and the second does the reverse.
        Scenes.Load(2, () => button = Button(State(new[] { platform = Scenes.Platform(0, 40, 16, true) }, platform2 = Scenes.Platform(20, 40, 16, false)), State(new[] { platform2 }, platform)));
        (bool, bool) Both() => (Solid(platform), Solid(platform2));
        Scenes.Enter();
        button.Use();
        // The first Use gives the second state's result and the next Use the first state's, so Use
        // steps to the following state and wraps after the last one.
        Assert.Equal((false, true), Both());
        button.Use();
        Assert.Equal((true, false), Both());
        button.Lock();
        // Neither the Use while locked nor the Use after Deactivate changes either platform.
        button.Use();
        button.Unlock();
        button.Deactivate();
        button.Use();
        Assert.Equal((true, false), Both());
    }

    [Fact]
    public void ButtonWaitsByItsKind()
    {
        Button[] buttons = new Button[4];
        MovingPlatformActivator[] items = new MovingPlatformActivator[4];
        Scenes.Load(2, () =>
        {
            for (int i = 0; i < 4; i++)
            {
                // Nothing, Finish, Seconds, Forever; only Finish's item stops, at 0.5 s.
                buttons[i] = Button(State(new[] { items[i] = Mover<MovingPlatformActivator>(40 * i, i == 1) }));
                buttons[i].type = (Button.TypeOfButton)i;
            }
        });
        Scenes.Enter();
        // All four buttons are used in the same frame, so the three readings share one start time.
        System.Array.ForEach(buttons, b => b.Use());
        Scenes.Seconds(0.2f);
        Assert.Equal(new[] { true, false, false, false }, buttons.Select(b => b.ready));
        Scenes.Seconds(0.4f);
        // At 0.6 s Finish is ready because its item's 0.5 s loop is over; at 1.1 s Seconds is
        // ready after its 1 s wait; Forever never becomes ready.
        Assert.Equal(new[] { true, true, false, false }, buttons.Select(b => b.ready));
        // After its 1 s WaitForSeconds undoes its state.
        Scenes.Seconds(0.5f);
        Assert.Equal(new[] { true, true, true, false }, buttons.Select(b => b.ready));
        // Nothing and Forever leave their items running, Finish's item has stopped itself, and
        // Seconds has undone its state.
        Assert.Equal(new[] { true, false, false, true }, items.Select(i => i.IsActivated()));
    }

    [Fact]
    public void PressurePadHoldsItemsOnUnderABox()
    {
        Scenes.Load(2, () =>
        {
            platform = Scenes.Platform(0, 40, 16, true);
            // The box sits on layer Box and its Controller2D collides only with BlockingLayer; the
            // pad responds only to the Box layer.
            Program.Box("Box", 125, 8, 16, 16, "Box").gameObject.AddComponent<Box>().GetComponent<Controller2D>().collisionMask = LayerMask.GetMask("BlockingLayer");
            PressurePad pad = Part<PressurePad>("Plate", 150, 4);
            (pad.boxMask, pad.items) = (LayerMask.GetMask("Box"), new[] { platform });
        });
        Scenes.Enter();
        // Off from the pad's Start; the player pushes the box onto the pad and off.
        Assert.False(Solid(platform));
        // Half a second of pushing moves the box from 125 onto the pad at 150, and 0.4 s more
        // pushes it off the other side.
        Scenes.Hold("Horizontal", 1, 0.5f);
        Assert.True(Solid(platform));
        Scenes.Hold("Horizontal", 1, 0.4f);
        Assert.False(Solid(platform));
    }

    [Fact]
    public void ALeverOpensAWallAndClosedItPushesTheBackpackOut()
    {
        // The lever at 120 is within reach of 125, where the closed wall, spanning 130 to 146,
        // stops the player.
        Scenes.Load(2, () => Lever(120, wall = Wall(130)));
        Scenes.Enter();
        Scenes.Hold("Horizontal", 1, 0.3f);
        Assert.Equal(125, At(player).x, 3);
        Scenes.Press("Interact");
        // Once the wall is open, the player walks into its span, drops the backpack at x 140.4
        // inside it, and walks on past 150.
        Scenes.Hold("Horizontal", 1, 0.14f);
        Scenes.Press("Backpack");
        Scenes.Hold("Horizontal", 1, 0.2f);
        Assert.True(!Solid(wall) && !wall.IsActivated() && At(player).x > 150);
        Assert.Equal(140.4, Bag.x, 3);
        // Using the wall again closes it, and within a second the backpack is pushed past the
        // wall's right edge at 146.
        wall.Use();
        Scenes.Seconds(1);
        Assert.True(Bag.x > 146);
    }

    [Fact]
    public void MovingPlatformActivatorAndSwitcher()
    {
        // toggled at 0 runs the stopping loop; switched at 100 loops without end.
        Scenes.Load(2, () => (toggled, switched) = (Mover<MovingPlatformActivator>(0, true), Mover<MovingPlatformSwitcher>(100)));
        Scenes.Enter();
        toggled.Use();
        switched.Use();
        Scenes.Seconds(0.1f);
        // In the first tenth of a second switched travels 64 × 0.1 = 6.4.
        Assert.Equal(106.4, At(switched).x, 3);
        toggled.Use();
        switched.Use();
        Scenes.Seconds(0.1f);
        // After two tenths toggled sits at 6.4, one tenth's travel, and switched is back at 100,
        // having covered 6.4 the other way.
        Assert.Equal(6.4, At(toggled).x, 3);
        Assert.Equal(100, At(switched).x, 3);
        // Activated again, a stopped looping platform loops again.
        toggled.Activate();
        // The stopping loop ends after 0.5 s and clears its own activation.
        Scenes.Until(() => !toggled.IsActivated());
        toggled.Activate();
        Scenes.Seconds(0.1f);
        Assert.Equal(6.4, At(toggled).x, 3);
    }

    [Fact]
    public void TeleportDoorTakesAGroundedPlayer()
    {
        Scenes.Load(2, () =>
        {
            // The door is 64 high and stands at the player's entry x; its partner is at (20, 40).
            TeleportDoor teleport = Part<TeleportDoor>("Frame", 110, 64);
            (teleport.tag, teleport.otherDoor) = ("Interactive", Program.Make("OtherDoor", 20, 40).transform);
        });
        Scenes.Enter();
        Scenes.Hold("Jump", 1, 0.1f);
        // Pressed in the air just after a jump, Interact leaves the player at 110.
        Scenes.Press("Interact");
        Assert.Equal(110, At(player).x, 3);
        Scenes.Seconds(1);
        Scenes.Press("Interact");
        // After a second, once the player has landed, Interact moves the player to x 20 and y 32
        // with control kept.
        Assert.Equal((20f, 32f, true), (At(player).x, At(player).y, player.inControl));
    }

    [Fact]
    public void FliesTakeTheBackpackAndPushItOut()
    {
        // Their area is 16 square right and below their position.
        Scenes.Load(2, () => Part<Flies>("Swarm", 140, 32, "Flies").GetComponent<BoxCollider2D>().offset = new Vector2(8, -8));
        Scenes.Enter();
        Scenes.Hold("Horizontal", 1, 0.3f);
        Scenes.Seconds(0.1f);
        // After walking into the swarm, the backpack rests between x 130 and 136, left of the
        // flies' area.
        Assert.InRange(Bag.x, 130, 136);
        // Not taken up (to drop again) in the flies, but a step out.
        Scenes.Press("Backpack");
        // A pickup sound play count of 0 shows that the press inside the flies took nothing.
        Assert.Equal(0, player.backpackPickupSound.playCount);
        Scenes.Hold("Horizontal", -1, 0.1f);
        Scenes.Press("Backpack");
        Assert.True(player.hasBackpack);
        // Dropped right of their middle, it goes out right.
        player.transform.position = new Vector3(152, 8, 0);
        Scenes.Seconds(0.2f);
        Assert.True(Bag.x >= 160);
    }
}
