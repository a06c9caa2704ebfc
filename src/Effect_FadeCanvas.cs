/*
 * Fades a CanvasGroup's alpha to endAlpha with a DOTween tween, using the chosen ease after an
 * optional delay, either in Start or when triggered.
 */
using UnityEngine;
using DG.Tweening;

public class Effect_FadeCanvas : Effect {

	public bool playOnStart = true;
	public CanvasGroup targetCanvas;
	public float fadeTime = 1.0f;
	public float delay;
	public float endAlpha;
	public Ease ease = Ease.Linear;

	// Use this for initialization
	void Start () {
		if (targetCanvas == null) {
			targetCanvas = GetComponent<CanvasGroup> ();
		}

		if (playOnStart) {
			TriggerEffect ();
		}
	}

	public override void TriggerEffect() {
		targetCanvas.DOFade (endAlpha, fadeTime).SetEase (ease).SetDelay (delay);
	}

}
