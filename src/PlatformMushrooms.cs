/*
 * Holds the shared mushroom sprites and material that PlatformActivator reads.
 */
using UnityEngine;

public class PlatformMushrooms : MonoBehaviour {

	public Sprite[] mushrooms;
	public Material mat;
	public Sprite mossHorizonal;
	public Sprite mossVertical;
}
