/*
 * Shakes this object's position with DOTween using fixed private settings, completing any running
 * tween first.
 */
using UnityEngine;
using DG.Tweening;

public class Effect_Shake : Effect {

	float duration = 1.0f;
	float strength = 1f;
	int vibrato = 10;
	float randomness = 90;
	bool snapping;

	public override void TriggerEffect() {
		transform.DOComplete ();
		transform.DOShakePosition (duration, strength, vibrato, randomness, snapping);
	}
}
