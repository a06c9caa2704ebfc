/*
 * At Start, gives the renderer a randomly chosen material from materialChoices, using this
 * object's Renderer when none is assigned.
 */
using UnityEngine;

public class RandomMaterial : MonoBehaviour 
{
    public Material[] materialChoices;
    public Renderer myRenderer;

	// Use this for initialization
	void Start () 
    {
        if(myRenderer == null)
        {
            myRenderer = GetComponent<Renderer>();
        }

        myRenderer.material = materialChoices[Random.Range(0, materialChoices.Length)];
	}
}
