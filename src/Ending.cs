/*
 * Loads the next level through LoadLevel's shared instance whenever the Submit axis reads nonzero
 * in either direction.
 */
using UnityEngine;

public class Ending : MonoBehaviour {
    void Update()
    {
        if (Input.GetAxisRaw("Submit") != 0)
        {
            LoadLevel.instance.LoadNextLevel();
        }
    }
}
