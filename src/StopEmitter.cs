/*
 * Turns off emission on this object's EllipsoidParticleEmitter stopTime seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class StopEmitter : MonoBehaviour 
{
    public float stopTime;

	// Use this for initialization
	void Start () 
    {
        StartCoroutine(Stop());	
	}

    IEnumerator Stop()
    {
        yield return new WaitForSeconds(stopTime);
        GetComponent<EllipsoidParticleEmitter>().emit = false;
    }
	
}
