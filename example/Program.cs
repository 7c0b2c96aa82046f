// The start. Unity is not here (stubs/ holds a plain stand-in for it), so this does the host's
// part: it registers the build's scenes, loads the main menu, clicks Play and runs the player into
// the exit of level 1 until level 2 is loaded.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main drives the build through the Host controls; the other methods are scene builders and the
/// helpers those builders call while a scene is being built.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // A fresh directory for each run, emptied first, so the profile.sav read back at the end
        // can only have been written during this run.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "platformer-example");
        if (Directory.Exists(Application.persistentDataPath))
        {
            Directory.Delete(Application.persistentDataPath, true);
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        AddScenes();

        // Called outside a frame, this host loads the scene at once, so GameObject.Find on the
        // next line already sees the menu; index 0 is the first scene AddScenes registered.
        SceneManager.LoadScene(0);
        Console.WriteLine("Loaded " + SceneManager.GetActiveScene().name + ", " + GameObject.Find("LevelText").GetComponent<Text>().text);
        // One frame lets the menu's behaviours run Start and their updates before the click.
        Host.Step();
        Console.WriteLine("Clicking \"" + GameObject.Find("Button Play").GetComponentInChildren<Text>().text + "\"");
        // The click is made by calling the level loader directly with build index 1, not through
        // the button object.
        LoadLevel.instance.LoadNewLevel(1);

        int scene = 0;
        // At the host's 0.02 s per frame and a time scale of 1, 3000 frames give the player about
        // 60 s of game time to reach Level2, build index 2.
        for (int frame = 1; frame <= 3000 && scene != 2; frame++)
        {
            Host.Step();
            if (SceneManager.GetActiveScene().buildIndex != scene)
            {
                scene = SceneManager.GetActiveScene().buildIndex;
                Console.WriteLine("Loaded " + SceneManager.GetActiveScene().name);
            }
            // Looked up again every frame, because each scene load destroys the old player; in the
            // menu and between loads there is none, and the block is skipped.
            Player player = UnityEngine.Object.FindObjectOfType<Player>();
            if (player)
            {
                // The player's hand is on the right arrow once the level gives it control.
                Host.SetAxis("Horizontal", player.inControl ? 1 : 0);
                // Every 100 frames, which is about every 2 s of game time at the default frame
                // time.
                if (frame % 100 == 0)
                {
                    Console.WriteLine("Player at " + player.transform.position.x.ToString("F1") + ", " + player.transform.position.y.ToString("F1"));
                }
            }
        }
        // Reads back what the game saved in the fresh directory during the run.
        SaveLoad.Load();
        Console.WriteLine("Level saved in profile.sav: " + Game.current.level);
    }

    /// <summary>
    /// The build: 0 the main menu, 1 and 2 two short levels, 3 the ending.
    /// </summary>
    public static void AddScenes()
    {
        Host.AddScene("MainMenu", MainMenu);
        // Both levels come from the same builder and differ only in the scene name put into
        // HUD_LevelName.
        Host.AddScene("Level1", Level);
        Host.AddScene("Level2", Level);
        Host.AddScene("Ending", Ending);
    }

    /// <summary>
    /// The parent is set before the local position, so x and y are relative to the parent, or to
    /// the world when parent is null.
    /// </summary>
    public static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        return gameObject;
    }

    /// <summary>
    /// A root object on the named layer, with a collider width by height centred on x, y.
    /// </summary>
    public static BoxCollider2D Box(string name, float x, float y, float width, float height, string layer, bool trigger = false)
    {
        GameObject gameObject = Make(name, x, y);
        gameObject.layer = LayerMask.NameToLayer(layer);
        BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Each scene gets its own loader, since a load destroys every object; the bar is a child of
    /// the loading image, so deactivating the image hides both.
    /// </summary>
    static void Loader()
    {
        GameObject loadingImage = Make("LoadingImage", 0, 0);
        loadingImage.AddComponent<Image>();
        LoadLevel loadLevel = Make("LoadLevel", 0, 0).AddComponent<LoadLevel>();
        loadLevel.loadingImage = loadingImage;
        loadLevel.loadingBar = Make("LoadingBar", 0, 0, loadingImage.transform).AddComponent<Slider>();
        loadingImage.SetActive(false);
    }

    public static void MainMenu()
    {
        Loader();
        Make("LevelText", 0, 100).AddComponent<Text>();
        GameObject play = Make("Button Play", 0, 50);
        Make("Text", 0, 0, play.transform).AddComponent<Text>().text = "Play";
        play.AddComponent<FontChangeScript>().AlternativeColor = Color.yellow;

        MenuSwitch menu = Make("Menu", 0, 0).AddComponent<MenuSwitch>();
        menu.musicSource = menu.gameObject.AddComponent<AudioSource>();
        menu.MenuItems = new GameObject[] { play, Make("Button Levels", 0, 0), Make("Button Exit", 0, -50) };
        menu.SelectLevelItems = new GameObject[10];
        // Ten level buttons stacked down from y 0 in steps of 20, the last at -180.
        for (int i = 0; i < menu.SelectLevelItems.Length; i++)
        {
            menu.SelectLevelItems[i] = Make("Button Level " + i, 0, -20 * i);
        }
    }

    public static void Level()
    {
        Loader();
        // At 32 tall and centred at y -16, the ground's top lies at y 0, where the player's
        // 16-tall box centred at y 8 stands.
        Box("Ground", 0, -16, 2000, 32, "BlockingLayer");
        // Spanning x -68 to -52, a wall to the left of the start.
        Box("LevelBoundary", -60, 100, 16, 400, "LevelBoundary");
        // The exit trigger spans x 192 to 208 and y 0 to 32, so a player running right along the
        // ground walks into it.
        Box("Exit", 200, 16, 16, 32, "Default", true).gameObject.AddComponent<ExitLevel>();

        GameObject canvas = Make("Canvas", 0, 0);
        Make("HUD_Backpack", 20, 20, canvas.transform).AddComponent<Image>();
        Make("HUD_Fade", 0, 0, canvas.transform).AddComponent<RawImage>();
        Make("HUD_LevelName", 0, 0, canvas.transform).AddComponent<Text>().text = SceneManager.GetActiveScene().name;
        UIController ui = Make("UI", 0, 0, canvas.transform).AddComponent<UIController>();
        ui.guiitem = Make("HUD_Item", 0, 0, canvas.transform).AddComponent<Image>();

        LevelManager levelManager = Make("LevelManager", 0, 0).AddComponent<LevelManager>();
        levelManager.musicSource = levelManager.gameObject.AddComponent<AudioSource>();

        // The backpack lies apart from the player, hidden while carried.
        GameObject backpack = Box("Backpack", 0, 0, 8, 8, "RigidItem", true).gameObject;
        backpack.tag = "Backpack";
        // The backpack is stopped only by ground and one-way platforms, not by the level boundary
        // or boxes as the player is.
        backpack.AddComponent<RigidItem>().GetComponent<Controller2D>().collisionMask = LayerMask.GetMask("BlockingLayer", "PlatformLayer");
        backpack.SetActive(false);

        Player player = Box("Player", 0, 8, 10, 16, "Player").gameObject.AddComponent<Player>();
        player.gameObject.tag = "Player";
        player.GetComponent<Controller2D>().collisionMask = LayerMask.GetMask("BlockingLayer", "PlatformLayer", "LevelBoundary", "Box");
        player.sprite = Make("Sprite", 0, 0, player.transform);
        player.sprite.AddComponent<SpriteRenderer>();
        player.sprite.AddComponent<Animator>();
        player.backpack = backpack;
        player.headBumpSound = player.gameObject.AddComponent<AudioSource>();
        player.landSound = player.gameObject.AddComponent<AudioSource>();
        player.jumpSound = player.gameObject.AddComponent<AudioSource>();
        player.backpackDropSound = player.gameObject.AddComponent<AudioSource>();
        player.backpackPickupSound = player.gameObject.AddComponent<AudioSource>();
        player.toGhostFormSound = player.gameObject.AddComponent<AudioSource>();
        player.toHumanFormSound = player.gameObject.AddComponent<AudioSource>();

        GameObject camera = Make("Main Camera", 0, 0);
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraScript>();
    }

    public static void Ending()
    {
        Loader();
        Make("Ending", 0, 0).AddComponent<Ending>();
    }
}
