/*
 * Initializes DOTween on Awake and exposes a static instance.
 */
using UnityEngine;
using DG.Tweening;

public class DOTweenManager : MonoBehaviour {
	public static DOTweenManager instance;

	void Awake() {
		instance = this;
		DOTween.Init();
	}
	
}
