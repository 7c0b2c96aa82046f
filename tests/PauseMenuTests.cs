/*
 * Drives the pause menu of scene 2 by pressing the Menu input and by calling IngameMenu's button
 * handlers directly. It checks which menu objects are active, Time.timeScale and whether the
 * player is in control. Option handlers change Game.current and the live volumes, but the profile
 * reaches disk only when Menu backs out of the options; the test proves this by clearing
 * Game.current and reloading. The last test builds one of each sound-making object and checks that
 * all of them, plus the player's own sounds, take Game.current.soundvol after a step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The pause menu, and every sound script following the sound volume.
public class PauseMenuTests
{
    /// <summary>
    /// GameObject.Find skips inactive objects, so this tells whether a menu element is active, not
    /// merely whether it exists.
    /// </summary>
    static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    static T Control<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    [Fact]
    public void MenuPausesOnlyWithControlAndBackSavesTheOptions()
    {
        Scenes.Load(2);
        IngameMenu menu = Object.FindObjectOfType<IngameMenu>();
        Scenes.Seconds(0.5f);
        // Before the level's entry gives control, Menu does nothing: time keeps running and no
        // background appears.
        Scenes.Press("Menu");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown("IngameMenu_Background"));

        Scenes.Enter();
        Scenes.Press("Menu");
        Assert.Equal(0, Time.timeScale);
        Assert.False(Scenes.player.inControl);
        Assert.True(Shown("IngameMenu_ReturnToGame"));

        // In the options view the Options button itself is hidden. The controls show the profile's
        // defaults.
        menu.Options();
        Assert.False(Shown("IngameMenu_Options"));
        Assert.Equal((0.2f, 0.5f, true), (Control<Slider>("MusicVolumeSlider").value,
            Control<Slider>("SoundVolumeSlider").value, Control<Toggle>("AutopickupCheckbox").isOn));
        // Each handler is called by hand after its control is changed, because the Slider and
        // Toggle used here raise no change events.
        Control<Slider>("MusicVolumeSlider").value = 0.6f;
        menu.SetMusicVolume();
        Control<Slider>("SoundVolumeSlider").value = 0.1f;
        menu.SetSoundVolume();
        Control<Toggle>("AutopickupCheckbox").isOn = false;
        menu.ToggleAutopickup();
        Assert.Equal(0.6f, Object.FindObjectOfType<LevelManager>().musicSource.volume);
        // The music change applies at once, but nothing has been written to disk yet.
        Assert.False(SaveLoad.Load());

        // Menu goes Back from the options, which saves them, then returns to the game.
        Scenes.Press("Menu");
        Assert.False(Shown("IngameMenu_Back"));
        Assert.True(Shown("IngameMenu_Options"));
        Game.current = null;
        Assert.True(SaveLoad.Load());
        Assert.Equal((0.6f, 0.1f, false), (Game.current.musicvol, Game.current.soundvol, Game.current.autopickup));
        // A second press from the main pause view resumes: time runs again and control returns.
        Scenes.Press("Menu");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Scenes.player.inControl);
        Assert.False(Shown("IngameMenu_Background"));
    }

    [Fact]
    public void ConfirmsBackOutWithMenuAndYesRestartsOrLeaves()
    {
        Scenes.Load(2);
        IngameMenu menu = Object.FindObjectOfType<IngameMenu>();
        Scenes.Enter();
        Scenes.Press("Menu");
        menu.RestartLevel();
        // Each confirm view replaces its button, and Menu backs out of the confirm view without
        // leaving the pause.
        Assert.True(Shown("RestartConfirmYes"));
        Assert.False(Shown("IngameMenu_RestartLevel"));
        Scenes.Press("Menu");
        Assert.False(Shown("RestartConfirmText"));
        menu.MainMenu();
        Assert.True(Shown("MainMenuConfirmYes"));
        Assert.False(Shown("IngameMenu_MainMenu"));
        Scenes.Press("Menu");
        Assert.False(Shown("MainMenuConfirmText"));
        Assert.True(Shown("IngameMenu_MainMenu"));
        // Backing out of a confirm view does not resume, so time stays stopped.
        Assert.Equal(0, Time.timeScale);

        Player before = Scenes.player;
        menu.RestartLevel();
        menu.RestartConfirmYes();
        Assert.Equal(1, Time.timeScale);
        // Yes reloads the level: time runs again and a new Player exists in scene 2.
        Assert.NotSame(before, Scenes.player);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);

        Scenes.Enter();
        Scenes.Press("Menu");
        // The reload created a new menu, so it is found again before it is used.
        menu = Object.FindObjectOfType<IngameMenu>();
        menu.MainMenu();
        menu.MainMenuConfirmYes();
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void EverySoundScriptFollowsTheSoundVolume()
    {
        List<AudioSource> sounds = new List<AudioSource>();
        // Adds a source to the object and records it, so the final check covers every source the
        // test created.
        AudioSource Sound(GameObject gameObject)
        {
            sounds.Add(gameObject.AddComponent<AudioSource>());
            return sounds[^1];
        }
        // Each needs an Animator, a SpriteRenderer and its named child.
        T Part<T>(string child) where T : Component
        {
            // Each part is named after its type, which is how GameObject.Find locates the Lever,
            // DoorUnlock and Grandma parts below.
            GameObject gameObject = Program.Make(typeof(T).Name, 0, 300);
            gameObject.AddComponent<Animator>();
            gameObject.AddComponent<SpriteRenderer>();
            Program.Make(child, 0, 0, gameObject.transform).AddComponent<SpriteRenderer>().gameObject.AddComponent<Animator>();
            return gameObject.AddComponent<T>();
        }
        Scenes.Load(2, () =>
        {
            Button button = Part<Button>("ButtonCap");
            (button.useSound, button.pressSound, button.depressSound) = (Sound(button.gameObject), Sound(button.gameObject), Sound(button.gameObject));
            Part<Lever>("LeverBall").switchSound = Sound(GameObject.Find("Lever"));
            Cage cage = Part<Cage>("CageBack");
            (cage.item, cage.unlockSound) = (button, Sound(cage.gameObject));
            Part<DoorUnlock>("DoorKnob").unlockSound = Sound(GameObject.Find("DoorUnlock"));
            Part<Grandma>("Shawl").backpackDropSound = Sound(GameObject.Find("Grandma"));
            Sound(Program.Make("River", 0, 300)).gameObject.AddComponent<River>();
            Program.Make("Cave", 0, 300).AddComponent<TutorialCaveFallDown>();
            // The mushroom cutscene follows the volume while it runs: it starts over the player.
            Sound(Program.Box("Mushroom", 0, 8, 16, 16, "Default", true).gameObject).gameObject.AddComponent<TutorialMagicMushroom>();
        });
        Player p = Scenes.player;
        // The player's seven sounds join the list, so the player script is held to the same rule.
        sounds.AddRange(new AudioSource[] { p.headBumpSound, p.landSound, p.jumpSound, p.backpackDropSound,
            p.backpackPickupSound, p.toGhostFormSound, p.toHumanFormSound });
        Host.Step();
        // After one step every source is at 0.5, the starting sound volume.
        Assert.All(sounds, sound => Assert.Equal(0.5f, sound.volume));
        Game.current.soundvol = 0.3f;
        Host.Step();
        // Lowering the volume in memory reaches every source within a single step.
        Assert.All(sounds, sound => Assert.Equal(0.3f, sound.volume));
    }
}
