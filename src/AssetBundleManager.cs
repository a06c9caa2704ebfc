/*
 * Downloads each configured card bundle for the current platform and quality through the engine
 * cache, instantiates each bundle's main asset and unloads the bundle. It then tells Persistent
 * the load step is finished. Setup either starts this coroutine or, with loading turned off,
 * finishes the step at once.
 */
using System;
using System.Collections;
using UnityEngine;

public class AssetBundleManager : MonoBehaviour
{
	public enum QualityLevels
	{
		LOW,
		HIGH
	}

	public static AssetBundleManager instance;
	public AssetBundleManager.QualityLevels qualityLevel;
	public bool loadAssetBundles = true;
	public string defaultBundleURL = "http://bundles.example/assetbundles/windows/";
	public string windowsBundleURL = "http://bundles.example/assetbundles/windows/";
	public string webGLBundleURL = "http://bundles.example/assetbundles/webgl/";
	public string iOSBundleURL = "http://bundles.example/assetbundles/ios/";
	public string osxBundleURL = "http://bundles.example/assetbundles/osx/";
	public string[] bundleNames = new string[]
	{
		"cardlayers",
		"cardscombined"
	};
	public string[] qualityNames = new string[]
	{
		"512",
		"1024"
	};
	public int version = 1;

	private void Awake()
	{
		AssetBundleManager.instance = this;
	}

	public void Setup()
	{
		if (this.loadAssetBundles)
		{
			base.StartCoroutine(this.DownloadAndCache());
		}
		else
		{
			Persistent.instance.LoadStepFinished();
		}
	}

	private IEnumerator DownloadAndCache()
	{
		// Waits for the cache system before any cached download.
		while (!Caching.ready)
		{
			yield return null;
		}
		string bundleURL = string.Empty;
		// Platforms not listed leave the URL empty, so only the bundle names are requested.
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
			bundleURL = this.iOSBundleURL;
			break;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			bundleURL = this.osxBundleURL;
			break;
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
			bundleURL = this.windowsBundleURL;
			break;
		case RuntimePlatform.WebGLPlayer:
			bundleURL = this.webGLBundleURL;
			break;
		}
		// The quality enum indexes qualityNames: LOW gives "512" and HIGH gives "1024", as in
		// cardlayers.512.
		string suffix = this.qualityNames[(int)this.qualityLevel];
		int i = 0;
		while (i < this.bundleNames.Length)
		{
			string fullName = bundleURL + this.bundleNames[i] + "." + suffix;
			MyUtils.Log("Loading asset bundle... " + fullName, false);
			// While the version number matches, a cached copy is reused instead of being
			// downloaded again.
			using (WWW www = WWW.LoadFromCacheOrDownload(fullName, this.version))
			{
				yield return www;
				if (www.error != null)
				{
					// A failed bundle is logged and skipped. The step is still reported finished
					// after the loop.
					Debug.LogError("WWW download had an error:" + www.error);
				}
				else
				{
					AssetBundle bundle = www.assetBundle;
					UnityEngine.Object.Instantiate(bundle.mainAsset);
					// Unload(false) frees the bundle but keeps the instantiated object.
					bundle.Unload(false);
				}
			}
			i++;
		}
		Persistent.instance.LoadStepFinished();
		yield break;
	}
}
