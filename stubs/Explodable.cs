// Plain stand-in for Explodable, the 2D destruction component of another package that is not
// available here: explode() breaks the object into fragments that cover its bounds and hides it.
using UnityEngine;

public class Explodable : MonoBehaviour
{
    private int fragmentsPerSide = 2;

    public void explode()
    {
        Bounds bounds = GetComponent<Collider2D>().bounds;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        Vector3 size = new Vector3(bounds.size.x / fragmentsPerSide, bounds.size.y / fragmentsPerSide, 0);

        for (int i = 0; i < fragmentsPerSide * fragmentsPerSide; i++)
        {
            GameObject fragment = new GameObject(name + " fragment " + i);
            SpriteRenderer fragmentRenderer = fragment.AddComponent<SpriteRenderer>();
            if (spriteRenderer)
            {
                fragmentRenderer.sprite = spriteRenderer.sprite;
                fragmentRenderer.color = spriteRenderer.color;
            }
            fragment.transform.position = bounds.min + new Vector3(size.x * (i % fragmentsPerSide + 0.5f), size.y * (i / fragmentsPerSide + 0.5f), 0);
            fragment.transform.SetParent(transform.parent);
        }
        gameObject.SetActive(false);
    }
}
