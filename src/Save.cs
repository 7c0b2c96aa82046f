/*
 * Game holds the persisted level and settings, with Game.current as the shared instance. SaveLoad
 * writes that instance as JSON to profile.sav under persistentDataPath and reads it back. Load
 * returns false if the file is missing or parsing throws ArgumentException, and Game.current is
 * then left unchanged.
 */
using System.IO;

using UnityEngine;

[System.Serializable]
public class Game {

    public static Game current;
    public int level;
    public bool autopickup = true;
	public float soundvol;
	public float musicvol;


	public Game () {
		level = 1;
		soundvol = 0.5f;
		musicvol = 0.2f;
	}
}

public static class SaveLoad {

    public static void Save() {
        File.WriteAllText(Application.persistentDataPath + "/profile.sav", JsonUtility.ToJson(Game.current));
    }

    public static bool Load() {
        if (File.Exists(Application.persistentDataPath + "/profile.sav")) {
            Game loaded;
            try {
                loaded = JsonUtility.FromJson<Game>(File.ReadAllText(Application.persistentDataPath + "/profile.sav"));
            }
            catch (System.ArgumentException) {
                return false;
            }
            Game.current = loaded;
            return true;
        }
        return false;
    }
}
