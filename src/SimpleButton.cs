/*
 * Gives a UI object pressed-button feedback. MouseDown and MouseUp toggle a press overlay, tween
 * the scale target (or this transform) between downScale and upScale, and play optional sounds.
 * Enable and Disable switch the disable overlays and the EventTrigger on this object. Both are
 * guarded by isEnabled, so a repeated call does nothing.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class SimpleButton : MonoBehaviour {

	public float downScale = 0.95f;
	public float upScale = 1f;

	public float animTime = 0.3f;
	public float soundVolume = 0.5f;

	public Ease easeType;

	public AudioClip buttonDownSound;
	public AudioClip buttonUpSound;

	public Transform scaleTarget;

	public GameObject pressOverlay;
	public GameObject disableOverlay;
	public GameObject disableBackground;

	public TextMeshProUGUI buttonText;

	/// <summary>
	/// The last scale tween. It is completed before a new one starts, so quick repeated presses
	/// never stack tweens on the same transform.
	/// </summary>
	Tween tween;

	public bool isDown = false;
	public bool disabled = false;

	/// <summary>
	/// Tracks the state actually applied, apart from the inspector's disabled flag, which Start
	/// reads once.
	/// </summary>
	bool isEnabled = true;

	void Start() {
		if (pressOverlay) {
			pressOverlay.SetActive(false);
		}

		if (disabled) {
			Disable();
		}
	}

	public void MouseDown() {
		if (pressOverlay) {
			pressOverlay.SetActive(true);
		}

		if (tween != null) {
			tween.Complete();
		}

		if (scaleTarget) {
			tween = scaleTarget.DOScale(downScale, animTime).SetEase(easeType);
		}
		else {
			tween = transform.DOScale(downScale, animTime).SetEase(easeType);
		}

		if (buttonDownSound) {
			SoundPlayer.instance.Play(buttonDownSound, soundVolume);
		}

		isDown = true;
	}

	public void MouseUp() {
		if (pressOverlay) {
			pressOverlay.SetActive(false);
		}

		if (tween != null) {
			tween.Complete();
		}

		if (scaleTarget) {
			tween = scaleTarget.DOScale(upScale, animTime).SetEase(easeType);
		}
		else {
			tween = transform.DOScale(upScale, animTime).SetEase(easeType);
		}

		if (buttonUpSound) {
			SoundPlayer.instance.Play(buttonUpSound, soundVolume);
		}

		isDown = false;
	}

	public void Enable() {
		if (isEnabled) { return; }

		if (disableOverlay) {
			disableOverlay.SetActive(false);
		}
		if (disableBackground) {
			disableBackground.SetActive(false);
		}
		// Requires an EventTrigger component on this same object.
		GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;

		isEnabled = true;
	}

	public void Disable() {
		if (!isEnabled) { return; }

		if (disableOverlay) {
			disableOverlay.SetActive(true);
		}
		if (disableBackground) {
			disableBackground.SetActive(true);
		}
		GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;

		isEnabled = false;
	}

	public void FadeOut() {
		// Clears isEnabled without touching the trigger or overlays. After a fade, a later Disable
		// returns early and leaves the EventTrigger active, while Enable runs its full steps.
		// Requires a CanvasGroup.
		isEnabled = false;
		GetComponent<CanvasGroup>().DOFade(0, 0.35f);
	}

}
