/*
 * A developer menu of shortcuts that grant currency, cards, chests and treasures, unlock missions
 * and heroes, reset progress or quit. It is shown above a modal block in the same way as the other
 * dialogs. Most actions call Player.IncrementCheatAdminCatches after they change state. Actions
 * that affect the treasure or collection screens refresh them only when those screens' managers
 * exist.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class DevOptions : MonoBehaviour {

	public void Show () {
		GameCanvas.instance.ShowModalBlock ();
		GetComponent<PanelHideShow> ().Show ();
		ModalBlock.instance.transform.SetAsLastSibling ();
		transform.SetAsLastSibling ();
	}

	public void CloseMenu () {
		ModalBlock.instance.Hide ();
		GetComponent<PanelHideShow> ().Hide ();
	}

	public void QuitGame () {
		ServerManager.instance.SaveAndQuit ();
	}

	public void ResetMissions () {
		MissionManager.instance.ResetMissions ();
		Player.instance.IncrementCheatAdminCatches();
	}

	public void ResetGame () {
		MyUtils.Log ("Wiping player prefs");
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.Save ();
		Player.instance.IncrementCheatAdminCatches();
	}

	public void GiveAllCards () {
		Collection.instance.GetAllCards (10);
		// Only an empty deck is filled, with maxArmy random picks from all card data; each pick is
		// independent, so the same card can be picked more than once.
		if (Player.instance.deck.cards.Count == 0) {
			Deck newDeck = Player.instance.deck;
			List<CardData> AvailableCards = Factory.instance.cardDatas;
			for (int i = 0; i < Player.instance.maxArmy; i++) {
				// The integer overload of Random.Range leaves out its upper bound, so the index
				// always falls inside the list.
				int cardIndex = UnityEngine.Random.Range (0, AvailableCards.Count);
				newDeck.Add (AvailableCards [cardIndex]);
			}
		}
		// The viewers are refreshed only when the collection screen is loaded.
		if (CollectionViewer.instance) {
			CollectionViewer.instance.DelayedRefreshAll(0);
			DeckViewer.instance.LoadDeck();
		}
		Player.instance.IncrementCheatAdminCatches();
	}

	public void MakeRich () {
		Player.instance.gold += 10000;
		Player.instance.gems += 1000;
		Player.instance.IncrementCheatAdminCatches();
	}

	public void GiveTreasures () {
		TreasureManager.instance.GiveAllTreasures ();
		Player.instance.IncrementCheatAdminCatches();
		if (TreasureSceneManager.instance) {
			TreasureSceneManager.instance.Refresh ();
		}
	}

	public void GiveEquipment () {
		EquipmentManager.instance.GiveAllEquipment ();
	}

	public void LevelHero () {
		int level = Player.instance.selectedHero.level;
		// XP is set to the amount XPTable gives for the next level; for example, a level 4 hero
		// gets the XP for level 5.
		int newXP = XPTable.instance.GetXP (level + 1);
		MyUtils.Log ("Hero is now level " + newXP);
		Player.instance.selectedHero.xp = newXP;
		Player.instance.IncrementCheatAdminCatches();
	}

	public void UnlockMissions () {
		MissionManager.instance.UnlockMissions ();
		Player.instance.IncrementCheatAdminCatches();
	}

	public void UnlockHeroes () {
		HeroManager.instance.UnlockAllHeroes ();
		Player.instance.IncrementCheatAdminCatches();
	}

	public void GiveChests () {
		// Existing chests are cleared first, then each unlocked chest spot gets a random chest.
		Player.instance.ClearChests ();
		for (int i = 0; i < (int)Player.instance.chestSpotsUnlocked; i++) {
			Player.instance.currentChests [i] = Factory.GetRandomChest ();
		}
		Player.instance.IncrementCheatAdminCatches();
		if (TreasureSceneManager.instance) {
			TreasureSceneManager.instance.Refresh ();
		}
	}

	public void ClearItemPurchases () {
		SpecialPurchaseManager.instance.DebugClearItemPurchases ();
	}
} // end class
