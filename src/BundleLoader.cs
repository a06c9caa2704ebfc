/*
 * Downloads the configured asset bundles one after another and keeps them by name for lookup.
 * StartLoad builds the URL from the game mode's server, a version folder and the platform folder,
 * then starts DownloadAndCacheNext. That coroutine loads the bundle at bundleIndex, stores it, and
 * starts itself for the next one until the last sets finished. An error restarts from the current
 * bundle, and the third error in all hands the failure to the splash scene. ForceReload unloads
 * everything and rewinds, and LoadSound reads clips from the soundpack bundle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BundleLoader : MonoBehaviour
{
	public static BundleLoader instance;
	private string baseURL;
	public bool loadAssetBundles = true;
	public bool finished;
	public int globalBundleVersion = 1;
	public string liveURL = "http://bundles-live.example/AssetBundles/";
	public string testURL = "http://bundles-test.example/AssetBundles/";
	public string fbURL = "https://facebook.bundles.example/AssetBundles/";
	public string defaultBundleURL = "windows/";
	public string windowsBundleURL = "windows/";
	public string webGLBundleURL = "webgl/";
	public string iOSBundleURL = "ios/";
	public string osxBundleURL = "osx/";
	public string androidBundleURL = "android/";
	public string bundleURL = string.Empty;
	/// <summary>
	/// bundleNames, bundleDescriptions, hasQuality and bundleVersions are parallel arrays indexed
	/// by bundleIndex.
	/// </summary>
	public string[] bundleNames = new string[]
	{
		"cardlayers",
		"cardscombined"
	};
	public string[] bundleDescriptions = new string[]
	{
		"card set 1",
		"card set 2"
	};
	public string[] qualityLevels = new string[]
	{
		"256",
		"512"
	};
	public bool[] hasQuality;
	public int[] bundleVersions = new int[]
	{
		5,
		5
	};
	public Dictionary<string, AssetBundle> assetBundles;
	public List<AssetBundle> loadedBundles;
	public float loadProgress;
	private int bundleIndex;
	private int tryCount;
	/// <summary>
	/// Set when soundpack downloads, or filled on the first LoadSound call.
	/// </summary>
	private static AssetBundle soundBundle;

	public string progressText
	{
		get
		{
			// Describes the bundle currently at bundleIndex.
			string text = "downloading " + this.bundleDescriptions[this.bundleIndex] + "...";
			return text;
		}
	}

	private void Awake()
	{
		BundleLoader.instance = this;
		this.loadedBundles = new List<AssetBundle>();
		this.assetBundles = new Dictionary<string, AssetBundle>();
	}

	public void ForceReload()
	{
		this.finished = false;
		for (int i = 0; i < this.loadedBundles.Count; i++)
		{
			// Unload(false) keeps assets already loaded from these bundles.
			this.loadedBundles[i].Unload(false);
		}
		this.loadedBundles = new List<AssetBundle>();
		this.assetBundles = new Dictionary<string, AssetBundle>();
		this.bundleIndex = 0;
		this.loadAssetBundles = true;
	}

	public void StartLoad()
	{
		// Once finished is set, calls do nothing until ForceReload clears it.
		if (this.finished)
		{
			return;
		}
		// For example, version 1 on a Windows player gives the base URL followed by v1/windows/.
		string str = "v" + this.globalBundleVersion + "/";
		switch (@global.gameMode)
		{
		case @global.gameModes.APP:
		case @global.gameModes.KONGREGATE:
		case @global.gameModes.WEB:
		case @global.gameModes.WEBTEST:
		case @global.gameModes.ANDROID:
			// Debug builds and the web test mode use the test server.
			if (Debug.isDebugBuild || @global.gameMode == @global.gameModes.WEBTEST)
			{
				this.baseURL = this.testURL;
			}
			else
			{
				this.baseURL = this.liveURL;
			}
			break;
		case @global.gameModes.FACEBOOK:
			this.baseURL = this.fbURL;
			break;
		}
		// Platforms not listed keep the previous bundleURL.
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
			this.bundleURL = this.baseURL + str + this.iOSBundleURL;
			break;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			this.bundleURL = this.baseURL + str + this.osxBundleURL;
			break;
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
			this.bundleURL = this.baseURL + str + this.windowsBundleURL;
			break;
		case RuntimePlatform.WebGLPlayer:
			this.bundleURL = this.baseURL + str + this.webGLBundleURL;
			break;
		case RuntimePlatform.Android:
			this.bundleURL = this.baseURL + str + this.androidBundleURL;
			break;
		}
		if (this.loadAssetBundles)
		{
			base.StartCoroutine(this.DownloadAndCacheNext());
		}
	}

	private IEnumerator DownloadAndCacheNext()
	{
		while (!Caching.ready)
		{
			yield return null;
		}
		string finalURL = string.Empty;
		// Quality-split bundles get a suffix chosen by @global.assetQuality, for example .256 for
		// index 0.
		if (this.hasQuality[this.bundleIndex])
		{
			finalURL = this.bundleURL + this.bundleNames[this.bundleIndex] + "." + this.qualityLevels[@global.assetQuality];
		}
		else
		{
			finalURL = this.bundleURL + this.bundleNames[this.bundleIndex];
		}
		if (@global.showServerResponses)
		{
			MyUtils.Log(string.Concat(new object[]
			{
				"downloading bundle [",
				finalURL,
				"] version ",
				this.bundleVersions[this.bundleIndex]
			}), true);
		}
		// With the same version number, the cached copy is reused.
		WWW download = WWW.LoadFromCacheOrDownload(finalURL, this.bundleVersions[this.bundleIndex]);
		// Progress is stored as 0 to 100, and the loop stops early on an error.
		while (!download.isDone)
		{
			if (download.error != null)
			{
				break;
			}
			this.loadProgress = download.progress * 100f;
			yield return null;
		}
		if (download.error == null)
		{
			this.assetBundles[this.bundleNames[this.bundleIndex]] = download.assetBundle;
			// The sound bundle is also kept in the static field for LoadSound.
			if (this.bundleNames[this.bundleIndex] == "soundpack")
			{
				BundleLoader.soundBundle = download.assetBundle;
			}
			this.loadedBundles.Add(download.assetBundle);
			// Each success starts the next download in a new coroutine. After the last bundle,
			// finished is set.
			if (this.bundleIndex < this.bundleNames.Length - 1)
			{
				this.bundleIndex++;
				base.StartCoroutine(this.DownloadAndCacheNext());
			}
			else
			{
				this.finished = true;
			}
		}
		else
		{
			MyUtils.Log("Download error = " + download.error, false);
			// tryCount counts errors across all bundles. Each retry resumes at the same
			// bundleIndex, and the third error reports failure.
			this.tryCount++;
			if (this.tryCount < 3)
			{
				MyUtils.Log("Trying to load bundles again...", false);
				this.StartLoad();
			}
			else
			{
				SplashSceneManager.instance.BundleLoadFailed(download.error);
			}
		}
	}

	public AssetBundle GetBundle(string bundleName)
	{
		AssetBundle result;
		if (this.assetBundles.ContainsKey(bundleName))
		{
			result = this.assetBundles[bundleName];
		}
		else
		{
			result = null;
		}
		return result;
	}

	public int bundleCount
	{
		get
		{
			return this.bundleNames.Length;
		}
	}

	public static AudioClip LoadSound(string soundName)
	{
		AudioClip result = null;
		// Looks the bundle up when the field is empty. Returns null when no soundpack is loaded or
		// the clip is missing.
		if (BundleLoader.soundBundle == null)
		{
			BundleLoader.soundBundle = BundleLoader.instance.GetBundle("soundpack");
		}
		if (BundleLoader.soundBundle)
		{
			result = BundleLoader.soundBundle.LoadAsset<AudioClip>(soundName);
			if (result == null)
			{
				MyUtils.LogWarning("unable to find sound asset: " + soundName, false);
			}
		}
		return result;
	}
}
