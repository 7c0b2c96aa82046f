/*
 * On first player contact, takes control, records the player's position and sets flyingIntoHouse.
 * From then on, FixedUpdate moves the player each physics step at flySpeed along the fixed
 * direction from that start point to HousePos. Step 0 of TutorialCutscene ends this by
 * deactivating the object.
 */
using UnityEngine;

public class TutorialFlyIntoHouse : MonoBehaviour {

    private Player player;
    private bool active = false;
    private Vector3 playerStartPos;
    public Transform HousePos;
    
    void Start()
    {
        player = FindObjectOfType<Player>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player" && !active)
        {
            active = true;
            // This is the part where the player swithes to ghost and flies into the house
            player.inControl = false;
            playerStartPos = player.transform.position;
            player.flyingIntoHouse = true;
        }
    }

    private void FixedUpdate()
    {
        if (active)
        {
            player.transform.Translate(Time.deltaTime * Vector3.Normalize(HousePos.position - playerStartPos) * player.flySpeed);
        }
    }
}
