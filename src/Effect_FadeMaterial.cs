/*
 * Fades a renderer's material alpha to endAlpha over duration with a DOTween tween, starting after
 * startDelay.
 */
using UnityEngine;
using DG.Tweening;

public class Effect_FadeMaterial : Effect {

	public bool playOnStart = true;
	public Renderer myRenderer;
	public float duration = 1.0f;
	public float endAlpha;
	public float startDelay;

	private Material materialToFade;

	// Use this for initialization
	void Start () {
		if (myRenderer == null) {
			myRenderer = GetComponent<Renderer> ();
		}
		// Renderer.material gives this renderer its own material instance, so the fade does not
		// change other objects sharing the material; TriggerEffect relies on this being set here.
		materialToFade = myRenderer.material;

		if (playOnStart) {
			TriggerEffect ();
		}
	}

	public override void TriggerEffect() {
		materialToFade.DOFade (endAlpha, duration).SetDelay(startDelay);
	}

}
