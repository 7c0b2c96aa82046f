/*
 * Checks Dialogue and TutorialDisabling message boxes, TutorialTrigger hints and the level-1
 * tutorial chain. The message facts call the components or walk the player into triggers, then
 * read each box back by whether its object is active and what its Text shows. The chain fact lays
 * triggers, grandma, mushrooms and a cave along level 1. It then alternates Walk, which holds
 * right until a trigger takes control, with Talk, which presses Submit until a stage's end
 * condition holds, and checks the player's state after each stage.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Speech and hints, the level-1 tutorial.
public class TutorialTests
{
    // GameObject.Find sees active objects only.
    static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    static string Text(string name)
    {
        // Find returns null for a hidden object, so reading the text of a box that is not shown
        // throws instead of returning.
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    static T Trigger<T>(string name, float x) where T : Component
    {
        // An 8 wide, 32 high trigger on Default that carries T; with AudioSource as T, the box
        // already has an AudioSource for the component added after it.
        return Program.Box(name, x, 16, 8, 32, "Default", true).gameObject.AddComponent<T>();
    }

    // Holds a direction until a trigger takes control away.
    static void Walk(float direction)
    {
        Host.SetAxis("Horizontal", direction);
        // Until fails the fact if no trigger takes control within its default 30 s.
        Scenes.Until(() => !Scenes.player.inControl);
        Host.SetAxis("Horizontal", 0);
    }

    static void Talk(System.Func<bool> done)
    {
        for (int press = 0; !done(); press++)
        {
            // Each Press takes two frames, held then released, so a chain gets at most 500
            // presses, about 1000 frames.
            Assert.True(press < 500, "the chain did not end");
            Scenes.Press("Submit");
        }
    }

    [Fact]
    public void DialogueShowsItsBoxOverTheSpeakerAndItsTimerHidesOnlyItsMessage()
    {
        Scenes.Load(2);
        // Only one frame is stepped, not the whole entry fade, before the dialogue is driven
        // directly.
        Host.Step();
        Dialogue dialogue = Object.FindObjectOfType<Dialogue>();
        dialogue.TriggerMessage("Hello", true, 2f, Scenes.player.gameObject);
        Assert.True(Shown("DialogueBackground"));
        Assert.Equal("Hello", Text("DialogueText"));
        // The pointer stands 16 units above the speaker passed as the last argument.
        Assert.Equal(Scenes.player.transform.position + 16 * Vector3.up, GameObject.Find("Pointer").transform.position);
        Scenes.Seconds(1.9f);
        Assert.True(Shown("DialogueText2"));
        Scenes.Seconds(0.2f);
        Assert.False(Shown("DialogueBackground") || Shown("DialogueText2"));

        dialogue.TriggerMessage("Old", true, 2f);
        // Without a speaker, the pointer stays hidden.
        Assert.False(Shown("Pointer"));
        Scenes.Seconds(1);
        // New has no timer and arrives 1 s into Old's 2 s timer; at 3 s that timer has run out,
        // yet New is still shown.
        dialogue.TriggerMessage("New", true);
        Scenes.Seconds(2);
        Assert.Equal("New", Text("DialogueText"));
    }

    [Fact]
    public void HintTriggersShowTheirMessageAndHideTheirTarget()
    {
        GameObject sign = null;
        Scenes.Load(2, () =>
        {
            TutorialTrigger walk = Trigger<TutorialTrigger>("Walk", 130);
            (walk.message, walk.startingTrigger, walk.gameobj) = ("Walk", true, sign = Program.Make("Sign", 0, 0));
            TutorialTrigger jump = Trigger<TutorialTrigger>("Jump", 150);
            (jump.message, jump.startingTrigger, jump.timer) = ("Jump", true, 1f);
        });
        Scenes.Enter();
        Host.SetAxis("Horizontal", 1);
        Scenes.Until(() => Shown("HintText"));
        Assert.Equal("Walk", Text("HintText"));
        Assert.False(sign.activeSelf);
        // The trigger object itself stays active after it fires.
        Assert.True(Shown("Walk"));

        // Staying restarts the timer; it runs out a second after the player has passed.
        Scenes.Until(() => Text("HintText") == "Jump");
        Scenes.Hold("Horizontal", 1, 0.2f);
        Scenes.Seconds(0.6f);
        Assert.True(Shown("Jump"));
        Scenes.Seconds(0.4f);
        Assert.False(Shown("Jump") || Shown("HintText"));

        // A newer hint, even of the same text, outlives the older one's timer.
        TutorialDisabling hint = Object.FindObjectOfType<TutorialDisabling>();
        hint.TriggerMessage("Hint", true, 1f);
        hint.TriggerMessage("Hint", true);
        Scenes.Seconds(1.5f);
        Assert.True(Shown("HintText"));
    }

    [Fact]
    public void TutorialChainsRunToTheirEndsAndGiveControlBack()
    {
        Grandma grandma = null;
        GameObject mushroom = null, explosion = null;
        TutorialCaveFallDown cave = null;
        // Index 1 is Level1. Exit is moved to 900, beyond where the walks go, and the player
        // starts without the backpack, which grandma is given to drop.
        Scenes.Load(1, () =>
        {
            GameObject.Find("Exit").transform.position = new Vector3(900, 16, 0);
            Scenes.player.hasBackpack = false;
            Trigger<TutorialGoToRiver>("River", 140);
            Trigger<TutorialDrinkWater>("Drink", 200);
            Trigger<TutorialFlyIntoHouse>("FlyIn", 240).HousePos = Program.Make("House", 330, 12).transform;
            Trigger<TutorialCutscene>("Cutscene", 290);
            grandma = Program.Make("Grandma", 420, 8).AddComponent<Grandma>();
            (grandma.backpack, grandma.backpackDropSound, grandma.moveSpeed) = (Scenes.player.backpack, grandma.gameObject.AddComponent<AudioSource>(), 30);
            grandma.gameObject.AddComponent<Animator>();
            Trigger<TutorialBackpackPickup>("Pickup", 324);
            Trigger<TutorialFliesHelp>("FliesHelp", 400);

            // The mushroom trigger carries an AudioSource, and its single explosion at 500 starts
            // hidden.
            Trigger<AudioSource>("Mushrooms", 440).gameObject.AddComponent<TutorialMagicMushroom>().explosions = new GameObject[] { explosion = Program.Make("Explosion", 500, 16) };
            explosion.SetActive(false);
            mushroom = Trigger<MushroomCutsceneProceed>("Mushroom", 500).gameObject;
            mushroom.GetComponent<MushroomCutsceneProceed>().mushroom = true;
            cave = Program.Make("Cave", 0, 0).AddComponent<TutorialCaveFallDown>();
            Trigger<MushroomCutsceneProceed>("Back", 460).transform.SetParent(cave.transform);
            // The Explodable block stands at 530 on BlockingLayer; the boundary at 560 starts on
            // and the one at 420 off, and they swap when the cave falls.
            cave.fallDownBlock = Program.Box("Block", 530, 16, 16, 32, "BlockingLayer").gameObject;
            cave.fallDownBlock.AddComponent<Explodable>();
            cave.levelBoundaryOn = Program.Box("BoundaryOn", 560, 100, 16, 400, "LevelBoundary").gameObject;
            cave.levelBoundaryOff = Program.Box("BoundaryOff", 420, 100, 16, 400, "LevelBoundary").gameObject;
            cave.levelBoundaryOff.SetActive(false);
        });
        // The bounds are taken now, while the block is still active, so the fragments can be
        // checked against them after it is gone.
        Bounds block = cave.fallDownBlock.GetComponent<Collider2D>().bounds;
        int blocking = LayerMask.GetMask("BlockingLayer");
        // A 40 long ray cast right from 510 reaches the block at 530 before the cave falls.
        Assert.True(Physics2D.Raycast(new Vector2(510, 16), Vector2.right, 40, blocking));
        Player player = Scenes.player;
        Scenes.Enter();

        // Forced to the river, drinking, turning ghost.
        Walk(1);
        Talk(() => player.inControl);
        Assert.True(player.isGhost);

        // Flown into the house, grandma's talk and walks end allowing the form change.
        Walk(1);
        Talk(() => player.cutsceneChangeForm);
        // By the end of the talk grandma has walked from 420 to 332, next to the house at 330.
        Assert.Equal(332, grandma.transform.position.x);
        Scenes.Press("SwitchForm");
        Assert.True(!player.isGhost && player.inControl);

        // Grandma's backpack is picked up by hand.
        Walk(1);
        Scenes.Press("Backpack");
        Assert.True(player.hasBackpack && player.inControl);

        Walk(1);
        Talk(() => player.inControl);
        Assert.True(player.canChangeForm);

        float start = Time.time;
        Walk(1);
        Talk(() => player.inControl);
        // Measured from before the walk, the mushroom stage has to finish within 12 s of game
        // time.
        Assert.True(Time.time - start < 12, "no wait was cut short");
        Assert.False(mushroom.activeSelf || explosion.activeSelf);

        // The cave fell down: the block is gone in fragments and the boundaries swapped.
        Assert.False(cave.fallDownBlock.activeSelf);
        Assert.False(Physics2D.Raycast(new Vector2(510, 16), Vector2.right, 40, blocking));
        // Fragments 0 to 3 must each lie inside the block's former bounds.
        for (int i = 0; i < 4; i++)
        {
            Vector3 at = GameObject.Find("Block fragment " + i).transform.position;
            Assert.True(at.x > block.min.x && at.x < block.max.x && at.y > block.min.y && at.y < block.max.y);
        }
        Assert.False(cave.levelBoundaryOn.activeSelf);
        Assert.True(cave.levelBoundaryOff.activeSelf);
    }
}
