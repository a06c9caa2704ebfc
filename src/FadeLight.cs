using UnityEngine;
using DG.Tweening;

/// <summary>
/// Sets the light to startIntensity, then tweens it to endIntensity.
/// </summary>
public class FadeLight : MonoBehaviour {

	public float startIntensity;
	public float endIntensity;
	public float time = 0f;
	Light myLight;
	public Ease easeType;

	// Use this for initialization
	void Start () {
	
		myLight = GetComponent<Light>();
		
		myLight.intensity = startIntensity;
		
		myLight.DOIntensity(endIntensity, time).SetEase(easeType);

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
