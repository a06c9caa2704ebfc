/*
 * Gives the Rigidbody a random angular velocity, each axis drawn between minus and plus its limit
 * in randomAngularVelocity. Start applies it once and then removes this component.
 */
using UnityEngine;

public class RandomStartAngularVelocity : MonoBehaviour 
{
    public Vector3 randomAngularVelocity = Vector3.one;

	// Use this for initialization
	void Start () 
    {
        Vector3 rav;
        rav.x = Random.Range(-randomAngularVelocity.x, randomAngularVelocity.x);
        rav.y = Random.Range(-randomAngularVelocity.y, randomAngularVelocity.y);
        rav.z = Random.Range(-randomAngularVelocity.z, randomAngularVelocity.z);

        GetComponent<Rigidbody>().angularVelocity = rav;
        // Removing the component leaves the applied spin in place without keeping this script on
        // the object.
        Destroy(this);
	}
	
    /// <summary>
    /// Sets all three limits to velocity and applies a fresh spin, e.g. Randomize(3) draws each
    /// axis from -3 to 3.
    /// </summary>
    public void Randomize(float velocity)
    {
        randomAngularVelocity.x = velocity;
        randomAngularVelocity.y = velocity;
        randomAngularVelocity.z = velocity;

        Vector3 rav;
        rav.x = Random.Range(-randomAngularVelocity.x, randomAngularVelocity.x);
        rav.y = Random.Range(-randomAngularVelocity.y, randomAngularVelocity.y);
        rav.z = Random.Range(-randomAngularVelocity.z, randomAngularVelocity.z);
        
        GetComponent<Rigidbody>().angularVelocity = rav;   
    }
}
