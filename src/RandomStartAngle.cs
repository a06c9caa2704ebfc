/*
 * At Start, adds a random rotation of up to plus or minus randomStartAngle degrees per axis to the
 * object's current Euler angles.
 */
using UnityEngine;

public class RandomStartAngle : MonoBehaviour 
{
    public Vector3 randomStartAngle;

	// Use this for initialization
	void Start () 
    {
        Vector3 angle;

        angle.x = Random.Range(-randomStartAngle.x, randomStartAngle.x);
        angle.y = Random.Range(-randomStartAngle.y, randomStartAngle.y);
        angle.z = Random.Range(-randomStartAngle.z, randomStartAngle.z);

        transform.eulerAngles = transform.eulerAngles + angle;	
	}
	
	
}
