/*
 * Drives the menu scene 0, the saved profile and level loading, moving between scenes with
 * SceneManager.LoadScene and LoadLevel.instance and checking labels, active items and the active
 * build index. Game.current holds the profile in memory, while SaveLoad.Save and SaveLoad.Load
 * write it to disk and read it back. That is why several tests set Game.current to null and call
 * Load: the value they then check must have gone through the file.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The start and main menu, the profile, loading and progression.
public class MenuTests
{
    /// <summary>
    /// GetComponentInChildren also searches the object itself, so this works whether the Text sits
    /// on the named object or on one of its children.
    /// </summary>
    static string Label(string name)
    {
        return GameObject.Find(name).GetComponentInChildren<Text>().text;
    }

    [Fact]
    public void StartMakesANewGameOrReadsTheSavedOne()
    {
        Scenes.Load(0);
        // With no saved profile, opening the menu starts a new game at level 1.
        Assert.Equal(1, Game.current.level);
        Assert.Equal("Current level:1", Label("LevelText"));
        Assert.Equal("Play", Label("Button Play"));

        Game.current.level = 3;
        Game.current.musicvol = 0.7f;
        SaveLoad.Save();
        // Clearing the in-memory game before reloading the menu forces it to read the file just
        // saved.
        Game.current = null;
        SceneManager.LoadScene(0);
        Assert.Equal("Current level:3", Label("LevelText"));
        Assert.Equal("Continue", Label("Button Play"));
        MenuSwitch menu = Object.FindObjectOfType<MenuSwitch>();
        Assert.Equal(0.7f, menu.musicSource.volume);

        // Level select shows buttons 0 to the saved level in place of the main items.
        menu.SwitchToLevels();
        Assert.False(menu.MenuItems[0].activeSelf);
        // Buttons are indexed by level, so with level 3 saved, index 3 is the last button shown
        // and index 4 stays hidden.
        Assert.True(menu.SelectLevelItems[3].activeSelf);
        Assert.False(menu.SelectLevelItems[4].activeSelf);
        menu.SwitchToMain();
        Assert.True(menu.MenuItems[0].activeSelf);
        Assert.False(menu.SelectLevelItems[0].activeSelf);

        FontChangeScript hover = Object.FindObjectOfType<FontChangeScript>();
        Color normal = hover.GetComponentInChildren<Text>().color;
        hover.EnterText();
        Assert.Equal(Color.yellow, hover.GetComponentInChildren<Text>().color);
        hover.ExitText();
        Assert.Equal(normal, hover.GetComponentInChildren<Text>().color);

        // Back at the menu from a level later in the run.
        SceneManager.LoadScene(2);
        // Returning from level 2 keeps the level 3 progress, since level 2 is behind the saved
        // level.
        LoadLevel.instance.LoadMenu(0);
        Assert.Equal("Current level:3", Label("LevelText"));
    }

    [Fact]
    public void ProfileRoundTripsAndAMissingOrCorruptOneIsNotLoaded()
    {
        Scenes.Load(0);
        string path = Application.persistentDataPath + "/profile.sav";
        // A profile that does not exist yet makes Load return false rather than throw.
        Assert.False(SaveLoad.Load());

        Game.current = new Game { level = 2, autopickup = false, soundvol = 0.1f, musicvol = 0.9f };
        SaveLoad.Save();
        Game.current = null;
        Assert.True(SaveLoad.Load());
        Assert.Equal((2, false, 0.1f, 0.9f), (Game.current.level, Game.current.autopickup, Game.current.soundvol, Game.current.musicvol));

        // Unparsable text in the profile file is also reported as false.
        File.WriteAllText(path, "{ not json");
        Assert.False(SaveLoad.Load());
    }

    [Fact]
    public void LoadingShowsItsImageAndBarThenTheLevel()
    {
        Scenes.Load(0);
        // Right after the call, before any step, the loading image is up and the bar reads 0.9.
        // The level itself becomes the active scene only after one step.
        LoadLevel.instance.LoadNewLevel(1);
        Assert.True(LoadLevel.instance.loadingImage.activeSelf);
        Assert.Equal(0.9f, LoadLevel.instance.loadingBar.value);
        Host.Step();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);

        // LoadLastLevel goes to the saved level, so setting it to 2 picks scene 2.
        Game.current.level = 2;
        LoadLevel.instance.LoadLastLevel();
        Assert.True(LoadLevel.instance.loadingImage.activeSelf);
        Scenes.Until(() => SceneManager.GetActiveScene().buildIndex == 2);
        LoadLevel.instance.LoadMenu(0);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        LoadLevel.instance.Exit();
        Assert.True(Host.quit);
    }

    /// <summary>
    /// Starts in scene from with the given level saved, asks for the next level and waits for the
    /// scene to change. It then reloads the profile from disk, so the caller's check of
    /// Game.current.level sees what was saved. It returns the build index that was reached.
    /// </summary>
    static int Next(int from, int saved)
    {
        SceneManager.LoadScene(from);
        Game.current.level = saved;
        LoadLevel.instance.LoadNextLevel();
        Scenes.Until(() => SceneManager.GetActiveScene().buildIndex != from);
        Game.current = null;
        Assert.True(SaveLoad.Load());
        return SceneManager.GetActiveScene().buildIndex;
    }

    [Fact]
    public void NextLevelAdvancesTheSaveOnlyFromTheFurthestLevelAndNeverOntoTheLast()
    {
        Scenes.Load(0);
        // From scene 1 with level 1 saved, the player is at their furthest level, so the save
        // advances to 2. From scene 1 with level 2 saved, it does not.
        Assert.Equal(2, Next(1, 1));
        Assert.Equal(2, Game.current.level);
        Assert.Equal(2, Next(1, 2));
        Assert.Equal(2, Game.current.level);
        // Going from 2 to the ending scene 3 leaves the save at 2, and from 3 the next scene is
        // the menu, 0.
        Assert.Equal(3, Next(2, 2));
        Assert.Equal(2, Game.current.level);
        Assert.Equal(0, Next(3, 2));
    }

    [Fact]
    public void EndingGoesOnWithSubmit()
    {
        Scenes.Load(3);
        // The ending does not move on by itself: after a second it is still on scene 3 until
        // Submit is pressed.
        Scenes.Seconds(1);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Host.SetAxis("Submit", 1);
        Scenes.Until(() => SceneManager.GetActiveScene().buildIndex == 0);
    }
}
