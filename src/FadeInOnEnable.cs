using UnityEngine;
using DG.Tweening;

/// <summary>
/// Fades the CanvasGroup in when enabled; at quality 1 or lower it just appears unless
/// overrideQualityShutoff is set.
/// </summary>
public class FadeInOnEnable : MonoBehaviour {

	public float startDelay = 0;
	public float fadeInTime = 0.3f;
	public float endAlpha = 1f;
	CanvasGroup myGroup;
	bool init = false;

	public bool overrideQualityShutoff = false;

	int qualityLevel;

	// Use this for initialization
	void Awake () {
		myGroup = GetComponent<CanvasGroup>();

		qualityLevel = QualitySettings.GetQualityLevel();

		// Starting hidden in Awake avoids a one-frame flash before Start fades in.
		if(enabled){
			if(qualityLevel > 1 || overrideQualityShutoff){
				myGroup.alpha = 0;
			}
		}


	}

	public void Start(){

		init = true;



		if(qualityLevel > 1 || overrideQualityShutoff){
			DoFade();
		}else{
			myGroup.alpha = 1f;
		}


	}

	public void OnEnable(){

		// The first enable comes before Start, so init skips it and Start runs the fade instead.
		if(init && (QualitySettings.GetQualityLevel() > 1 || overrideQualityShutoff)){
			DoFade();
		}else{
			myGroup.alpha = endAlpha;
		}
	}

	public void DoFade(){
		
		myGroup.DOComplete();
		
		//for some reason the object can become visible
		//in a matter of a frame after DOComplete, so I set things to invisible
		
		myGroup.alpha = 0;
		
		myGroup.DOFade(endAlpha, fadeInTime).SetDelay(startDelay);
		
	}


}
