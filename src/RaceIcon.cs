/*
 * Shows the icon and background colour for one card colour, looked up by the enum's numeric value.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaceIcon : MonoBehaviour {

    public CardData.cardColors race;
    public Sprite[] raceIcons;
    public Color[] raceColors;

    public Image iconImage;
    public Image backgroundImage;

    public void Configure () {
        // Both arrays must follow the enum's order and be long enough for every value.
        int index = (int)race;
        iconImage.sprite = raceIcons [index];
        backgroundImage.color = raceColors [index];
    }
	
}
