/*
 * One entry in the crew reward shop. Configure shows the card as locked or buyable, depending on
 * whether the crew's skulls reach the card's requirement, and for a buyable card sets honor and
 * gem prices by rarity. BuyButton checks the player's gems and crew honor against those prices and
 * asks for confirmation. BuyYes then deducts both currencies, adds one copy of the card and saves.
 */
using UnityEngine;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class CrewRewardItem : MonoBehaviour {
	public CardSpot cardSpot;
	public GameObject lockedGroup;
	public TextMeshProUGUI unlockText, costText;
	public SimpleButton buyButton;
	public CardData rewardCard;

	/// <summary>
	/// Set only in the unlocked branch of Configure, so both costs stay zero for a locked card.
	/// </summary>
	int gemCost;
	int honorCost;

	Card cardObj;

	public void Configure (CardData card) {
		rewardCard = card;

		// If the card, the scene manager or the crew is missing, nothing is changed and the item
		// keeps its prefab state.
		if (rewardCard && CrewSceneManager.instance && CrewSceneManager.instance.myCrew) {
			int myCrewSkulls = CrewSceneManager.instance.myCrew.skulls;
			// For example, a crew with 120 skulls and a card that requires 150 takes the locked
			// branch.
			if (myCrewSkulls >= rewardCard.skullRequirement) { // unlocked
				lockedGroup.SetActive (false);
				cardSpot.gameObject.SetActive (true);
				unlockText.gameObject.SetActive (false);
				costText.gameObject.SetActive (true);
				buyButton.gameObject.SetActive (true);

				// Any rarity other than these three keeps whatever costs were already set, zero on
				// the first Configure.
				switch (card.rarity) { 
					case CardData.cardRarities.UNCOMMON:
						gemCost = @global.crewUncommonGemCost;
						honorCost = @global.crewUncommonHonorCost;
						break;
					case CardData.cardRarities.RARE:
						gemCost = @global.crewRareGemCost;
						honorCost = @global.crewRareHonorCost;
						break;
					case CardData.cardRarities.ULTRARARE:
						gemCost = @global.crewEpicGemCost;
						honorCost = @global.crewEpicHonorCost;
						break;
				} // end switch
				costText.text = "cost: " + honorCost + " <sprite=1> + " + gemCost + " <sprite=4>";

				cardObj = Factory.MakeCard(card);
				cardObj.transform.SetParent (this.transform);

				cardObj.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
				cardObj.ConfigureAll ();
				cardSpot.add (cardObj);
			} else { // locked
				cardSpot.gameObject.SetActive (false);
				lockedGroup.SetActive (true);
				unlockText.gameObject.SetActive (true);
				unlockText.text = "unlocks at\n" + rewardCard.skullRequirement + " <sprite=5>";
				buyButton.gameObject.SetActive (false);
				costText.gameObject.SetActive (false);
			}
		}
	} // end Configure()

	public void BuyButton () {
		// Gems are checked before honor, so a player short of both sees only the gem prompt.
		if (Player.instance.gems < gemCost) {
			NotifyPopup.instance.ShowNavigate ("Need more gems!", "You do not have enough <sprite=4> to purchase this card.\nGet more <sprite=4> now?", "getGems");
		} else if (Player.instance.crewHonor < honorCost) {
			NotifyPopup.instance.Show ("You do not have enough <sprite=1> to purchase this card. Participate in more crew battles to earn <sprite=1>!");
		} else {
			// BuyYes is passed by name as a string, so renaming that method would break the link
			// from this confirmation.
			NotifyPopup.instance.ShowConfirmation ("Purchase card?", "Purchase the <color=white>" + rewardCard.displayName + "</color>\nfor " + honorCost + " <sprite=1> + " + gemCost + " <sprite=4>?", this.gameObject, "BuyYes");
		}
	} // end BuyButton()

	public void BuyYes () {
		Player.instance.gems -= gemCost;
		Player.instance.crewHonor -= (ObscuredInt)honorCost;
		CrewSceneManager.instance.UpdateCrewHonor ();
		Player.instance.collection.Add (rewardCard.cardName, 1, true);
		NotifyPopup.instance.Show ("<color=white>" + rewardCard.displayName + "</color> has been added to your collection.");
		// The save runs right after the currencies are deducted and the card is added, so all
		// these changes are stored together.
		PlayerSaveManager.instance.SaveImmediately ();
	}

} // end class
