/*
 * Scales this object or its parent uniformly from startScale to endScale with DOTween after a
 * delay, replaying on each enable when playOnStart is set.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Effect_Scale : Effect {

	public bool playOnStart = true;
	public bool applyToParentTransform;
	public EaseTypes.types easeType = EaseTypes.types.OUT_QUAD;
	public float duration = 1.0f;
	public float startScale = 1;
	public float endScale = 2;
	public float startDelay;
	public bool setInitialScale;

	void Start() {
		if (setInitialScale) {
			transform.localScale = Vector3.one * startScale;
		}
	}

	void OnEnable() {
		if (setInitialScale) {
			transform.localScale = Vector3.one * startScale;
		}
		
		if (playOnStart) {
			TriggerEffect ();
		}
	}
	
	public override void TriggerEffect() {
		// Cancels a pending delayed scale and completes any running tween, so retriggering
		// restarts cleanly, e.g. from 1 growing to 2.
		StopAllCoroutines ();
		transform.DOComplete ();
		transform.localScale = Vector3.one * startScale;
		StartCoroutine (DoScale());
	}

	public IEnumerator DoScale() {
		yield return new WaitForSeconds (startDelay);
		Ease useEase = EaseTypes.Get (easeType);
		if (applyToParentTransform) {
			// In parent mode the parent is reset and scaled, while TriggerEffect has already reset
			// this object's own scale.
			transform.parent.localScale = Vector3.one * startScale;
			transform.parent.DOScale (Vector3.one * endScale, duration).SetEase(useEase);
		} else {
			transform.localScale = Vector3.one * startScale;
			transform.DOScale (Vector3.one * endScale, duration).SetEase(useEase);
		}
	}
	
}
