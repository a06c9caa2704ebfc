/*
 * Animates a UI panel in and out with DOTween scale and fade tweens plus open and close sounds,
 * taking eases, timing, scales and fallback sounds from GlobalSetup. Setup runs lazily from Start
 * or the first Show and must come before Hide, which uses the cached CanvasGroup. At quality level
 * 2 and above, Show fades and scales the panel in after startDelay, and Hide tweens it out before
 * deactivating it. At lower levels Show only activates the panel and plays the open sound, and
 * Hide deactivates it immediately. ShowAll and HideAll also raise or hide the shared modal block.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class PanelHideShow : MonoBehaviour {

	Ease inEase;
	Ease outEase;
	
	public AudioClip openSound;
	public string openSoundName;
	public bool playOpenSound = true;
	public float openSoundVolume = .5f;
	public AudioClip closeSound;
	public string closeSoundName;
	public bool playCloseSound = true;
	public float closeSoundVolume = .5f;
	float animateTime = 0.2f;
	float startScale = 0.5f;
	float endScale = 0.5f;
	public float endDialogScale = 1f;

	public float startDelay;

	public GameObject initialSelection;

	CanvasGroup canvasGroup;

	enum animStates {
		OPENING,
		CLOSING,
		IDLE
	}

	bool wasSetup = false;

	public TweenCallback onShowComplete;

	void Start(){
		if(!wasSetup){
			Setup();
		}
	}

	void Setup(){
		inEase = GlobalSetup.instance.panelInEase;
		outEase = GlobalSetup.instance.panelOutEase;
		// A named sound is loaded from bundles only when no clip is assigned. Any clip still
		// missing falls back to the global clip, and its global volume replaces the field's
		// volume.
		if(openSoundName != string.Empty && openSound == null){
			openSound = BundleLoader.LoadSound(openSoundName);
		}
		if(closeSoundName != string.Empty && closeSound == null){
			closeSound = BundleLoader.LoadSound(closeSoundName);
		}
		if(openSound == null){
			openSound = GlobalSetup.instance.panelOpenSound;
			openSoundVolume = GlobalSetup.instance.panelOpenVolume;
		}
		if(closeSound == null){
			closeSound = GlobalSetup.instance.panelCloseSound;
			closeSoundVolume = GlobalSetup.instance.panelCloseVolume;
		}
		animateTime = GlobalSetup.instance.panelAnimateTime;
		startScale = GlobalSetup.instance.panelOpenStartScale;
		endScale = GlobalSetup.instance.panelCloseEndScale;

		canvasGroup = GetComponent<CanvasGroup>();

		wasSetup = true;
	}

	public void Show(){
		gameObject.SetActive(true);

		if(!wasSetup){
			Setup();
		}

		if(QualitySettings.GetQualityLevel() > 1){
			RectTransform rt = (RectTransform)transform;

			// Killing running tweens stops a close still in progress from deactivating the panel
			// through HideEnd after it reopens.
			rt.DOKill();
			canvasGroup.DOKill();
			
			if(!wasSetup){
				Setup();
			}

			// Alpha starts at 0 so the panel stays invisible during startDelay.
			canvasGroup.alpha = 0.0f;
		
			StartCoroutine(StartShow(startDelay));
	
		} else {
			if(playOpenSound){
				SoundPlayer.instance.Play(openSound, openSoundVolume);
			}
		}
	}

	public void ShowAll(){
		gameObject.SetActive(true);
		Show();
		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();
	}

	public void HideAll(){
		Hide();
		ModalBlock.instance.Hide();
	}

	IEnumerator StartShow(float delay){
		yield return new WaitForSeconds(delay);
		
		if(playOpenSound){
			SoundPlayer.instance.Play(openSound, openSoundVolume);
		}

		if(QualitySettings.GetQualityLevel() > 1){
			RectTransform rt = (RectTransform)transform;
			rt.localScale = Vector2.one * startScale;
			canvasGroup.alpha = .5f;

			rt.DOScale(endDialogScale, animateTime).SetEase(inEase).OnComplete(onShowComplete);
			canvasGroup.DOFade(1f, animateTime);
		} else {
			// The low-quality path snaps to full alpha and end scale and calls onShowComplete
			// directly.
			canvasGroup.alpha = 1;
			RectTransform rt = (RectTransform)transform;
			rt.localScale = Vector2.one * endDialogScale;
			
			onShowComplete();
		}
	}

	public void Hide(){
		// kill any active tweens
		RectTransform rt = (RectTransform)transform;
		rt.DOKill();
		canvasGroup.DOKill();

		if(playCloseSound){
			SoundPlayer.instance.Play(closeSound, closeSoundVolume);
		}
		if(QualitySettings.GetQualityLevel() > 1){
			// HideEnd deactivates the object only once the scale tween finishes.
			rt.DOScale(endScale, animateTime).SetEase(outEase).OnComplete(HideEnd);
			canvasGroup.DOFade(0f, animateTime);
		} else {
			gameObject.SetActive(false);
		}
		

	}

	public void HideEnd(){
		gameObject.SetActive(false);
	}

}
