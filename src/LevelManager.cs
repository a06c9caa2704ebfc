/*
 * Loads scenes in three ways: at once, after a loading panel fades in, or through a colour
 * fade-out helper. Each way first records where the player came from, so later calls can return
 * there. Every path saves the active scene name in the static lastLevel, writing "home" instead of
 * "splash". StoreLastLevel also keeps lastMainLevel for mission, arena and home. Those statics
 * outlive the component across scene changes, and faded loads count toward a periodic unload of
 * unused assets.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class LevelManager : MonoBehaviour {

	public static LevelManager instance;

	/// <summary>
	/// Counts faded loads since the last cleanup; only MemoryRefresh reads or resets it.
	/// </summary>
	static int cleanCount;
	static int scenesToMemoryRefresh = 5;

	static string m_lastLevelName = string.Empty;
	public static string lastMainLevel = string.Empty;
	bool splashAssetsCleared;

	LoadingPanel loadingPanel;

	public LoadingPanel loadingPanelPrefab;

	public static string lastLevel {
		// Writes of "LevelManager" are dropped, so the previous name stays.
		set {
			if (value != "LevelManager") {
				m_lastLevelName = value;
			}
		}

		get {
			return m_lastLevelName;
		}
	}
	

	public static float loadFadeInTime = 0.25f;

	public static float loadFadeOutTime = 0.25f;

	void Awake () {
		instance = this;
		Application.targetFrameRate = 60;
		MyUtils.Log ("Setting framerate to 60fps");
	}
	
	
	public void LoadLevel (string levelName)
	{
		GameTips.instance.NextTip();
		MyUtils.Log ("Loading level " + levelName);
		StoreLastLevel();		
		
		string currentLevel = SceneManager.GetActiveScene().name;
		// A load made from splash records "home" instead, so splash is never a return target; this
		// overwrites the name StoreLastLevel just wrote.
		if (currentLevel != "splash") {
			lastLevel =  currentLevel;
		} else {
			lastLevel = "home";
		}
		
		SceneManager.LoadScene(levelName);
	}

	public void LoadLevelFade(string levelName) {
		GameTips.instance.NextTip();
		// DOTween fades follow Time.timeScale by default, so with a paused game (scale 0) the fade
		// below would never finish and the scene would never load.
		Time.timeScale = 1;
		StoreLastLevel();
		string currentLevel = SceneManager.GetActiveScene().name;
		if (currentLevel != "splash") {
			lastLevel =  currentLevel;
		} else {
			lastLevel = "home";
		}
		MemoryRefresh();

        //flash screen and load level
        loadingPanel = (LoadingPanel) Instantiate(loadingPanelPrefab);
		// Parenting without keeping world position, then moving to the last sibling, makes the
		// panel draw over everything else on the game canvas.
		loadingPanel.transform.SetParent(GameCanvas.instance.transform, false);
		loadingPanel.transform.SetAsLastSibling();
		CanvasGroup cg = loadingPanel.GetComponent<CanvasGroup>();
		cg.alpha = 0;
		// The scene loads only once the 0.35 second fade to full opacity completes.
		cg.DOFade(1f, 0.35f).OnComplete(delegate {
			LoadPostFade(levelName);
		});
	}

	void LoadPostFade(string levelName) {
		MyUtils.Log ("Post fade - loading level " + levelName);
		SceneManager.LoadScene(levelName);
	}

	void MemoryRefresh() {
		MyUtils.Log("Memory refresh count = " + cleanCount);
		cleanCount++;
		// With the limit of 5, calls one to five only count; the sixth makes the count 6, unloads
		// unused assets, forces a garbage collection and restarts from 0.
		if (cleanCount > scenesToMemoryRefresh) {
			MyUtils.Log ("cleaning unused assets...");
			cleanCount = 0;
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}
	} 

	public void LoadLevelFadeOut(string levelName) {
		MyUtils.Log ("Loading level " + levelName);
		StoreLastLevel();		
		string currentLevel = SceneManager.GetActiveScene().name;
		if (currentLevel != "splash") {
			lastLevel =  currentLevel;
		} else {
			lastLevel = "home";
		}
		AutoFade.LoadLevelFadeOut(levelName, loadFadeOutTime, Color.black);
	}

	public void LoadLastLevelFade () {
		MyUtils.Log ("loading last level - name = " + lastLevel);
		if (lastLevel != string.Empty  && lastLevel != "splash") {
			LoadLevelFade(lastLevel);
		} else {
			LoadLevelFade ("home");
		}
	}

	public void LoadLastMainLevelFade () {
		// Battle is excluded as well, so a stored battle name falls back to home.
		if (lastMainLevel != string.Empty && lastMainLevel != "splash" && lastMainLevel != "battle") {
			LoadLevelFade (lastMainLevel);
		} else {
			LoadLevelFade ("home");
		}
	}

	void StoreLastLevel() {
		lastLevel = SceneManager.GetActiveScene().name;
		if (lastLevel =="mission" || lastLevel == "arena" || lastLevel == "home") {
			lastMainLevel = lastLevel;
		}
	}
	
	public void ReloadLevel () {
		string levelName = SceneManager.GetActiveScene().name;
		SceneManager.LoadScene(levelName);
	}
	
	/// <summary>
	/// Unloads unused assets once, on the first non-splash scene after splash; entering splash
	/// again re-arms it.
	/// </summary>
	void OnLevelWasLoaded(int levelID) {
		string levelName = SceneManager.GetActiveScene().name;
		if (levelName == "splash") {
			splashAssetsCleared = false;
		} else if (!splashAssetsCleared) {
			splashAssetsCleared = true;
			Resources.UnloadUnusedAssets();
		}
	}
	
	void OnApplicationFocus(bool focus) {
		// On the mobile modes, losing focus is handled as a pause and regaining it as a resume.
		if (@global.gameMode == @global.gameModes.ANDROID || @global.gameMode == @global.gameModes.IOS) {
			OnApplicationPause(!focus);
		}
	}

	float pauseTime;
	
	void OnApplicationPause(bool pause) {
		
		if (pause) {
			pauseTime = Time.realtimeSinceStartup;
		} else {
			// A zero pauseTime means no pause is waiting to be measured, so there is no idle time to
			// measure; it is cleared once measured, as the focus message reports the same return.
			if (pauseTime != 0) {
				float idleTime = Time.realtimeSinceStartup - pauseTime;
				pauseTime = 0;
				// Idle time is in real seconds, so a break longer than 3600 seconds sends the
				// player back to the splash scene.
				if (idleTime > 3600) { //one hour
					LoadLevel ("splash");
				}
			}
		}
	}
}
