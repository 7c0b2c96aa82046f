using UnityEngine;

/// <summary>
/// Enables its child light only while the player is within 400 units, so distant torches cost no
/// lighting.
/// </summary>
public class Torch : MonoBehaviour {

    private Light myLight;
    private Player player;


	// Use this for initialization
	void Start () {
        // Play animation from random time in animation
        GetComponent<Animator>().Play("Torch", -1, Random.Range(0f, 1f));
        myLight = GetComponentInChildren<Light>();
      
        // Scene 0 has no player, so the player lookup and distance check are skipped there.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != 0) // hardcoded main menu
        {
            player = FindObjectOfType<Player>();
        }
    }
	
	// Update is called once per frame
	void Update () {

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != 0) // hardcoded main menu
        {
            // Straight-line distance in world units, z included; exactly 400 still counts as near.
            if (Vector3.Magnitude(transform.position - player.transform.position) > 400f)
            {
                if (myLight.gameObject.activeInHierarchy)
                {
                    myLight.gameObject.SetActive(false);
                }

            }
            else
            {
                if (!myLight.gameObject.activeInHierarchy)
                {
                    myLight.gameObject.SetActive(true);
                }
            }
        }

        
    }
}
