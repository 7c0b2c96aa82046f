/*
 * On player contact, forces human form if the player is a ghost, then clears cutsceneChangeForm
 * and takes away player control.
 */
using UnityEngine;

public class TutorialBackpackPickup : MonoBehaviour {

    private Player player;

    private void Start()
    {
        player = FindObjectOfType<Player>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            if (player.isGhost)
            {
                player.ChangeToHuman();
            }
            player.cutsceneChangeForm = false;
            player.inControl = false;
        }
    }
}
