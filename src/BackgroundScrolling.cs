/*
 * Scrolls the texture horizontally with time, at speed/10 units per second.
 */
using UnityEngine;

public class BackgroundScrolling : MonoBehaviour {

	public float speed;

	void Update () {
		GetComponent<Renderer>().material.mainTextureOffset = new Vector2(Time.time*(speed/10f), 0f);
	}
}
