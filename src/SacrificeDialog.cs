/*
 * Lets the player trade copies of one card for currency or hero XP. Show fills the dialog for a
 * card, resets the count to zero and caps it at the number of copies the collection viewer
 * reports. IncrementCount and DecrementCount keep the count within that range, and every change
 * goes through UpdateValues, which recomputes goldReward, xpReward and the button states.
 * SacrificeGold and SacrificeXP pay out those cached rewards, remove the cards, save and close, so
 * they rely on UpdateValues having run after the last count change.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class SacrificeDialog : MonoBehaviour
{
	/// <summary>
	/// These tables are indexed by the card's rarity cast to int, so rarity must map to 0 through
	/// 4. Each value is paid per card sacrificed.
	/// </summary>
	public static ObscuredInt[] xpValues = new ObscuredInt[5]{150, 500, 1500, 3000, 15000};
	public static ObscuredInt[] goldValues = new ObscuredInt[5]{50, 200, 400, 800, 5000};
	/// <summary>
	/// Cards listed in refundableCards use this table instead of goldValues. For each rarity,
	/// refundGems says whether the refund is paid in gems rather than gold.
	/// </summary>
	public static ObscuredInt[] refundValues = new ObscuredInt[5]{350, 750, 12, 45, 250};
	public static ObscuredBool[] refundGems = new ObscuredBool[5]{false, false, true, true, true};
	public CardData[] refundableCards;
	public TextMeshProUGUI totalCardCount;
	public TextMeshProUGUI sacrificeCardCount;
	public TextMeshProUGUI goldRewardText;
	public TextMeshProUGUI xpRewardText;
	public CardSpot cardSpot;
	public SimpleButton goldButton;
	public SimpleButton xpButton;
	public CardData cardData;
	private int numToSacrifice;
	private int maxSacrifice;
	private int goldReward;
	private int xpReward;
	private Card card;
	private ObscuredBool refundable = false;

	public void Show (CardData cd)
	{
		cardData = cd;
		GameCanvas.instance.ShowModalBlock();
		ModalBlock.instance.transform.SetAsLastSibling();
		GetComponent<PanelHideShow>().Show();
		transform.SetAsLastSibling();
		numToSacrifice = 0;
		maxSacrifice = CollectionViewer.instance.GetCurrentCardCount(cd.cardName);
		totalCardCount.text = maxSacrifice+" cards available";
		sacrificeCardCount.text = "0";
		// A card left from an earlier Show is destroyed, so only one preview card sits in the
		// spot.
		if(card != null)
		{
			Destroy(card.gameObject);
		}
		card = Factory.MakeCard(cd, true);
		card.transform.SetParent(transform);

		card.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
		card.cardConfigurator.ConfigureAll(card.cardData);

		card.transform.localScale = cardSpot.transform.localScale;
		card.transform.position = cardSpot.transform.position;
		cardSpot.add(card, false);

		// The card counts as refundable only when a card with the same cardName is listed in
		// refundableCards.
		refundable = false;
		for(int i=0; i<refundableCards.Length; ++i)
		{
			if(refundableCards[i].cardName == cd.cardName)
			{
				refundable = true;
				break;
			}
		}
		UpdateValues();
	}


	public void IncrementCount()
	{
		++numToSacrifice;
		if(numToSacrifice > maxSacrifice)
		{
			numToSacrifice = maxSacrifice;
		}
		UpdateValues();
	}

	public void DecrementCount ()
	{
		--numToSacrifice;
		if(numToSacrifice < 0)
		{
			numToSacrifice = 0;
		}
		UpdateValues();
	}

	private void UpdateValues ()
	{
		// Example: a non-refundable card at rarity index 1 with 3 chosen gives 200*3 = 600 gold
		// and 500*3 = 1500 XP. A refundable card at index 2 gives 12*3 = 36, paid in gems because
		// refundGems[2] is true.
		int index = (int)cardData.rarity;
		bool iAmGems = false;
		if(refundable)
		{
			iAmGems = refundGems[index];
			goldReward = (int)refundValues[index] * numToSacrifice;
		}
		else{
			goldReward = (int)goldValues[index] * numToSacrifice;
		}
		xpReward = (int)xpValues[index] * numToSacrifice;

		// Only the sprite tag differs between the gem label and the gold label.
		if(iAmGems)
		{
			goldRewardText.text = "Exchange for <color=white>"+goldReward+"</color> <sprite=4>";
		}
		else{
			goldRewardText.text = "Exchange for <color=white>"+goldReward+"</color> <sprite=2>";
		}
		xpRewardText.text = "Exchange for <color=white>"+xpReward+"</color> <sprite=3>";

		// A reward of zero, as with a count of zero, disables the matching button, so nothing can
		// be exchanged for no cards.
		if(goldReward == 0)
		{
			goldButton.Disable();
		}else
		{
			goldButton.Enable();
		}
		if(xpReward == 0)
		{
			xpButton.Disable();
		}
		else
		{
			xpButton.Enable();
		}
		sacrificeCardCount.text = numToSacrifice.ToString();
	}

	public void SacrificeGold ()
	{
		int index = (int)cardData.rarity;
		bool iAmGems = false;
		if(refundable)
		{
			iAmGems = refundGems[index];
		}
		// Gem payouts skip the sacrifice metric. Gold is written to metrics and added to both the
		// gold total and the gold-from-sacrifices total.
		if(iAmGems)
		{
			Player.instance.gemsFromRefunds += goldReward;
			Player.instance.gems += goldReward;
		}else{
			MetricsManager.Write(MetricsManager.StatType.SACRIFICE_GOLD, goldReward);
			Player.instance.goldFromSacs += goldReward;
			Player.instance.gold += goldReward;
		}
		// Decks are revalidated after the removal because they may still hold the removed cards.
		// The save is then written before the delayed viewer refresh.
		Player.instance.collection.Remove(cardData.cardName, numToSacrifice);
		Player.instance.ValidateDecks();
		PlayerSaveManager.instance.SaveImmediately(false);
		CollectionViewer.instance.DelayedRefreshAll(1.0f);
		CloseDialog();
		if(iAmGems)
		{
			NotifyPopup.instance.Show("You have recieved <color=white>"+goldReward+"</color> <sprite=4> in exchange for <color=white>"+numToSacrifice+" "+cardData.displayName+"</color> cards.", null, null);
		}else{
			NotifyPopup.instance.Show("You have recieved <color=white>"+goldReward+"</color> <sprite=2> in exchange for <color=white>"+numToSacrifice+" "+cardData.displayName+"</color> cards.", null, null);
		}
	}

	public void SacrificeXP ()
	{
		MetricsManager.Write(MetricsManager.StatType.SACRIFICE_XP, xpReward);

		Player.instance.collection.Remove(cardData.cardName, numToSacrifice);
		Player.instance.xpFromSacs += xpReward;
		CollectionViewer.instance.DelayedRefreshAll(1.0f);
		
		int startLevel = Player.instance.selectedHero.level;
		int startXP = Player.instance.selectedHero.xp;
		// The new level is looked up from the XP total before it is added. Each level gained pays
		// 2 gems, so going from level 3 to level 5 gives 4.
		int finalLevel = XPTable.instance.GetLevel(startXP + xpReward);
		Player.instance.selectedHero.xp += xpReward;
		CloseDialog();

		if(finalLevel > startLevel)
		{
			Player.instance.gems += (2*(finalLevel-startLevel));
			Player.instance.totalGemsEarned += (2*(finalLevel-startLevel));
			NotifyPopup.instance.ShowLevelUp();
		}else{
			NotifyPopup.instance.Show("<color=purple>"+Player.instance.selectedHero.displayName+"</color> has gained <color=purple>"+xpReward+"</color> <sprite=3>!", null, null);
		}

		HeroView.instance.Configure();
		Player.instance.ValidateDecks();
		PlayerSaveManager.instance.SaveImmediately(false);
	}

	public void CloseDialog()
	{
		ModalBlock.instance.Hide();
		GetComponent<PanelHideShow>().Hide();
	}
}
