/*
 * Rocks the object's rotation by the bounce Euler offset, alternating its sign each step. A
 * coroutine tweens from the current world Euler angles over time seconds, waits the same time,
 * then restarts itself indefinitely.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class BounceRotation : MonoBehaviour {

	public float time = 1f;

	public Vector3 bounce;
	public Ease easeType;

	int direction = 1;

	// Use this for initialization
	void Start () {
	
		StartCoroutine(DoBounce(time));
	
	}

	IEnumerator DoBounce (float delay){
		Vector3 dir = bounce*direction;
		direction = -direction;
		
		Vector3 curPos = transform.rotation.eulerAngles;
		curPos.x += dir.x;
		curPos.y += dir.y;
		curPos.z += dir.z;
		
		transform.DORotate(curPos, time).SetEase(easeType);
		
		yield return new WaitForSeconds(delay);
		
		StartCoroutine(DoBounce(time));
	}
	

}
