/*
 * Keeps scene-wide settings for panels, sounds and energy use, and on waking applies the saved
 * graphics quality and sound volume and keeps the screen from sleeping. It also runs a weather
 * cycle over four values: a random start, then one step up or down every several scene loads,
 * reversing at either end.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class GlobalSetup : MonoBehaviour
{
    public static GlobalSetup instance;
    public bool enablePlayerPrefsEncryption;
    public int playerPrefsVersion = 1;
    public float panelAnimateTime = 0.2f;
	public float panelOpenStartScale = 0.4f;
    public AudioClip panelOpenSound;
    public float panelOpenVolume;
	public float panelCloseEndScale = 0.4f;
    public AudioClip panelCloseSound;
    public float panelCloseVolume;
    public Ease panelInEase;
	public Ease panelOutEase;
	public bool useEnergy;
	public MissionWeather.weatherTypes weatherType;
	public int minWeatherScenes = 5;
	public int maxWeatherScenes = 10;
	/// <summary>
	/// Scene loads between weather steps; starts at 10 and is re-rolled only when the cycle
	/// reverses.
	/// </summary>
	private int weatherChangeScenes = 10;
	private int sceneCount;
	private int curWeather;
	private int weatherVel = 1;
	public AudioClip buttonClickSound;
	public float buttonClickVolume = 0.5f;

    void Awake()
    {
        instance = this;
		int maxWeather = 4;
		// Random.Range with ints excludes the upper bound, so the start weather is 0 to 3.
		curWeather = UnityEngine.Random.Range(0, maxWeather);
		weatherType = (MissionWeather.weatherTypes) curWeather;

        if (PlayerPrefs.HasKey("GFXQuality"))
        {
            string quality = PlayerPrefs.GetString("GFXQuality");
            string[] qNames = QualitySettings.names;
            // The saved name is matched against the project's quality level names; with no match
            // the current level stays.
            for(int i=0; i<qNames.Length; i++)
            {
                if (qNames[i] == quality)
                {
                    MyUtils.Log("Setting graphics quality to " + quality);
                    QualitySettings.SetQualityLevel(i);
                    break;
                }
            }
        }
        if (PlayerPrefs.HasKey("SoundVolume"))
        {
            float vol = PlayerPrefs.GetFloat("SoundVolume");
            MyUtils.Log("Setting sound volume to " + vol);
            AudioListener.volume = vol;
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

	void OnLevelWasLoaded(int level)
	{
		sceneCount++;
		// The step happens on the load after the count passes weatherChangeScenes, e.g. the 11th
		// load with the initial 10, and the count restarts at 0.
		if (sceneCount > weatherChangeScenes) {
			sceneCount = 0;
			curWeather += weatherVel;
			// The turning points differ: going down from 0 the value becomes 1, but going up from
			// 3 it stays at 3 for another period before descending.
			if (curWeather < 0) {
				curWeather = 1;
				weatherVel = -weatherVel;
				// The +1 makes maxWeatherScenes reachable, so the defaults give 5 to 10 loads.
				weatherChangeScenes = UnityEngine.Random.Range(minWeatherScenes, maxWeatherScenes + 1);
			} else if (curWeather >= 4) {
				curWeather = 3;
				weatherVel = -weatherVel;
				weatherChangeScenes = UnityEngine.Random.Range(minWeatherScenes, maxWeatherScenes + 1);
			}
			weatherType = (MissionWeather.weatherTypes)curWeather;
		}
	}

	void WipePrefs()
    {
        MyUtils.LogWarning("Player prefs version mismatch - wiping!");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        PlayerPrefs.SetInt("PrefsVersion", playerPrefsVersion);
    }
		
}
