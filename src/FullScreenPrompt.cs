/*
 * Switches to full screen and fades this prompt out over 0.35 seconds, destroying it when the fade
 * ends; it can also toggle full screen.
 */
using DG.Tweening;
using UnityEngine;

public class FullScreenPrompt : MonoBehaviour {

	public FullScreenPrompt () {
	}

	public void ActivateFullScreen () {
		Screen.fullScreen = true;
		GetComponent<UnityEngine.CanvasGroup>().DOFade(0, 0.35f);
		Destroy(gameObject, 0.35f);
	}

	public void ToggleFullScreen () {
		Screen.fullScreen = !Screen.fullScreen;
	}

}
