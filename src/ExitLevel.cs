/*
 * A trigger area that ends the level for a player carrying the backpack. It removes player control
 * and the LevelBoundary mask, then sets flags on UIController and LevelManager to start the exit
 * and fade out.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class ExitLevel : MonoBehaviour {
    /// <summary>
    /// OnTriggerStay2D runs on every physics step while the player overlaps, so these steps and the
    /// reminder repeat.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if(other.tag == "Player")
        {
            Player p = other.GetComponent<Player>();
            if (p.hasBackpack)
            {
                p.inControl = false;
                p.RemoveMask("LevelBoundary");
                FindObjectOfType<UIController>().exitingLevel = true;

                FindObjectOfType<LevelManager>().fadeOut = true;
            }
            else
            {
                // The reminder appears only in the scene at build index 1, and stays up for 3
                // seconds.
                if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1)
                    FindObjectOfType<TutorialDisabling>().TriggerMessage("You forgot the <color=yellow>backpack</color>!", true, 3.0f);
            }
            
        }
    }
    void OnDrawGizmos()
    {
        BoxCollider2D b = GetComponent<BoxCollider2D>();
        Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
        // Draws a translucent green box of the collider's size, centered on the transform.
        Gizmos.DrawCube(transform.position, new Vector3(b.size.x, b.size.y, 0.0f));
    }
}
