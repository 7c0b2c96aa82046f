/*
 * Scene loader shared by menus and levels. Awake keeps a single instance, makes sure a Game is
 * loaded from the save or created fresh, and updates level labels. Load methods either switch
 * scenes at once or load asynchronously while a coroutine feeds progress into an optional loading
 * bar. LoadNextLevel also records progress and saves before moving on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadLevel : MonoBehaviour
{
    // Singleton
    public static LoadLevel instance = null;

    public GameObject loadingImage;
    public Slider loadingBar;

    AsyncOperation async;

    IEnumerator AsyncLoadLevel(int level)
    {
        async = SceneManager.LoadSceneAsync(level);

        while (!async.isDone)
        {
            if (loadingBar)
            {
                loadingBar.value = async.progress;
            }
            yield return null;
        }
    }


    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // Destroy takes effect at the end of the frame, so the rest of Awake still runs on a
            // duplicate.
            Destroy(gameObject);
        }

        if (Game.current == null)
        {
            if (!SaveLoad.Load())
            {
                Game.current = new Game();
            }
        }

        if (GameObject.Find("LevelText"))
        {
            GameObject.Find("LevelText").GetComponent<Text>().text = "Current level:" + Game.current.level;
        }
        // On build index 0 the play button reads Continue once the saved level is past 1.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            if (Game.current.level > 1)
            {
                GameObject.Find("Button Play").GetComponentInChildren<Text>().text = "Continue";
            }
        }
    }

    public void LoadMenu(int level)
    {
        SceneManager.LoadScene(level);
    }

    public void LoadNewLevel(int level)
    {
        loadingImage.SetActive(true);
        StartCoroutine(AsyncLoadLevel(level));
    }

    public void LoadNextLevel()
    {
        int nextLevel = SceneManager.GetActiveScene().buildIndex + 1;

        // Progress advances only when playing the furthest reached level, and never onto the final
        // build scene. With 5 scenes, finishing scene 3 at saved level 3 gives next index 4, and 4
        // < 4 fails, so the level stays 3.
        if (Game.current.level == SceneManager.GetActiveScene().buildIndex && nextLevel < SceneManager.sceneCountInBuildSettings - 1)
        {
            Game.current.level += 1;
        }
        SaveLoad.Save();

        // Past the last scene the load wraps to build index 0.
        if (nextLevel < SceneManager.sceneCountInBuildSettings)
        {
            StartCoroutine(AsyncLoadLevel(nextLevel));
        }
        else
        {
            StartCoroutine(AsyncLoadLevel(0));
        }
    }

    public void LoadLastLevel()
    {
        loadingImage.SetActive(true);
        StartCoroutine(AsyncLoadLevel(Game.current.level));
    }

    public void Exit()
    {
        Application.Quit();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            Debug.Log(Game.current.level);
        }
    }
}
