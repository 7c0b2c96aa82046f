/*
 * Plays level scenes 1 and 2, driving the player through Host.SetAxis, Scenes.Hold and
 * Scenes.Press, then reading position, control, collision mask, sound play counts and the camera.
 * Most tests call Scenes.Enter first, because the player has no control until the level's fade-in
 * has ended. Setup callbacks passed to Scenes.Load add boxes or move the player before the level
 * runs.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Entering and leaving a level, running, jumping and landing, one-way platforms and
// the ghost form.
public class MovementTests
{
    /// <summary>
    /// These are evaluated on each read, so they follow whichever Player Scenes.player holds after
    /// a load.
    /// </summary>
    static Vector3 At => Scenes.player.transform.position;

    static LayerMask Mask => Scenes.player.GetComponent<Controller2D>().collisionMask;

    [Fact]
    public void EnteringFadesInThenGivesControlAndTheBoundary()
    {
        Scenes.Load(2);
        Host.Step();
        int boundary = LayerMask.GetMask("LevelBoundary");
        Assert.False(Scenes.player.inControl);
        // Until entry finishes, the LevelBoundary layer is missing from the player's collision
        // mask. It is added once control is given.
        Assert.Equal(0, Mask & boundary);

        // The level name shows for a second, then it and the black overlay fade out.
        Scenes.Seconds(1.5f);
        // At 1.5 s the overlay is part-way through its fade, neither clear nor fully black.
        Assert.InRange(GameObject.Find("HUD_Fade").GetComponent<RawImage>().color.a, 0.1f, 0.9f);
        Assert.False(Scenes.player.inControl);
        Scenes.Enter();
        Assert.Null(GameObject.Find("HUD_Fade"));
        Assert.NotEqual(0, Mask & boundary);
    }

    [Fact]
    public void ExitWithTheBackpackFadesOutToTheNextLevel()
    {
        Scenes.Load(2);
        Scenes.Enter();
        AudioSource music = UnityEngine.Object.FindObjectOfType<LevelManager>().musicSource;
        Host.SetAxis("Horizontal", 1);
        // Walking right with the backpack reaches the exit, which takes control away at once.
        Scenes.Until(() => UnityEngine.Object.FindObjectOfType<UIController>().exitingLevel);
        Assert.False(Scenes.player.inControl);
        float volume = music.volume;
        // The music fades over the exit: after 10 frames its volume is below what it was when the
        // exit began.
        Host.Step(10);
        Assert.True(music.volume < volume);
        Scenes.Until(() => SceneManager.GetActiveScene().buildIndex == 3, 3);
    }

    [Fact]
    public void ExitWithoutTheBackpackRemindsInLevelOne()
    {
        Scenes.Load(1);
        Scenes.Enter();
        // In level 1, Backpack drops the backpack, so the exit below is reached without it.
        Scenes.Press("Backpack");
        Assert.False(Scenes.player.hasBackpack);
        Host.SetAxis("Horizontal", 1);
        Scenes.Until(() => GameObject.Find("HintText") && GameObject.Find("HintText").GetComponent<Text>().text.Contains("forgot"));
        // A second after the reminder appears, the player is still in level 1 and can move.
        Scenes.Seconds(1);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(Scenes.player.inControl);
    }

    [Fact]
    public void FallsRunsIntoAWallJumpsAndLands()
    {
        Scenes.Load(2, () =>
        {
            // The player starts at y 14 and drops 6 units to 8. That fall is short enough for the
            // landing sound to play at volume 0.
            GameObject.Find("Player").transform.position = new Vector3(0, 14, 0);
            Program.Box("Ceiling", 90, 48, 60, 16, "BlockingLayer");
            Program.Box("Wall", 160, 40, 16, 80, "BlockingLayer");
        });
        Scenes.Enter();
        Player player = Scenes.player;
        // A short fall lands on the ground, flush and silent.
        Assert.Equal(8, At.y);
        Assert.Equal(1, player.landSound.playCount);
        Assert.Equal(0, player.landSound.volume);

        // Under the ceiling a jump bumps the head.
        Assert.InRange(At.x, 70, 110);
        // The ceiling stops the jump: the bump sound plays once and the player is back on the
        // ground.
        Scenes.Hold("Jump", 1, 1);
        Assert.Equal(1, player.headBumpSound.playCount);
        Assert.Equal(8, At.y);

        Scenes.Hold("Horizontal", 1, 1);
        Assert.Equal(147, At.x, 3);
        Assert.False(player.isRunning);

        // In the open a jump rises jumpHeight (a little less in 0.02 s steps), and the camera
        // keeps its height until the landing.
        Camera camera = Camera.main;
        float cameraY = camera.transform.position.y;
        float top = 0;
        Host.SetAxis("Jump", 1);
        // 40 frames is 0.8 s, enough time to rise and land. The camera must not follow the player
        // up during that time.
        for (int i = 0; i < 40; i++)
        {
            Host.Step();
            top = Math.Max(top, At.y);
            Assert.InRange(camera.transform.position.y, cameraY, 8.01f);
        }
        Host.SetAxis("Jump", 0);
        Assert.InRange(top - 8, 48, 52);
        Assert.Equal(8, At.y);
        // Two plays: the jump that hit the ceiling and this one.
        Assert.Equal(2, player.jumpSound.playCount);
        // The landing volume grows with the fall. It was 0 after the 6-unit drop and is between
        // 0.45 and 0.5 after this drop of about 50 units.
        Assert.InRange(player.landSound.volume, 0.45f, 0.5f);
        // Once the player is at rest, the camera settles on the player's position (147, 8) within
        // 2 seconds.
        Scenes.Seconds(2);
        Assert.Equal(8, camera.transform.position.y, 1);
        Assert.Equal(147, camera.transform.position.x, 1);
    }

    [Fact]
    public void JumpsUpThroughAOneWayPlatformLandsOnItAndDropsThrough()
    {
        // The ledge is on PlatformLayer, which the player can pass through from below.
        Scenes.Load(2, () => Program.Box("Ledge", 110, 40, 80, 4, "PlatformLayer"));
        Scenes.Enter();
        Controller2D controller = Scenes.player.GetComponent<Controller2D>();
        Scenes.Hold("Jump", 1, 1);
        Assert.Equal(50, At.y);
        Assert.True(controller.standingOnPlatform);
        Scenes.Seconds(2);
        Assert.Equal(50, Camera.main.transform.position.y, 1);

        // Holding down drops the player through the ledge back to the ground at 8, and they are no
        // longer counted as standing on a platform.
        Scenes.Hold("Vertical", -1, 1);
        Assert.Equal(8, At.y);
        Assert.False(controller.standingOnPlatform);
    }

    [Fact]
    public void GhostFliesWithoutGravityAndTurnsHumanOnlyOutsideWalls()
    {
        Scenes.Load(2, () =>
        {
            // The wall spans x 140 to 172 and y 0 to 64, and starts open so the ghost can pass.
            GameObject wall = Program.Make("Wall", 140, 64);
            wall.AddComponent<PolygonCollider2D>().SetPath(0, new Vector2[] {
                new Vector2(0, 0), new Vector2(32, 0), new Vector2(32, -64), new Vector2(0, -64) });
            wall.AddComponent<WallUse>().opened = true;
        });
        Scenes.Enter();
        Player player = Scenes.player;
        Scenes.Press("SwitchForm");
        // Switching leaves the backpack behind: the player no longer has it, yet its object stays
        // active.
        Assert.True(player.isGhost);
        Assert.False(player.hasBackpack);
        Assert.True(player.backpack.activeSelf);
        // The ghost rises from 8 to 12 and holds that height for a second, so gravity does not act
        // on it.
        Assert.Equal(12, At.y);
        Scenes.Seconds(1);
        Assert.Equal(12, At.y);
        Scenes.Hold("Vertical", 1, 0.2f);
        Assert.InRange(At.y, 30, 40);

        // Through the open wall, which then closes on the ghost.
        Scenes.Hold("Horizontal", 1, 0.4f);
        // Closing the wall while the ghost is inside blocks the switch back, so the player stays a
        // ghost.
        UnityEngine.Object.FindObjectOfType<WallUse>().Use();
        Scenes.Press("SwitchForm");
        Assert.True(player.isGhost);
        Scenes.Hold("Horizontal", -1, 0.5f);
        // Once the ghost has moved back left out of the wall, it turns human and falls to the
        // ground at 8.
        Scenes.Press("SwitchForm");
        Assert.False(player.isGhost);
        Scenes.Seconds(1);
        Assert.Equal(8, At.y);
    }
}
