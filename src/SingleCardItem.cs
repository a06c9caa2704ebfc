/*
 * Builds a store card inside mySpot from cardToShow. It shows the gem price when that is positive,
 * otherwise the gold price, and titles the card with its rarity color and name. When bought, it
 * hands itself to the card store.
 */
using UnityEngine;
using TMPro;

public class SingleCardItem : MonoBehaviour {

	public CardData cardToShow;
	public int gemPrice;
	public int goldPrice;

	public CardSpot mySpot;

	Card myCard;

	public TextMeshProUGUI priceText;
	public TextMeshProUGUI titleText;

	public int cardIndex;

	public void Configure() {
		myCard = Factory.MakeCard(cardToShow, false);
		myCard.transform.SetParent(mySpot.transform, false);

		if (gemPrice > 0) {
			priceText.text = gemPrice + " <sprite=4>";
		}
		else {
			priceText.text = goldPrice + " <sprite=2>";
		}

		string rarityColor = CardData.rarityColors[(int)cardToShow.rarity];
		// Each rarityColors entry is prefixed directly to the name, then closed with the color end
		// tag here.
		titleText.text = rarityColor + CardData.rarityNames[(int)cardToShow.rarity] + "</color>";

		myCard.cardConfigurator.displayMode = CardConfigurator.displayModes.STORE;
		myCard.ConfigureAll();
	}

	public void BuyButton() {
		CardStoreManager.instance.BuyButtonPressed(this);
	}

	public void OnDestroy() {
		if (myCard) {
			// Runs only when Configure has already created a card.
			Destroy(myCard);
		}
	}
}
