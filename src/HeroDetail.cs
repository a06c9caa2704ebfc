/*
 * Fills a hero detail panel from a fresh hero copy built by HeroManager. Show opens the panel,
 * replaces any earlier copy, applies a level override and calls Configure, which writes stats,
 * lists abilities with staggered fade-ins and sets faction info. Close calls SpeedControl.Resume
 * when one exists, destroys the copy and hides the panel.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class HeroDetail : MonoBehaviour
{
	public static HeroDetail instance;

	public HeroPortrait heroPortrait;
	public TextMeshProUGUI heroName;
	public TextMeshProUGUI heroTitle;
	public TextMeshProUGUI hpInfo;
	public TextMeshProUGUI armyInfo;
	public ItemListManager itemList;
	public TextMeshProUGUI heroDescription;
	public HeroAbilityGroup heroAbilityGroupPrefab;
	public RaceIcon raceIcon;
	public TextMeshProUGUI factionText;
	public Typewriter typeWriter;

	HeroData heroData;
	int levelOverride;
	bool showAllLevels;

	void Awake ()
	{
		instance = this;
	}

	public void Show (HeroData hero, int heroLevelOverride)
	{
		GetComponent <PanelHideShow> ().ShowAll ();
		
		// In the heroes scene every ability not yet removed is listed with its unlock level,
		// including ones still locked.
		if (MyUtils.GetCurrentSceneName () == "heroes") {
			showAllLevels = true;
		} else {
			showAllLevels = false;
		}

		//destroy the current one if there
		if (heroData) {
			Destroy (heroData.gameObject);
		}

		// The copy is parented under this panel, and the next Show or Close destroys it.
		heroData = HeroManager.instance.MakeHero (hero.heroName);
		heroData.transform.SetParent (transform);

		// An override of zero or less falls back to the passed hero's own level.
		if (heroLevelOverride > 0) {
			heroData.level = heroLevelOverride;
		} else {
			heroData.level = hero.level;
		}

		Configure ();
	}

	public void Configure ()
	{
		heroPortrait.heroData = heroData;
		heroPortrait.Configure ();
		heroName.text = heroData.displayName;
		heroTitle.text = heroData.heroTitle;
		
		// At max level only the current values are shown, without the per-level upgrade text.
		if (heroData.level == XPTable.instance.maxLevel) {
			hpInfo.text = "<color=white>" + heroData.maxHealth + " <sprite=7>";
			armyInfo.text = "<color=white>" + heroData.armySize + " <sprite=0>";
		} else {
			hpInfo.text = "<color=white>" + heroData.maxHealth + " <sprite=7> +" + heroData.healthUpgrade + " <sprite=7></color> every ";
			if (heroData.healthUpgradeLevels == 1) {
				hpInfo.text += "level";
			} else {
				hpInfo.text += "<color=white>" + heroData.healthUpgradeLevels + "</color> levels";
			}
			
			armyInfo.text = "<color=white>" + heroData.armySize + " <sprite=0> +" + heroData.armyUpgrade + " <sprite=0></color> every ";
			if (heroData.armyUpgradeLevels == 1) {
				armyInfo.text += "level";
			} else {
				armyInfo.text += "<color=white>" + heroData.armyUpgradeLevels + "</color> levels";
			}
		}
		
		itemList.ClearItems ();
		List <Special> specials = heroData.heroSpecialPrefabs;

		int heroLevel = heroData.level;
		float delay = 0;
		
		for (int i = 0; i < specials.Count; i++) {
			// Indexes unlockLevels and removeLevels by ability position, so each needs at least as
			// many entries as heroSpecialPrefabs. Example: level 5 with unlock 8 and remove 10 is
			// listed only when showAllLevels is true, as "Level 8: ...".
			if ((showAllLevels == true && heroLevel < heroData.removeLevels [i]) || ((heroLevel >= heroData.unlockLevels [i]) && heroLevel < heroData.removeLevels [i])) {
				HeroAbilityGroup abilityGroup = Instantiate (heroAbilityGroupPrefab);
				abilityGroup.abilityDescription.text = specials [i].description;
			
				if (showAllLevels == true) {
					abilityGroup.abilityName.text = "Level " + heroData.unlockLevels [i] + ": <color=white>" + specials [i].specialName + "</color>";
				} else {
					abilityGroup.abilityName.text = "<color=white>" + specials [i].specialName + "</color>";
				}
			
				itemList.AddItem (abilityGroup.gameObject, 0, 0);

				// Greys out a listed ability the hero lacks at this level by hiding its
				// background; in the example above, 5 < 8 hides it.
				if (heroLevel < heroData.unlockLevels [i] || heroLevel >= heroData.removeLevels [i]) {
					abilityGroup.background.gameObject.SetActive (false);
				}

				FadeInOnEnable fade = abilityGroup.GetComponent <FadeInOnEnable> ();
				// Only listed abilities advance delay, so the third row shown fades in at 0.3 + 2
				// * 0.1 = 0.5 seconds.
				fade.startDelay = 0.3f + ((float)delay * 0.1f);
				delay++;
			}
		}

		itemList.ScrollToBeginning (false);

		if (heroData.heroDescription != null) {
			heroDescription.text = heroData.heroDescription;
		} else {
			heroDescription.text = string.Empty;
		}

		typeWriter.Reset ();

		raceIcon.race = heroData.heroRace;
		raceIcon.Configure ();
		// The race value doubles as an index into cardColorNames.
		factionText.text = "Faction: <color=white>" + CardData.cardColorNames [(int)heroData.heroRace] + "</color>";
	}

	public void Close ()
	{
		if (SpeedControl.instance) {
			SpeedControl.instance.Resume (false);
		}
		Destroy (heroData.gameObject);
		GetComponent <PanelHideShow> ().HideAll ();
	}
}
