/*
 * Loading screen for asset bundles. Show resets the display and starts BundleLoader. Every
 * updateTime seconds a new poll copies the loader's status text and its 0 to 100 progress into the
 * labels and slider. When the loader reports finished, the splash manager is told and this object
 * hides, which ends the polling.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;

public class BundleLoadingUI : MonoBehaviour 
{
	public static BundleLoadingUI instance;
	public TextMeshProUGUI statusText;
	public Slider slider;
	public TextMeshProUGUI progressText;
	public float updateTime = 0.2f;

	void Awake()
	{
		instance = this;
	}

	public void Show()
	{
		statusText.text = "Please wait...";
		slider.maxValue = 100.0f;
		slider.value = 0.0f;
		progressText.text = "0%";
		
		BundleLoader.instance.StartLoad();
		StartCoroutine(UpdateStatus());
	}

	IEnumerator UpdateStatus()
	{
		yield return new WaitForSeconds(updateTime);
		string ptext = BundleLoader.instance.progressText;
		statusText.text = ptext;
		ptext = ((int)BundleLoader.instance.loadProgress) + "%";
		progressText.text = ptext;
		slider.value = BundleLoader.instance.loadProgress;
		if (BundleLoader.instance.finished) 
		{
			SplashSceneManager.instance.BundleLoadFinished();
			gameObject.SetActive(false);
		}
		else StartCoroutine(UpdateStatus());
	}
}
