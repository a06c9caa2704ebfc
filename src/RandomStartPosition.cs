/*
 * At Start, moves the object to a random point within locationRadius of its position, and draws
 * that radius as a yellow wire sphere when the object is selected in the editor.
 */
using UnityEngine;

public class RandomStartPosition : MonoBehaviour 
{
    public float locationRadius;
    public bool relativeFromPosition = true;
    public bool moveOnPlane = true;    

	// Use this for initialization
	void Start () 
    {
        Vector3 newLocation = Vector3.zero;

        // local to a position
        newLocation = transform.position + (Random.insideUnitSphere * locationRadius);

        // moveOnPlane sets world z to zero, not back to the original z.
        if (moveOnPlane)
        {
            newLocation.z = 0;
        }

        transform.position = newLocation;
	}

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        
        Gizmos.DrawWireSphere(transform.position, locationRadius);
    }
}
