/*
 * Fades a legacy Text, a TextMeshPro text, or both, found on this object if not assigned, from
 * Start and on every enable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeText : MonoBehaviour
{
	public Ease easeType;

	public Text text;
	public TMPro.TextMeshProUGUI tmpText;

	public float endAlpha;

	public float startDelay;

	public float fadeTime = 1.0f;
	public float startAlpha = 1.0f;

	// Use this for initialization
	void Start ()
	{
		DoFade();
	}

	void OnEnable () {
		DoFade();
	}

	public void DoFade () {
		if (text == null)
			text = GetComponent<Text>();
		if (tmpText == null)
			tmpText = GetComponent<TMPro.TextMeshProUGUI>();

		if (text) {
			text.DOFade(endAlpha, fadeTime).SetEase(easeType).SetDelay(startDelay);
		}

		if (tmpText) {
			// Finishing any running tween first lets a repeated call reset the alpha to startAlpha
			// and restart; the legacy Text fade gets no such reset.
			tmpText.DOComplete();
			tmpText.alpha = startAlpha;
			tmpText.DOFade(endAlpha, fadeTime).SetEase(easeType).SetDelay(startDelay);
		}
	}
}
