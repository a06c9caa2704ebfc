/*
 * Rotates this object or its parent to endRotation with DOTween, in local or world space, using
 * the configured ease after a start delay.
 */
using UnityEngine;
using DG.Tweening;

public class Effect_Rotate : Effect {

	public bool playOnStart = true;
	public bool applyToParentTransform;
	public RotateMode rotateMode;
	public bool local;
	/// <summary>
	/// When its group is inverted, EffectGroup negates this value's y and z before triggering.
	/// </summary>
	public Vector3 endRotation;
	public EaseTypes.types easeType = EaseTypes.types.OUT_QUAD;
	public float duration = 1.0f;

	public float startDelay;


	// Use this for initialization
	void Start () {
		if (playOnStart) {
			TriggerEffect ();
		}
	}

	public override void TriggerEffect() {
		Ease useEase = EaseTypes.Get (easeType);
		if (applyToParentTransform) {
			// DOKill stops running tweens without completing them, so the new rotation starts from
			// wherever the old one stopped.
			transform.parent.DOKill ();
			if (local) {
				transform.parent.DOLocalRotate (endRotation, duration, rotateMode).SetDelay(startDelay).SetEase(useEase);
			} else {
				transform.parent.DORotate (endRotation, duration, rotateMode).SetDelay(startDelay).SetEase(useEase);
			}
		} else {
			transform.DOKill ();
			if (local) {
				transform.DOLocalRotate (endRotation, duration, rotateMode).SetDelay(startDelay).SetEase(useEase);
			} else {
				transform.DORotate (endRotation, duration, rotateMode).SetDelay(startDelay).SetEase(useEase);
			}
		}
	}
}
