/*
 * Fades the assigned text to endAlpha over fadeTime after delay, once at Start, using DOTween.
 */
using UnityEngine;
using DG.Tweening;

public class FadeTMP : MonoBehaviour
{
	public TMPro.TextMeshProUGUI text;

	public float endAlpha;

	public float fadeTime = 1.0f;

	public float delay;

	// Use this for initialization
	void Start ()
	{
		text.ForceMeshUpdate();
		text.DOFade(endAlpha, fadeTime).SetDelay(delay);
	}

}
