/*
 * Picks a constant velocity at Start, each axis between minVelocity and maxVelocity, and moves the
 * object by it each frame without physics.
 */
using UnityEngine;

public class RandomVelocitySprite : MonoBehaviour 
{
    public Vector3 minVelocity;
    public Vector3 maxVelocity;

    Vector3 vel;

	// Use this for initialization
	void Start () 
    {
        vel.x = Random.Range(minVelocity.x, maxVelocity.x);
        vel.y = Random.Range(minVelocity.y, maxVelocity.y);
        vel.z = Random.Range(minVelocity.z, maxVelocity.z);
        
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Scaling by frame time keeps the speed in units per second whatever the frame rate.
        Vector3 delta = vel * Time.deltaTime;
        Vector3 pos = transform.position;
        pos += delta;
        transform.position = pos;



	}
}
