/*
 * Moves the object back and forth by the bounce offset with DOTween, flipping the offset's sign
 * each step so it swings between its start and start plus bounce. Start chooses between the UI
 * anchored position and the local position. It then runs a coroutine that tweens one leg, waits,
 * and restarts itself. StopBounce completes the running tweens and ends the loop.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Bounce : MonoBehaviour {

	public bool isRect = true;

	RectTransform rt;
	public Vector3 bounce;
	public Ease easeType;
	public float time = 1f;

	int direction = 1;

	void Start () {
	
		if(isRect){
			rt = GetComponent<RectTransform>();
		}
		
		// Falls back to localPosition movement when isRect is off or the object has no
		// RectTransform, so DoBounce never reads a null rt.
		if(rt == null){
			isRect = false;
		}

		StartCoroutine(DoBounce(time));

	
	}

	IEnumerator DoBounce (float delay){
	
		if(isRect){
			Vector2 dir = Vector2.zero;
			// Only x and y apply to anchored UI movement; bounce.z is ignored in this branch.
			dir.x = bounce.x;
			dir.y = bounce.y;
			
			dir = dir*direction;
			direction = -direction;
			
			Vector2 curPos = rt.anchoredPosition;
			curPos.x += dir.x;
			curPos.y += dir.y;
			
			rt.DOAnchorPos(curPos, time).SetEase(easeType);
		}else{
			Vector3 dir = bounce*direction;
			direction = -direction;
			
			Vector3 curPos = transform.localPosition;
			curPos.x += dir.x;
			curPos.y += dir.y;
			curPos.z += dir.z;
			
			transform.DOLocalMove(curPos, time).SetEase(easeType);
		}
		
		// Waiting the full tween time lets each leg finish before the reverse leg begins.
		yield return new WaitForSeconds(delay);
		
		StartCoroutine(DoBounce(time));
	}


	public void StartBounce () {
	
		StartCoroutine(DoBounce(time));

	}

	public void StopBounce(){
		transform.DOComplete();
		StopAllCoroutines();

	}

}
