using UnityEngine;
using DG.Tweening;
using TMPro;

public class BubbleNew : MonoBehaviour
{
	public float bubbleTime = 1.0f;
	public float startScale = 1.0f;
	public float bubbleScale = 2.0f;
	public float bubbleY = 10.0f;
	public Ease easeType;
	public TextMeshProUGUI text;
	public float fadeAlpha = 0.5f;
	public float fadeTime = 1.0f;
	public float fadeDelay = 0.3f;
	public float destroyIn = 1.0f;

	int quality;

	/// <summary>
	/// Floating text that always grows to bubbleScale and rises bubbleY over bubbleTime, and is
	/// destroyed after destroyIn seconds. The text fades to fadeAlpha after fadeDelay only on
	/// quality levels 2 and up.
	/// </summary>
	void Start()
	{
		quality = QualitySettings.GetQualityLevel();

		float startY = transform.localPosition.y;
		transform.localScale = (Vector3.one * startScale);
		transform.DOScale(bubbleScale, bubbleTime);
		transform.DOLocalMoveY(bubbleY + startY, bubbleTime).SetEase(easeType);
		if (quality >= 2) text.DOFade(fadeAlpha, fadeTime).SetDelay(fadeDelay).SetEase(Ease.Linear);
		Destroy(gameObject, destroyIn);
	}
}
