/*
 * Runs the pause menu inside a level. A Menu input press freezes time, takes control from the
 * player and shows the main buttons. From there the player can resume, open options, or reach a
 * yes/no confirmation for restarting the level or quitting to the main menu. Each screen is a
 * fixed group of scene objects that Start looks up by name, and the Toggle methods show or hide
 * each group together, so moving between screens means hiding one group and showing another.
 * Option changes are written straight into Game.current and saved when options are left, and
 * Update also routes the Menu key to the handlers as a back key.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IngameMenu : MonoBehaviour
{

    /// <summary>
    /// Scene objects grouped into screens: background plus four main buttons, the options controls,
    /// and two confirmation trios; all are looked up by name in Start.
    /// </summary>
    GameObject background;
    GameObject button1;
    GameObject button2;
    GameObject button3;
    GameObject button4;
    GameObject buttonBack;
    GameObject musicVolumeSlider;
    GameObject musicVolumeText;
    GameObject soundVolumeSlider;
    GameObject soundVolumeText;
    GameObject autopickupText;
    GameObject autopickupCheckbox;
    GameObject restartConfirmText;
    GameObject restartConfirmYes;
    GameObject restartConfirmNo;
    GameObject mainMenuConfirmText;
    GameObject mainMenuConfirmYes;
    GameObject mainMenuConfirmNo;
    Player player;

    /// <summary>
    /// True while the Menu axis is held, so one press acts only once; it is cleared on the first
    /// frame the axis reads zero.
    /// </summary>
    bool menuDown;

    void ToggleMenu(bool enable)
    {
        background.SetActive(enable);
        ToggleMainButtons(enable);
    }

    void ToggleMainButtons(bool enable)
    {
        button1.SetActive(enable);
        button2.SetActive(enable);
        button3.SetActive(enable);
        button4.SetActive(enable);
    }

    void ToggleOptions(bool enable)
    {
        buttonBack.SetActive(enable);
        musicVolumeSlider.SetActive(enable);
        musicVolumeText.SetActive(enable);
        soundVolumeSlider.SetActive(enable);
        soundVolumeText.SetActive(enable);
        autopickupText.SetActive(enable);
        autopickupCheckbox.SetActive(enable);
    }

    void ToggleRestartConfirm(bool enable)
    {
        restartConfirmText.SetActive(enable);
        restartConfirmYes.SetActive(enable);
        restartConfirmNo.SetActive(enable);
    }

    void ToggleMainMenuConfirm(bool enable)
    {
        mainMenuConfirmText.SetActive(enable);
        mainMenuConfirmYes.SetActive(enable);
        mainMenuConfirmNo.SetActive(enable);
    }

    // Use this for initialization
    void Start()
    {
        // GameObject.Find only returns active objects, so every lookup must happen while the
        // objects are still active; the screens are hidden only after all of them are found.
        player = FindObjectOfType<Player>();
        background = GameObject.Find("IngameMenu_Background");
        button1 = GameObject.Find("IngameMenu_ReturnToGame");
        button2 = GameObject.Find("IngameMenu_RestartLevel");
        button3 = GameObject.Find("IngameMenu_Options");
        button4 = GameObject.Find("IngameMenu_MainMenu");
        buttonBack = GameObject.Find("IngameMenu_Back");
        musicVolumeSlider = GameObject.Find("MusicVolumeSlider");
        musicVolumeText = GameObject.Find("MusicVolumeText");
        soundVolumeSlider = GameObject.Find("SoundVolumeSlider");
        soundVolumeText = GameObject.Find("SoundVolumeText");
        restartConfirmText = GameObject.Find("RestartConfirmText");
        restartConfirmYes = GameObject.Find("RestartConfirmYes");
        restartConfirmNo = GameObject.Find("RestartConfirmNo");
        mainMenuConfirmText = GameObject.Find("MainMenuConfirmText");
        mainMenuConfirmYes = GameObject.Find("MainMenuConfirmYes");
        mainMenuConfirmNo = GameObject.Find("MainMenuConfirmNo");
        autopickupText = GameObject.Find("AutopickupText");
        autopickupCheckbox = GameObject.Find("AutopickupCheckbox");

        ToggleOptions(false);
        ToggleMenu(false);
        ToggleRestartConfirm(false);
        ToggleMainMenuConfirm(false);
    }

    public void ReturnToGame()
    {
        // Time.timeScale is global, so resuming means setting it back to 1 as well as handing
        // control back to the player.
        Time.timeScale = 1f;
        player.ReturnControl();
        ToggleMenu(false);
    }

    public void RestartLevel()
    {
        ToggleMainButtons(false);
        ToggleRestartConfirm(true);
    }

    public void Options()
    {
        ToggleMainButtons(false);
        // The controls are filled from Game.current before the panel is shown, so they open on the
        // stored settings rather than on whatever they last displayed.
        musicVolumeSlider.GetComponent<Slider>().value = Game.current.musicvol;
        soundVolumeSlider.GetComponent<Slider>().value = Game.current.soundvol;
        autopickupCheckbox.GetComponent<Toggle>().isOn = Game.current.autopickup;
        ToggleOptions(true);
    }

    public void MainMenu()
    {
        ToggleMainButtons(false);
        ToggleMainMenuConfirm(true);
    }

    public void SetMusicVolume()
    {
        float vol = musicVolumeSlider.GetComponent<Slider>().value;
        Game.current.musicvol = vol;
        // Music volume is pushed to the level's music source at once, while SetSoundVolume only
        // stores its value; objects such as Lever notice the change by comparing against
        // Game.current.soundvol every frame.
        FindObjectOfType<LevelManager>().SetMusicVolume(vol);
    }

    public void SetSoundVolume()
    {
        float vol = soundVolumeSlider.GetComponent<Slider>().value;
        Game.current.soundvol = vol;
    }

    public void ToggleAutopickup()
    {
        Game.current.autopickup = autopickupCheckbox.GetComponent<Toggle>().isOn;
        Debug.Log(Game.current.autopickup);
    }

    public void Back()
    {
        // Leaving options is the point where the changed volumes and autopickup setting are
        // persisted.
        SaveLoad.Save();
        ToggleMainButtons(true);
        ToggleOptions(false);
    }

    public void RestartConfirmYes()
    {
        // Time.timeScale is not reset by loading a scene, so it is restored first or the reloaded
        // level would start frozen; the same holds for the main menu load below.
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void RestartConfirmNo()
    {
        ToggleMainButtons(true);
        ToggleRestartConfirm(false);
    }

    public void MainMenuConfirmYes()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu");
    }

    public void MainMenuConfirmNo()
    {
        ToggleMainButtons(true);
        ToggleMainMenuConfirm(false);
    }

    void Update()
    {
        // Any non-zero reading of the Menu axis counts as a press, in either direction.
        if (Input.GetAxisRaw("Menu") != 0)
        {
            if (!menuDown)
            {
                // A running game opens the menu only when the player currently has control, so
                // presses during states where control is taken away are ignored.
                if (Time.timeScale != 0)
                {
                    if (player.inControl == true)
                    {
                        Time.timeScale = 0f;
                        FindObjectOfType<Player>().inControl = false;
                        ToggleMenu(true);
                    }
                }
                else
                {
                    // While paused, the key steps back one screen, chosen by whichever group is
                    // visible: main buttons resume, options go back (and save), and either
                    // confirmation answers No; if none is visible, nothing happens.
                    if (button1.activeInHierarchy)
                    {
                        ReturnToGame();
                    }
                    else if (buttonBack.activeInHierarchy)
                    {
                        Back();
                    }
                    else if (restartConfirmNo.activeInHierarchy)
                    {
                        RestartConfirmNo();
                    }
                    else if (mainMenuConfirmNo.activeInHierarchy)
                    {
                        MainMenuConfirmNo();
                    }
                }
                // Set even when nothing happened, so holding the key never repeats an action.
                menuDown = true;
            }
        }
        if (Input.GetAxisRaw("Menu") == 0)
        {
            menuDown = false;
        }
    }
}
