using UnityEngine;

/// <summary>
/// The main camera. It follows the player's x every frame but takes the player's height only on a
/// landing (Bottom) or while the player is a ghost, so a jump doesn't bob the view. It eases toward
/// that target, so a jolt such as a shake shows and then settles.
/// </summary>
public class CameraScript : MonoBehaviour {

    private Player player;
    private float targetY;
    private float smoothing = 5f;

    void Start() {
        player = FindObjectOfType<Player>();
        // Until the first landing the camera keeps the height it was placed at.
        targetY = transform.position.y;
    }

    public void Bottom() {
        targetY = player.transform.position.y;
    }

    void LateUpdate() {
        // The ghost flies and never lands, so it is followed on both axes.
        if (player.isGhost) {
            Bottom();
        }
        Vector3 target = new Vector3(player.transform.position.x, targetY, transform.position.z);
        transform.position = Vector3.Lerp(transform.position, target, smoothing * Time.deltaTime);
    }
}
