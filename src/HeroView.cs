/*
 * Shows the selected hero's portrait, name, army size and health, adding modifiers from the two
 * equipment buttons of the current deck. Start registers the instance and configures once.
 * Configure runs UpdateEquipmentIcons first so the buttons hold the deck's equipment before their
 * modifiers are summed.
 */
using UnityEngine;
using TMPro;

public class HeroView : MonoBehaviour
{
	public static HeroView instance;

	public TextMeshProUGUI heroName;
	public TextMeshProUGUI armySize;
	public TextMeshProUGUI heroHP;
	public HeroPortrait heroPortrait;
	public EquipmentButton eq1;
	public EquipmentButton eq2;

	void Start ()
	{
		instance = this;
		Configure ();
	}

	public void Configure ()
	{
		HeroData hero = Player.instance.selectedHero;

		if (hero) {
			UpdateEquipmentIcons ();
			int armyMod = 0;
			int healthMod = 0;

			if (eq1 && eq1.myEquipment) {
				armyMod += eq1.myEquipment.armyMod;
				healthMod += eq1.myEquipment.healthMod;
			}
			
			if (eq2 && eq2.myEquipment) {
				armyMod += eq2.myEquipment.armyMod;
				healthMod += eq2.myEquipment.healthMod;
			}

			heroPortrait.heroData = hero;
			heroPortrait.Configure ();
			heroName.text = hero.displayName;

			// Only a positive total is added and shown in green; a total of zero or below shows
			// the base value. Example: army 10 with mods 2 and 1 shows 13 in green.
			if (armyMod > 0) {
				armySize.text = "<color=green>" + (hero.armySize + armyMod) + "</color>";
			} else {
				armySize.text = hero.armySize.ToString ();
			}

			if (healthMod > 0) {
				heroHP.text = "<color=green>" + (hero.maxHealth + healthMod) + "</color>";
			} else {
				heroHP.text = hero.maxHealth.ToString ();
			}
		}
	}

	public void ViewHeroes ()
	{
		LevelManager.instance.LoadLevelFade ("heroes");
	}

	public void UpdateEquipmentIcons ()
	{
		if (@global.equipmentEnabled == true) {
			// Skips the update when the selected deck index is out of range or the slot is empty.
			if (eq1 && Player.instance.deckSlots.Count > Player.instance.selectedDeck) {
				Deck curDeck = Player.instance.deckSlots [Player.instance.selectedDeck];

				if (curDeck) {
					eq1.myEquipment = curDeck.eq1;
					eq1.Configure ();
					eq2.myEquipment = curDeck.eq2;
					eq2.Configure ();
				}
			}
		} else {
			eq1.gameObject.SetActive (false);
			eq2.gameObject.SetActive (false);
		}
	}
}
