/*
 * Shows the selected hero's level-up results. It sets the icon sprites and texts, with the level
 * derived from the hero's xp through XPTable. It then adds up to three LevelUpStat rows to an
 * ItemListManager, in the order health, army, new ability, each only when gained. Closing hides
 * the panel and tells GamePlayer if one exists, otherwise it hides ModalBlock.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelUpPopup : MonoBehaviour {
	public Image heroFG; //icon fg
	public Image heroBG; //icon bg
	public TMPro.TextMeshProUGUI titleText; //name
	public TMPro.TextMeshProUGUI levelText; //level
	public LevelUpStat levelUpStatPrefab; 
	public ItemListManager itemList;

	public void Show() {
		GetComponent<PanelHideShow> ().ShowAll ();
		HeroData hero = Player.instance.selectedHero;
		titleText.text = hero.displayName + " has reached";
		heroBG.sprite = hero.heroBG;
		heroFG.sprite = hero.heroFG;
		int health = hero.GetHealthBonus();
		int army = hero.GetArmyBonus();
		string ability = hero.AbilityGained();
		int newLevel = XPTable.instance.GetLevel(hero.xp);
		levelText.text = hero.displayName + " has reached level " + newLevel + "!";
		// Removes the rows left from a previous Show.
		itemList.ClearItems ();
		//item list used for layout choices only
		if (health > 0) {			
			LevelUpStat item = Instantiate (levelUpStatPrefab) as LevelUpStat;
			item.statType = LevelUpStat.statTypes.HEALTH;
			item.description = "<color=white>+" + health + "</color> <sprite=7> Health (now <color=white>" + hero.maxHealth + "</color>)";
			item.tooltip = "Represents how much damage the hero can take before a battle is lost";
			item.Configure ();
			itemList.AddItem (item.gameObject);
		}
		if (army > 0) {
			LevelUpStat item = Instantiate (levelUpStatPrefab) as LevelUpStat;
			item.statType = LevelUpStat.statTypes.ARMY;
			item.description = "<color=white>+" + army + "</color> <sprite=0> Army (now <color=white>" + hero.armySize + "</color>)";
			item.tooltip = "The number of units or spells you can add to your army";
			item.Configure ();
			itemList.AddItem (item.gameObject);
		}
		// An empty ability string means no new ability at this level.
		if (ability != string.Empty) {
			LevelUpStat item = Instantiate (levelUpStatPrefab) as LevelUpStat;
			item.statType = LevelUpStat.statTypes.SKILL;
			item.description = "New Ability: <color=white>" + ability + "</color>";
			item.tooltip = hero.AbilitySpecialsText(0);
			item.Configure ();
			itemList.AddItem (item.gameObject);
		}
	}

	public void CloseDialog() {
		GetComponent<PanelHideShow> ().Hide ();
		if (GamePlayer.instance)
			GamePlayer.instance.LevelUpDialogClosed ();
		else
			ModalBlock.instance.Hide ();
	}
}
