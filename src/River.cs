using UnityEngine;

public class River : MonoBehaviour {

	private float soundvol = 0f;

    void Start()
    {
		soundvol = Game.current.soundvol;
    }

    void Update()
    {
		// Volume is set only when the setting changes; the value stored in Start is not applied,
		// so the AudioSource keeps its own volume until then.
		if (soundvol != Game.current.soundvol){
			soundvol = Game.current.soundvol;
			GetComponent<AudioSource> ().volume = soundvol;
		}
    }
}
