/*
 * Applies a fixed angular velocity to the Rigidbody at Start, then removes this component.
 */
using UnityEngine;

public class StartingAngularVelocity : MonoBehaviour {

	public Vector3 angularVelocity;

	// Use this for initialization
	void Start () 
    {
        GetComponent<Rigidbody>().angularVelocity = angularVelocity;
        Destroy(this);				
	}

}
