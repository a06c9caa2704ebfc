/*
 * At Start, replaces the local scale with one whose axes are each drawn independently between
 * minScale and maxScale.
 */
using UnityEngine;

public class RandomStartScale : MonoBehaviour 
{
    public Vector3 minScale = Vector3.one;
    public Vector3 maxScale = Vector3.one;

	// Use this for initialization
	void Start () 
    {
        Vector3 scale;

        scale.x = Random.Range(minScale.x, maxScale.x);
        scale.y = Random.Range(minScale.y, maxScale.y);
        scale.z = Random.Range(minScale.z, maxScale.z);

        transform.localScale = scale;	
	}
	
}
