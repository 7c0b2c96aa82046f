/*
 * Switches the main menu between its main buttons and the level select list, showing only level
 * entries the saved progress has reached, and sets the menu music to the stored volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSwitch : MonoBehaviour
{
    public GameObject[] MenuItems;
    public GameObject[] SelectLevelItems;
    public AudioSource musicSource;
    float soundvol;
    // Use this for initialization
    void Awake()
    {
        SwitchToMain();
        SetMusicVolume(Game.current.musicvol);
    }

    public void SetMusicVolume(float vol)
    {
        musicSource.volume = vol;
    }

    public void SwitchToLevels()
    {

        Switch(false, true);
    }

    public void SwitchToMain()
    {
        Switch(true, false);
    }

    void Switch(bool menu, bool levels)
    {
        foreach (GameObject MenuItem in MenuItems)
        {
            MenuItem.SetActive(menu);
        }
        if (levels)
        {
            // Enables entries 0 through Game.current.level, capped at index 9; with level 3,
            // entries 0 to 3 are shown. Entries past that keep their current state.
            for (int i = 0; Game.current.level >= i; i++)
            {
                if (i <= 9)
                {
                    SelectLevelItems[i].SetActive(levels);
                }
            }
        }
        else
        {
            foreach (GameObject Item in SelectLevelItems)
            {
                Item.SetActive(levels);
            }
        }
    }
}
