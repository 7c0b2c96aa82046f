/*
 * Makes a Light flicker by repeatedly blending its intensity from the current value to a new
 * random one between minimum and maximum, one blend every duration seconds.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour
{

    public float minimum;
    public float maximum;
    Light myLight;
    float nextIntensity;
    float currentIntensity;
    public float duration = 0.1f;
    float t = 0.0f;

    void Start()
    {
        myLight = GetComponent<Light>();
        currentIntensity = Random.Range(minimum, maximum);
        nextIntensity = Random.Range(minimum, maximum);
        myLight.intensity = currentIntensity;
    }

    void Update()
    {
        if (t < 1.0f)
        {
            // With duration 0.1 and 0.02-second frames, t reaches 1 after five frames.
            t += Time.deltaTime / duration;
        }
        else
        {
            // Mathf.Lerp clamps t, so the light now holds the previous target exactly; starting
            // the next blend from it avoids any jump.
            currentIntensity = myLight.intensity;
            nextIntensity = Random.Range(minimum, maximum);
            t = 0.0f;
        }
        myLight.intensity = Mathf.Lerp(currentIntensity, nextIntensity, t);
    }
}
