/*
 * Applies the map's weather look: it shows one weather object group and sets the fog effects, the
 * light or dark background and the clear-day audio to match. Start uses the weather from the
 * global setup only above quality level 1, and otherwise uses clear weather. NextWeather steps
 * through the types in enum order and wraps around. The weatherGroups array is indexed by the
 * enum's ordinal, so its order must match weatherTypes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityStandardAssets.ImageEffects;

public class MissionWeather : MonoBehaviour {

	public enum weatherTypes {CLEAR, FOGGY, RAINING, STORMING, MAX}
	public static MissionWeather instance;
	public weatherTypes weatherType;
	public GameObject [] weatherGroups;
	public TextMeshProUGUI weatherText;
	public PostEffectsBase heightFog;
	public StylizedFog mainCameraFog;
    public StylizedFog perspCameraFog;
    public GameObject lightBackgound;
    public GameObject darkBackground;

    public AudioSource cleardayAudio;



    /// <summary>
    /// This array follows the enum order, including an entry for MAX.
    /// </summary>
    public string [] weatherNames ={

        "Clear",
        "Foggy",
        "Raining",
        "Storming",
        "Max"
		};



	void Start()
	{
        if (QualitySettings.GetQualityLevel() > 1)
        {
            weatherType = GlobalSetup.instance.weatherType;
            SelectWeather(weatherType);
        }
        else
        {
             SelectWeather(weatherTypes.CLEAR);
        }

        
	}


	public void SelectWeather(weatherTypes type)
	{
		weatherType = type;
		// Only the group whose index equals the type's ordinal stays active, and a type beyond the
		// array length turns every group off.
		for(int i=0; i<weatherGroups.Length; i++)
		{
			if(((int)type == i))
			{
				weatherGroups[i].SetActive(true);
			}
			else
			{
                
                weatherGroups[i].SetActive(false);
			}
		}

        // Each call first sets these defaults (height and main fog on, everything else off), so
        // each case only changes what differs from them.
        heightFog.enabled = true;
        mainCameraFog.enabled = true;
        perspCameraFog.enabled = false;
        lightBackgound.SetActive(false);
        darkBackground.SetActive(false);

        cleardayAudio.enabled = false;

		switch (type) 
		{

		// Clear weather swaps both fogs for the perspective camera fog.
		case weatherTypes.CLEAR:
            heightFog.enabled = false;
                mainCameraFog.enabled = false;
                perspCameraFog.enabled = true;
                lightBackgound.SetActive(true);
                cleardayAudio.enabled = true;
      
            break;
		case weatherTypes.FOGGY:
                mainCameraFog.enabled = false;
                lightBackgound.SetActive(true);
                cleardayAudio.enabled = true;


            break;
		// Storming and raining keep both default fogs on. Storming uses the dark background and
		// raining the light one.
		case weatherTypes.STORMING:
                darkBackground.SetActive(true);

            break;
		case weatherTypes.RAINING:
                lightBackgound.SetActive(true);
                break;
		}

        // mobile
        if (Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.Android)
        {
            perspCameraFog.enabled = false;
            heightFog.enabled = false;
            mainCameraFog.enabled = false;
        }
	}

	public void NextWeather()
	{
		int ord = (int)weatherType;
		ord ++;
		// Moving past the last real type wraps around, so STORMING (3) goes to 4, which reaches
		// MAX and becomes CLEAR.
		if(ord >= (int)weatherTypes.MAX)
		{
			ord = 0;
		}	
		SelectWeather((weatherTypes)ord);
	}

}
