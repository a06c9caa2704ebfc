/*
 * Applies a DOTween punch to this object's or its parent's position, then destroys this object
 * shortly after the punch ends.
 */
using UnityEngine;
using DG.Tweening;

public class Effect_Punch_Position : Effect {

	public bool playOnStart = true;
	public bool applyToParentTransform;
	public bool random;
	public Vector3 punch;
	public float duration = 1.0f;
	public int vibrato = 10;
	public float elasticity = 1f;
	public bool snapping;

	public float startDelay;


	// Use this for initialization
	void Start () {
		if (random) {
			punch = new Vector3 (Random.Range (-punch.x, punch.x), Random.Range (-punch.y, punch.y), Random.Range (-punch.z, punch.z));
		}
		if (playOnStart) {
			TriggerEffect ();
		}
	}

	public override void TriggerEffect() {
		if (inverted) {
			punch = -punch;
		}

		if (applyToParentTransform) {
			// DOComplete finishes any running tween on the target first, so punches do not stack.
			transform.parent.DOComplete ();
			transform.parent.DOPunchPosition (punch, duration, vibrato, elasticity, snapping).SetDelay(startDelay);
		} else {
			transform.DOComplete ();
			transform.DOPunchPosition (punch, duration, vibrato, elasticity, snapping).SetDelay(startDelay);
		}

		// Waits for delay, punch and a 0.2 second margin, e.g. 0 + 1 + 0.2 = 1.2 seconds.
		Destroy (gameObject, startDelay + duration + 0.2f);
	}
}
