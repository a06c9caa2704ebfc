/*
 * Chooses a weather visual from the mission's weather setting and lets the player cycle through
 * the types. Start maps the mission enum onto this class's weatherTypes and sets the label.
 * UpdateWeather then activates only the matching object group and takes the background color from
 * the same index. NextWeather steps forward and wraps around.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WeatherMaker : MonoBehaviour
{
	public enum weatherTypes
	{
		CLEAR,
		CLOUDY,
		LIGHTRAIN,
		HEAVYRAIN,
		TORRENT,
		MAX
	}

	public int					currentWeather;
	public Image				background;
	public GameObject[]			weatherGroups;
	/// <summary>
	/// Indexed by currentWeather, which stays between CLEAR and TORRENT.
	/// </summary>
	public string[]				weatherNames = {
	"Clear",
	"Cloudy",
	"Light Rain",
	"Heavy Rain",
	"Torrential Downpour",
	"Light Snow",
	"Heavy Snow",
	"Blizzard"
	};
	public TextMeshProUGUI      weatherText;
	public Color[]				backgroundColors;
	
	void Start ()
	{
		// FOGGY shows as cloudy and RAINING as heavy rain, LIGHTRAIN is reached only through
		// NextWeather, and unlisted values fall back to clear.
		switch(GlobalSetup.instance.weatherType)
		{
			case MissionWeather.weatherTypes.CLEAR:
				currentWeather = (int)weatherTypes.CLEAR;
				break;
			case MissionWeather.weatherTypes.FOGGY:
				currentWeather = (int)weatherTypes.CLOUDY;
				break;
			case MissionWeather.weatherTypes.RAINING:
				currentWeather = (int)weatherTypes.HEAVYRAIN;
				break;
			case MissionWeather.weatherTypes.STORMING:
				currentWeather = (int)weatherTypes.TORRENT;
				break;
			default:
				currentWeather = (int)weatherTypes.CLEAR;
				break;
		}
		
		weatherText.text = "Current Weather: " + weatherNames[currentWeather];

		UpdateWeather();
	}

	public void NextWeather()
	{
		currentWeather++;
		// Wraps after TORRENT: for example, 4 becomes 5 (MAX) and is reset to 0.
		if ((weatherTypes)currentWeather == weatherTypes.MAX)
		{
			currentWeather = (int)weatherTypes.CLEAR;
		}

		if (weatherText)
		{
			weatherText.text = "Current Weather: " + weatherNames[currentWeather];
		}

		UpdateWeather();
	}

	void UpdateWeather()
	{
		// weatherGroups and backgroundColors each need at least five entries (MAX), and every
		// group except the current one is deactivated.
		for (int i = 0; i < (int)weatherTypes.MAX; ++i)
		{
			if (currentWeather == i)
			{
				weatherGroups[i].SetActive(true);
				background.color = backgroundColors[i];
			}
			else 
			{
				weatherGroups[i].SetActive(false);
			}
		}
	}
}
