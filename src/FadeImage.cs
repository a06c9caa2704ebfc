/*
 * At Start, tweens image's alpha to endAlpha over fadeTime seconds with easeType.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class FadeImage : MonoBehaviour {

	public Image image;
	public float fadeTime = 1f;
	public float endAlpha;
	public Ease easeType;

	// Use this for initialization
	void Start () {
	
		image.DOFade(endAlpha, fadeTime).SetEase(easeType);


	}
	

}
