/*
 * Moves the object in a loop, tweening linearly over travelTime seconds to a random point within
 * radius of its starting position, then picking the next point. Axes flagged zero are set to the
 * world coordinate zero rather than kept at the start value.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RandomMotion : MonoBehaviour 
{
    public float radius;
    public float travelTime = 8;
    public bool zeroX;
    public bool zeroY;
    public bool zeroZ;

    Vector3 nextDestination;
    Vector3 startPoint;

	// Use this for initialization
	void Start () 
    {
        startPoint = transform.position;
        StartCoroutine(PickDestination(0));
	}
	
	
    IEnumerator PickDestination(float delay)
    {
        // The offset is a random point inside a sphere, e.g. radius 2 puts each target at most 2
        // units from startPoint.
        nextDestination = startPoint + Random.insideUnitSphere * radius;

        if(zeroX)
        {
            nextDestination.x = 0;
        }

        if(zeroY)
        {
            nextDestination.y = 0;
        }

        if(zeroZ)
        {
            nextDestination.z = 0;
        }

        transform.DOMove(nextDestination, travelTime).SetEase(Ease.Linear);

        // Waiting the full travel time before starting the next coroutine means each new tween
        // begins as the previous one finishes.
        yield return new WaitForSeconds(travelTime);

        StartCoroutine(PickDestination(travelTime));

    }

}
