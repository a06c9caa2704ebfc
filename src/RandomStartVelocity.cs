/*
 * At Start, gives the Rigidbody a random linear and a random angular velocity, each axis drawn
 * between minus and plus the matching component of randomVelocity or randomAngularVelocity.
 */
using UnityEngine;

public class RandomStartVelocity : MonoBehaviour 
{
    public Vector3 randomVelocity;
    public Vector3 randomAngularVelocity;

	// Use this for initialization
	void Start () 
    {
        Vector3 rv;
        rv.x = Random.Range(-randomVelocity.x, randomVelocity.x);
        rv.y = Random.Range(-randomVelocity.y, randomVelocity.y);
        rv.z = Random.Range(-randomVelocity.z, randomVelocity.z);

        // A zero limit gives zero on that axis, e.g. randomVelocity (2,0,0) moves only along x.
        GetComponent<Rigidbody>().velocity = rv;

        Vector3 rav;
        rav.x = Random.Range(-randomAngularVelocity.x, randomAngularVelocity.x);
        rav.y = Random.Range(-randomAngularVelocity.y, randomAngularVelocity.y);
        rav.z = Random.Range(-randomAngularVelocity.z, randomAngularVelocity.z);

        GetComponent<Rigidbody>().angularVelocity = rav;
	}
}
