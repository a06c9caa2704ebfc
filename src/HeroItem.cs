/*
 * Configures a hero list entry and routes its buttons. In HERO mode Configure picks which of the
 * select, buy and refund buttons show from the hero's unlock state and unlock type, and highlights
 * the selected hero; DRAFT mode sets only the name, title, beta marker and portrait. Select and
 * info clicks go to HeroSceneManager when it exists, otherwise to the draft picker or a popup. A
 * confirmed refund returns gems, swaps the hero out of every slot and saves.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HeroItem : MonoBehaviour
{
	public enum Modes
	{
		HERO,
		DRAFT
	}

	public HeroItem.Modes mode;

	public HeroData heroData;
	public HeroPortrait heroPortrait;
	public Sprite highlightTexture;
	public Sprite defaultTexture;
	public Image backgroundImage;
	public TextMeshProUGUI heroName;
	public TextMeshProUGUI heroTitle;
	public TextMeshProUGUI unlockCost;
	public TextMeshProUGUI starsText;
	public SimpleButton buyButton;
	public SimpleButton selectButton;
	public GameObject unlockParticle;
	public SimpleButton refundButton;
	public GameObject betaMarker;

	public void Configure ()
	{
		heroName.text = heroData.displayName;
		heroTitle.text = heroData.heroTitle;

		if (mode == Modes.HERO) {
			starsText.gameObject.SetActive (false);
			
			// An unlocked hero that has been refunded counts as locked again and falls through to
			// the unlock-type display.
			if (heroData.unlocked == true && heroData.refunded == false) {
				selectButton.gameObject.SetActive (true);
				buyButton.gameObject.SetActive (false);
				unlockCost.text = string.Empty;
			} else {
				switch (heroData.unlockType) {
				case HeroData.unlockTypes.CROWNS:
					starsText.gameObject.SetActive (true);
					starsText.text = "Unlocked by reaching <color=purple>" + heroData.unlockCost + "</color> <sprite=9> in the <color=purple>arena</color>";
					buyButton.gameObject.SetActive (false);
					selectButton.gameObject.SetActive (false);
					unlockCost.gameObject.SetActive (false);
					heroPortrait.showLevel = true;
					break;
				case HeroData.unlockTypes.GEMS:
					heroPortrait.showLevel = true;
					selectButton.gameObject.SetActive (false);
					buyButton.gameObject.SetActive (true);

					// When the player holds any free premium hero, the gem cost is replaced by a
					// free-unlock label.
					if ((int)Player.instance.freePremiumHero > 0) {
						unlockCost.text = "Unlock for free!";
					} else {
						unlockCost.text = "Unlock for " + heroData.unlockCost + " <sprite=4>";
					}

					break;
				case HeroData.unlockTypes.STARS:
					starsText.gameObject.SetActive (true);
					starsText.text = "Unlocked by reaching <color=green>" + heroData.unlockCost + "</color> <sprite=10> in the <color=green>campaign</color>";
					buyButton.gameObject.SetActive (false);
					selectButton.gameObject.SetActive (false);
					unlockCost.gameObject.SetActive (false);
					heroPortrait.showLevel = true;
					break;
				// SPECIAL leaves the buttons and texts as the prefab or an earlier Configure left
				// them.
				case HeroData.unlockTypes.SPECIAL:
					break;
				}
			}

			if (heroData.refundable == true && heroData.unlocked == true && heroData.refunded == false) {
				refundButton.gameObject.SetActive (true);
			} else {
				refundButton.gameObject.SetActive (false);
			}
			
			if (Player.instance.selectedHero == heroData) {
				backgroundImage.sprite = highlightTexture;
			} else {
				backgroundImage.sprite = defaultTexture;
			}
		}

		if (betaMarker) {
			if (heroData.beta == true) {
				betaMarker.SetActive (true);
			} else {
				betaMarker.SetActive (false);
			}
		}
		
		heroPortrait.heroData = heroData;
		heroPortrait.Configure ();
		heroPortrait.gameObject.SetActive (true);
	}

	public void GetInfo ()
	{
		if (HeroSceneManager.instance) {
			HeroSceneManager.instance.GetInfo (this);
		} else {
			// Outside the heroes scene the detail opens through the popup, passing 20 as its
			// second argument.
			NotifyPopup.instance.ShowHeroDetail (heroData, 20);
		}
	}

	public void SelectHero ()
	{
		if (HeroSceneManager.instance) {
			HeroSceneManager.instance.SelectHero (this);
		} else if (DraftPickerDialog.instance) {
			DraftPickerDialog.instance.SelectHero (this);
		}
	}

	public void BuyHero ()
	{
		HeroSceneManager.instance.BuyHero (this);
	}

	public void RefundButton ()
	{
		if (heroData.refundable == true && heroData.unlocked == true) {
			// The confirmation is given this object and the name RefundYes, which is the handler
			// below.
			NotifyPopup.instance.ShowConfirmation (
				"Request Refund",
				"Refund the purchase price for <color=white>" + heroData.displayName + "</color>? Hero will be locked if you choose this option.",
				gameObject,
				"RefundYes",
				string.Empty);
		}
	}

	public void RefundYes ()
	{
		// Clearing refundable stops a second refund, and refunded keeps Configure treating the
		// hero as locked.
		heroData.refunded = true;
		heroData.refundable = false;

		Player.instance.gems += 150;
		HeroData defaultHero = HeroManager.instance.GetDefaultHero ();

		//in case the refunded hero is selected in a team just replace with default
		for (int i = 0; i < Player.instance.heroSlots.Count; i++) {
			if (Player.instance.heroSlots [i] == heroData) {
				Player.instance.heroSlots [i] = defaultHero;
			}
		}

		//in case it's the selected player hero
		if (Player.instance.selectedHero == heroData) {
			Player.instance.selectedHero = defaultHero;
		}

		HeroSceneManager.instance.Refresh ();
		// Saves right away so the gem grant and the slot changes are stored together.
		PlayerSaveManager.instance.SaveImmediately (false);
	}
}
