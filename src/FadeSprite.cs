/*
 * At Start, tweens the spriteRenderer's alpha to endAlpha over fadeTime seconds.
 */
using UnityEngine;
using DG.Tweening;

public class FadeSprite : MonoBehaviour {

	public SpriteRenderer spriteRenderer;
	public float endAlpha;
	
	public float fadeTime = 1f;
	// Use this for initialization
	void Start () {
	
		spriteRenderer.DOFade(endAlpha, fadeTime);
	
	}


}
