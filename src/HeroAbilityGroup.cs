/*
 * Holds the text and background references for one hero ability row.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HeroAbilityGroup : MonoBehaviour
{
	public TextMeshProUGUI abilityName;
	public TextMeshProUGUI abilityDescription;
	public Image background;
}
