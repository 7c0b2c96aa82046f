/*
 * Keeps this object's AudioSource volume equal to the global sound volume setting.
 */
using UnityEngine;

public class River : MonoBehaviour {

	private float soundvol = 0f;

    void Start()
    {
		soundvol = Game.current.soundvol;
		GetComponent<AudioSource> ().volume = soundvol;
    }

    void Update()
    {
		// Volume follows the setting when it changes.
		if (soundvol != Game.current.soundvol){
			soundvol = Game.current.soundvol;
			GetComponent<AudioSource> ().volume = soundvol;
		}
    }
}
