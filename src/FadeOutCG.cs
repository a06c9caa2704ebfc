/*
 * Fades a CanvasGroup linearly to fadeOutAlpha after startDelay, either at Awake or when FadeOut
 * is called. It then deactivates or destroys this GameObject, as the flags set.
 */
using UnityEngine;
using DG.Tweening;

public class FadeOutCG : MonoBehaviour {

	public CanvasGroup canvasGroup;
	public float fadeOutTime = 0.5f;
	public bool disableOnComplete = true;
	public float fadeOutAlpha = 0f;
	public float startDelay = 0;
	public bool fadeOnAwake;
	public bool destroyOnComplete;

	// Use this for initialization
	void Awake () {
		if(fadeOnAwake){
			FadeOut();
		}
	}
	
	public void FadeOut (){
		// Uses the CanvasGroup on this object when none is assigned.
		if(canvasGroup == null){
			canvasGroup = GetComponent<CanvasGroup>();
			
		}
		
		canvasGroup.DOFade(fadeOutAlpha, fadeOutTime).SetEase(Ease.Linear).SetDelay(startDelay).
			OnComplete(FadeComplete);
		
	}
	
	/// <summary>
	/// Both flags can apply: the object is deactivated first, then destroyed.
	/// </summary>
	void FadeComplete(){
		if(disableOnComplete){
			gameObject.SetActive(false);
		}
		
		if(destroyOnComplete){
			Destroy(gameObject);
		}
	}
	
}
