/*
 * Collapses the cave by exploding the blocking object's Explodable and swapping which of two level
 * boundary objects is active.
 */
using UnityEngine;

public class TutorialCaveFallDown : MonoBehaviour {

    public GameObject fallDownBlock;
    public GameObject levelBoundaryOn;
    public GameObject levelBoundaryOff;

    public void FallDown()
    {
        fallDownBlock.GetComponent<Explodable>().explode();
        levelBoundaryOn.SetActive(false);
        levelBoundaryOff.SetActive(true);
    }

}
