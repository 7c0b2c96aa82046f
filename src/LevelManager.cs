/*
 * Plays the level's music at the stored music volume and, while fadeOut is set, lowers it a little
 * every frame.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{

    public AudioSource musicSource;

    // Use this for initialization
    void Start()
    {
        SetMusicVolume(Game.current.musicvol);
    }

    [HideInInspector]
    public bool fadeOut;

    // Update is called once per frame
    void Update()
    {
        if (fadeOut)
        {
            FadeOutMusic();
        }
    }

    public void FadeOutMusic()
    {
        if (musicSource.volume > 0)
        {
            // Drops 0.1 volume per second of game time, so a full volume of 1 fades to silence in
            // about ten seconds; it stops changing once volume is no longer above zero.
            musicSource.volume -= 0.1f * Time.deltaTime;
        }
    }

    public void SetMusicVolume(float vol)
    {
        musicSource.volume = vol;
    }
}
