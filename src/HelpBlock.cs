/*
 * Tweens a help panel's CanvasGroup alpha and scale in with DOTween after startDelay, switching a
 * masking object on with it, and fades it out again. FadeOut deactivates the object once its tween
 * completes, and OnDisable turns off the masking and blink objects.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class HelpBlock : MonoBehaviour
{
	public int helpID;
	CanvasGroup cg;
	public GameObject maskingObject;
	
	public GameObject blinkObject;
	public float startDelay;
	public bool doScaleIn = true;
	public bool doFadeIn = true;
	public float blinkSpeed = 0.3f;
	/// <summary>
	/// Flipped before each toggle, so the first toggle after a fade-in hides the blink object.
	/// </summary>
	bool blinkState = true;
	
	public void FadeOut ()
	{
		cg = GetComponent <CanvasGroup> ();
		cg.alpha = 0;
		cg.DOFade (0, 0.35f).OnComplete (FadeComplete);
		
		if (maskingObject) {
			maskingObject.SetActive (false);
		}
	}
	
	public void FadeIn ()
	{
		cg = GetComponent <CanvasGroup> ();
		cg.alpha = 0;
		StartCoroutine (StartFade (startDelay));
	}
	
	IEnumerator StartFade (float delay)
	{
		yield return new WaitForSeconds (delay);

		if (doFadeIn == true) {
			cg = GetComponent <CanvasGroup> ();
			cg.alpha = 0;
			cg.DOFade (1, 0.35f);
		} else {
			GetComponent <CanvasGroup> ().alpha = 1;
		}
		
		if (doScaleIn == true) {
			transform.localScale = Vector3.one * 0.5f;
			transform.DOScale (1, 0.35f);
		} else {
			transform.localScale = Vector3.one;
		}
		
		if (maskingObject) {
			maskingObject.SetActive (true);
		}
		
		if (blinkObject) {
			StartCoroutine (Blink ());
		}
	}
	
	IEnumerator Blink ()
	{
		yield return new WaitForSeconds (blinkSpeed);
		blinkState = !blinkState;

		if (blinkState == true) {
			blinkObject.SetActive (true);
		} else {
			blinkObject.SetActive (false);
		}

		// Each pass starts a fresh coroutine, so the blink object toggles every blinkSpeed seconds
		// until this object is deactivated, which stops its coroutines.
		StartCoroutine (Blink ());
	}

	void FadeComplete ()
	{
		gameObject.SetActive (false);
	}

	void OnDisable ()
	{
		if (maskingObject) {
			maskingObject.SetActive (false);
		}

		if (blinkObject) {
			blinkObject.SetActive (false);
		}
	}
}
