/*
 * Draws a hero's portrait images, specials text, XP bar, and army and health numbers. Configure
 * reads HeroData and XPTable; a positive fixedLevel or a nonzero fixedCards replaces the hero's
 * own level or army size, and the show flags hide whole groups. It also hands the hero and the
 * level override to up to two ShowHeroDetail links.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HeroPortrait : MonoBehaviour
{
	public HeroData heroData;
	public Image heroFG;
	public Image heroBG;
	public Image heroFGClipped;
	public GameObject specialGroup;
	public TextMeshProUGUI specialsText;
	public Tooltip specialsTooltip;
	public GameObject xpGroup;
	public Slider xpSlider;
	public TextMeshProUGUI sliderText;
	public Tooltip sliderTooltip;
	public GameObject armyGroup;
	public TextMeshProUGUI armyText;
	public GameObject healthGroup;
	public TextMeshProUGUI healthText;
	public ShowHeroDetail heroDetail;
	public ShowHeroDetail heroDetail2;
	public int fixedLevel;
	public int fixedCards;
	public bool showLevel = true;
	public bool showSpecial = true;
	public bool showStats = true;

	public void Configure ()
	{
		heroData.CheckImages ();

		// The clipped foreground is used only when the hero asks for clipping and this portrait
		// has that image; any image without a sprite is hidden.
		if (heroData.forceClip == true && heroFGClipped != null) {
			heroFGClipped.gameObject.SetActive (true);
			heroBG.sprite = heroData.heroBG;
			heroFGClipped.sprite = heroData.heroFG;
			heroFG.gameObject.SetActive (false);

			if (heroBG.sprite == null) {
				heroBG.gameObject.SetActive (false);
			}
			if (heroFGClipped.sprite == null) {
				heroFGClipped.gameObject.SetActive (false);
			}
		} else {
			heroFG.sprite = heroData.heroFG;
			heroBG.sprite = heroData.heroBG;
			heroFG.gameObject.SetActive (true);
			
			if (heroFGClipped != null) {
				heroFGClipped.gameObject.SetActive (false);
			}
			
			heroBG.gameObject.SetActive (true);
			heroFG.gameObject.SetActive (true);
			
			if (heroFG.sprite == null) {
				heroFG.gameObject.SetActive (false);
			}
			if (heroBG.sprite == null) {
				heroBG.gameObject.SetActive (false);
			}
		}
		
		// Both texts use fixedLevel, so a portrait with no override passes 0.
		if (heroData.specialsText == string.Empty || showSpecial == false) {
			specialGroup.SetActive (false);
		} else {
			specialsTooltip.tooltipText = heroData.AbilitySpecialsText (fixedLevel);
			specialsText.text = heroData.GetSpecialsText (fixedLevel);
			MyUtils.Log ("specials text for hero portrait = " + heroData.specialsText, false);
		}
		
		if (showLevel == true) {
			if (fixedLevel > 0) {
				sliderText.text = "Level " + fixedLevel;
				xpSlider.value = 1;
				sliderTooltip.tooltipText = "The enemy hero is <color=white>level " + fixedLevel + "</color>";
			} else {
				int xp = heroData.xp;
				int level = XPTable.instance.GetLevel (xp);

				if (level >= XPTable.instance.maxLevel) {
					sliderText.text = "Level " + level;
					xpSlider.value = 1;
					sliderTooltip.tooltipText = "This hero has reached the maximum level.";
				} else {
					// Example: xp 250 with GetXP(3) = 200 and GetXP(4) = 400 gives level 3, a
					// slider from 200 to 400 set at 250, and a tooltip of 150 needed for level 4.
					int nextLevelXp = XPTable.instance.GetXP (level + 1);
					int previousLevelXp = 0;
					// At level 1 the bar starts at 0 instead of at a table value.
					if (level >= 2) {
						previousLevelXp = XPTable.instance.GetXP (level);
					}
					xpSlider.minValue = previousLevelXp;
					xpSlider.maxValue = nextLevelXp;
					xpSlider.value = xp;
					sliderText.text = "Level " + level;
					sliderTooltip.tooltipText = (nextLevelXp - xp) + " <sprite=3> needed for level " + (level + 1);
				}
			}

			if (heroDetail) {
				heroDetail.myHero = heroData;
				heroDetail.heroLevelOverride = fixedLevel;
			}

			if (heroDetail2) {
				heroDetail2.myHero = heroData;
				heroDetail2.heroLevelOverride = fixedLevel;
			}
		} else {
			xpGroup.SetActive (false);
		}

		if (showStats == true) {
			// Any nonzero fixedCards, including a negative one, replaces the army size.
			if (fixedCards != 0) {
				armyText.text = fixedCards.ToString ();
			} else {
				armyText.text = heroData.armySize.ToString ();
			}
			
			// With an override, health comes from GetHealthAtLevel rather than maxHealth.
			if (fixedLevel > 0) {
				healthText.text = heroData.GetHealthAtLevel (fixedLevel).ToString ();
			} else {
				healthText.text = heroData.maxHealth.ToString ();
			}
		} else {
			armyGroup.SetActive (false);
			healthGroup.SetActive (false);
		}
	}

	public void ShowHeroDetail ()
	{
		
	}
}
