/*
 * On player contact, removes control, makes the player run right and deactivates itself so it
 * fires only once.
 */
using UnityEngine;

public class TutorialGoToRiver : MonoBehaviour
{
    private Player player;

    private void Start()
    {
        player = FindObjectOfType<Player>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            player.inControl = false;
            player.forceRunningRight = true;
            gameObject.SetActive(false);
        }
    }
}
