using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's build, with what a test adds to its levels, and the host's frames and input.
/// </summary>
static class Scenes
{
    public static Player player => UnityEngine.Object.FindObjectOfType<Player>();

    /// <summary>
    /// Resets the engine, starts from the given profile (null: whatever profile.sav holds, none at
    /// first) and loads scene index; extra adds to each level's objects.
    /// </summary>
    public static void Load(int index, Action extra = null, Game game = null)
    {
        Host.Reset();
        Game.current = game;
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Host.AddScene("MainMenu", Program.MainMenu);
        Host.AddScene("Level1", () => Level(extra));
        Host.AddScene("Level2", () => Level(extra));
        Host.AddScene("Ending", Program.Ending);
        SceneManager.LoadScene(index);
    }

    static void Level(Action extra)
    {
        Program.Level();
        Program.Make("PlatformMushrooms", 0, 0).AddComponent<PlatformMushrooms>().mushrooms = new Sprite[] { new Sprite() };

        TutorialDisabling hint = Program.Make("Hint", 0, 0).AddComponent<TutorialDisabling>();
        hint.Background = Program.Make("HintBackground", 0, 0);
        hint.MessageBox = Program.Make("HintText", 0, 0);
        hint.MessageBox.AddComponent<Text>();

        Dialogue dialogue = Program.Make("Dialogue", 0, 0).AddComponent<Dialogue>();
        dialogue.Background = Program.Make("DialogueBackground", 0, 0);
        dialogue.MessageBox = Program.Make("DialogueText", 0, 0);
        dialogue.MessageBox.AddComponent<Text>();
        dialogue.MessageBox2 = Program.Make("DialogueText2", 0, 0);
        dialogue.pointer = Program.Make("Pointer", 0, 0);
        dialogue.pointer.AddComponent<Animator>();

        foreach (string name in new string[] { "IngameMenu_Background", "IngameMenu_ReturnToGame", "IngameMenu_RestartLevel",
            "IngameMenu_Options", "IngameMenu_MainMenu", "IngameMenu_Back", "MusicVolumeText", "SoundVolumeText",
            "RestartConfirmText", "RestartConfirmYes", "RestartConfirmNo", "MainMenuConfirmText", "MainMenuConfirmYes",
            "MainMenuConfirmNo", "AutopickupText" })
        {
            Program.Make(name, 0, 0);
        }
        Program.Make("MusicVolumeSlider", 0, 0).AddComponent<Slider>();
        Program.Make("SoundVolumeSlider", 0, 0).AddComponent<Slider>();
        Program.Make("AutopickupCheckbox", 0, 0).AddComponent<Toggle>();
        Program.Make("IngameMenu", 0, 0).AddComponent<IngameMenu>();

        if (extra != null)
        {
            extra();
        }
    }

    /// <summary>
    /// A switchable platform: a 4-unit-thick polygon whose top edge runs from (x, y) to the right.
    /// </summary>
    public static PlatformActivator Platform(float x, float y, float width, bool activated)
    {
        GameObject gameObject = Program.Make("Platform", x, y);
        gameObject.AddComponent<MeshRenderer>();
        gameObject.AddComponent<PolygonCollider2D>().SetPath(0, new Vector2[] {
            new Vector2(0, 0), new Vector2(width, 0), new Vector2(width, -4), new Vector2(0, -4) });
        PlatformActivator platform = gameObject.AddComponent<PlatformActivator>();
        platform.activated = activated;
        return platform;
    }

    public static void Seconds(float seconds)
    {
        Host.Step((int)Math.Round(seconds / Host.frameTime));
    }

    /// <summary>
    /// Steps frames until done, failing after the given seconds.
    /// </summary>
    public static void Until(Func<bool> done, float seconds = 30)
    {
        for (int frame = 0; !done(); frame++)
        {
            Assert.True(frame < seconds / Host.frameTime, "timed out");
            Host.Step();
        }
    }

    /// <summary>
    /// Waits out the level's entry fade, until the player has control.
    /// </summary>
    public static void Enter()
    {
        Until(() => player.inControl);
    }

    /// <summary>
    /// Holds an input axis at value for some seconds, then lets go.
    /// </summary>
    public static void Hold(string axis, float value, float seconds)
    {
        Host.SetAxis(axis, value);
        Seconds(seconds);
        Host.SetAxis(axis, 0);
    }

    /// <summary>
    /// A press and release of an input axis, a frame each.
    /// </summary>
    public static void Press(string axis)
    {
        Hold(axis, 1, Host.frameTime);
        Host.Step();
    }
}
