/*
 * Assigns a random material from skyBoxes to this object's Skybox component at Start or whenever
 * Randomize is called.
 */
using UnityEngine;

public class RandomSkybox : MonoBehaviour 
{

    public Material[] skyBoxes;

	// Use this for initialization
	void Start () 
    {
        Randomize();
	}

    public void Randomize()
    {
        Skybox skybox = GetComponent<Skybox>();

        skybox.material = skyBoxes[Random.Range(0, skyBoxes.Length)];
    }
	
}
