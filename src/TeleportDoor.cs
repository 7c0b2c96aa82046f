/*
 * A door used through interaction that sends a grounded player to the linked door through
 * Player.intoDoor.
 */
using UnityEngine;

public class TeleportDoor : DynamicObject {

	public Transform otherDoor;

	public override void Use() {
		Player player = FindObjectOfType<Player>();
		if (player.animator.GetBool("onGround")) {
			player.intoDoor(transform.position + Vector3.down * 8, otherDoor.position);

			// moving is handled by Player.cs
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.magenta;
		Gizmos.DrawLine(transform.position, otherDoor.position);
	}

}
