/*
 * Scrolls the object left at speed units per second; once x drops below min it jumps right by max
 * minus min, looping.
 */
using UnityEngine;

public class TorchMoving : MonoBehaviour
{

    public float min;
    public float max;
    public float speed;

    void Update()
    {
        transform.Translate(Vector3.left * speed * Time.deltaTime);

        if (transform.position.x < min)
        {
            transform.position += new Vector3(max - min, 0, 0);
        }
    }
}
