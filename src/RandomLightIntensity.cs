/*
 * At Start, sets the Light on this object to a random intensity between minIntensity and
 * maxIntensity.
 */
using UnityEngine;

public class RandomLightIntensity : MonoBehaviour 
{
    public float minIntensity = 0.2f;
    public float maxIntensity = 0.8f;


	// Use this for initialization
	void Start () 
    {
        float intensity = Random.Range(minIntensity, maxIntensity);
        Light l = GetComponent<Light>();
        l.intensity = intensity;
	}
	
}
