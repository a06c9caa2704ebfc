/*
 * At Start, tweens the material's alpha to endAlpha over fadeTime seconds.
 */
using UnityEngine;
using DG.Tweening;

public class FadeMaterial : MonoBehaviour {

	public Material material;
	public float endAlpha;

	public float fadeTime = 1f;
	// Use this for initialization
	void Start () {
	
		material.DOFade(endAlpha, fadeTime);
	
	}


}
