/*
 * Full-screen blocker with a single shared instance: Show snaps it to fully opaque at once, and
 * Hide fades it out and deactivates it afterwards.
 */
using UnityEngine;
using DG.Tweening;

public class ModalBlock : MonoBehaviour
{
	public static ModalBlock instance;
	public float fadeTime = 0.4f;
	int qualitySetting = 4;
	bool isOpen = false;

	void Awake ()
	{
		instance = this;
	}

	public void SetInstance ()
	{
		instance = this;
	}

	public void Hide ()
	{
		isOpen = false;
		if (qualitySetting > 1) {
			StopAllCoroutines ();
			GetComponent<CanvasGroup> ().DOComplete ();
			GetComponent<CanvasGroup> ().DOFade (0f, fadeTime).OnComplete (End);
		} else {
			gameObject.SetActive (false);
		}
	}

	void End ()
	{
		// Skips deactivation if Show was called while the fade was still running.
		if (!isOpen)
			gameObject.SetActive (false);
	}

	public void Show (bool instant = false)
	{
		isOpen = true;
		gameObject.SetActive (true);
		CanvasGroup group = GetComponent<CanvasGroup> ();
		// Finishes any running fade first so that it cannot override the alpha set next.
		group.DOComplete ();
		group.alpha = 1f;
	}
}
