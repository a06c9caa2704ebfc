/*
 * Mirrors this component's enabled state onto objectToControl. OnEnable activates it and, when
 * fadeCanvas is set, fades its CanvasGroup from startAlpha to endAlpha. OnDisable fades it back
 * and deactivates it when that tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class EnableDisableWithMe : MonoBehaviour {

	public GameObject objectToControl;
	public float startAlpha;
	public bool fadeCanvas = true;
	public float fadeTime = 0.5f;
	public float endAlpha = 1f;
	public Ease ease = Ease.Linear;
	
	void OnEnable () {
		
		if(fadeCanvas){
			objectToControl.SetActive(true);
			
			CanvasGroup canvasGroup = objectToControl.GetComponent<CanvasGroup>();
			
			// Killing running tweens first stops a pending fade-out from completing and hiding the
			// object just shown.
			canvasGroup.DOKill();
			canvasGroup.alpha = startAlpha;
			
			canvasGroup.DOFade(endAlpha, fadeTime);
			
		}else{
			objectToControl.SetActive(true);
			
		}
		
	}
	
	void OnDisable () {
		
		if(fadeCanvas){
			// The object stays active while it fades out, and FadeComplete deactivates it
			// afterwards.
			objectToControl.SetActive(true);
			
			CanvasGroup canvasGroup = objectToControl.GetComponent<CanvasGroup>();
			
			canvasGroup.alpha = endAlpha;
			
			canvasGroup.DOFade(startAlpha, fadeTime).OnComplete(FadeComplete);
			
		}else{
			objectToControl.SetActive(false);
			
		}
		
	}
	
	void FadeComplete(){
		
		objectToControl.SetActive(false);
		
	}

}
