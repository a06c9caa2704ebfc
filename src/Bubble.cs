using UnityEngine;
using DG.Tweening;

public class Bubble : MonoBehaviour
{
	public float bubbleTime = 1.0f;
	public float startScale = 1.0f;
	public float bubbleScale = 2.0f;
	public float bubbleY = 10.0f;
	public Ease easeType;

	int quality;

	// Use this for initialization
	void Awake()
	{
		// On quality levels 0 and 1, fade components on this object are turned off, and Start
		// skips the scale-up.
		quality = QualitySettings.GetQualityLevel();
		if (quality < 2) 
		{
			FadeImage fadeImg = GetComponent<FadeImage>();
			if (fadeImg) fadeImg.enabled = false;
			FadeText fadeText = GetComponent<FadeText>();
			if (fadeText) fadeText.enabled = false;
		}
	}

	// Use this for initialization
	void Start()
	{
		// The bubble rises bubbleY local units from where it starts over bubbleTime, eased by
		// easeType.
		float startY = transform.localPosition.y;
		transform.localScale = (Vector3.one * startScale);
		if (quality > 1) transform.DOScale(bubbleScale, bubbleTime);
		transform.DOLocalMoveY(bubbleY + startY, bubbleTime).SetEase(easeType);
	}
}
