/*
 * Lets the player choose which owned equipment fills one of the two equipment slots of the
 * selected deck, and sell equipment. Show stores the slot and calls Refresh. Refresh makes one
 * chooser cell per owned copy, sorts the cells by rarity, then lets every deck slot claim a free
 * copy, clearing deck entries that find none. Selecting a cell fills in the details and sets the
 * buttons. The equip, remove and sell handlers then act on selectedChooser and update both the
 * deck slot entry and the live deck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class EquipmentDialog : MonoBehaviour
{
	public ItemListManager itemList;

	public EquipmentChooser eqChooserPrefab;

	public static EquipmentDialog instance;

	private EquipmentChooser selectedChooser;

	public TMPro.TextMeshProUGUI equipmentTitle;

	public TMPro.TextMeshProUGUI equipmentStatus;

	public TMPro.TextMeshProUGUI equipmentDescription;

	public TMPro.TextMeshProUGUI errorText;

	public TMPro.TextMeshProUGUI centerText;

	public SimpleButton equipButton;

	public SimpleButton sellButton;

	private bool selectedItemChanged;

	/// <summary>
	/// Maps an inventory key to the cells for its copies, so RegisterEquipped can hand each deck
	/// slot one copy that is not yet claimed.
	/// </summary>
	private Dictionary<String, List<EquipmentChooser>> equippedDic;


	/// <summary>
	/// A value of 1 edits the deck's eq1; any other value edits eq2.
	/// </summary>
	private int slotNum;

	/// <summary>
	/// Hotkeys disabled here are re-enabled only in Close.
	/// </summary>
	public void Show (int slot)
	{
		instance = this;
		slotNum = slot;
		selectedItemChanged = false;
		gameObject.SetActive(true);
		var panelHideShow = GetComponent<PanelHideShow>();
		if (panelHideShow)
			panelHideShow.ShowAll();
		HotkeyManager.instance.Disable();
		Refresh();
	}

	public void UpdateNews () {
		// check for news on all equipment
		for (int i=0;i<itemList.items.Count;i++) {
			if (itemList.items[i])
				itemList.items[i].GetComponent<EquipmentChooser>().CheckNew();
		}
	}

	public void Refresh () {

		itemList.ClearItems();
		selectedChooser = null;

		// build my equippedDic
		var myEquipment = EquipmentManager.instance.playerEquipment;
		equippedDic = new Dictionary<string, List<EquipmentChooser>>();
		// Cells are gathered here first so they can be ordered by rarity, highest first; the LINQ
		// sort is stable, so equal rarities keep inventory order.
		var theList = new List<EquipmentChooser>();

		// find equipment that is in my inventory
		foreach (KeyValuePair<ObscuredString, ObscuredInt> kvp in myEquipment)
		{
			// One cell per owned copy: a count of 3 gives three cells and three list entries under
			// that key, and keys GetData cannot resolve add nothing.
			for (int i=0;i<(int)kvp.Value;i++) {
				var myData = EquipmentManager.instance.GetData(kvp.Key);
				if (myData) {
					var chooser = Instantiate(eqChooserPrefab) as EquipmentChooser;
					chooser.equipment = myData;
					chooser.Configure();
					theList.Add(chooser);

					if (equippedDic.ContainsKey(kvp.Key)) {
						equippedDic[kvp.Key].Add(chooser);
					}
					else {
						equippedDic.Add(kvp.Key, new List<EquipmentChooser>());
						equippedDic[kvp.Key].Add(chooser);
					}
				}
			}

		}

		// sort inventory list by rarity
		theList = theList.OrderByDescending(o => (int)o.equipment.rarity).ToList();

		// add my chooser cells to item list
		for (int i=0;i<theList.Count;i++) {
			itemList.AddItem(theList[i].gameObject, 0, 0);
		}

		// Decks claim copies in index order. If two decks hold an item owned once, the
		// lower-numbered deck keeps it and the other deck's slot is set to null.
		for (int i=0;i<Player.instance.deckSlots.Count;i++) {
			var whichDeck = Player.instance.deckSlots[i];
			if (whichDeck) {
				if (whichDeck.eq1) {
					if (!RegisterEquipped(i, whichDeck.eq1, 1))
						whichDeck.eq1 = null;

				}
				if (whichDeck.eq2) {
					if (!RegisterEquipped(i, whichDeck.eq2, 2))
						whichDeck.eq2 = null;
				}
			}
		}

		// During a refresh only RegisterEquipped sets selectedChooser, when a copy sits in the
		// edited slot of the selected deck, so non-null means the button offers Remove.
		if (selectedChooser == null) {
			if (equipButton) {
				equipButton.buttonText.text = "Equip";
				equipButton.Disable();
			}

			equipmentTitle.text = string.Empty;
			equipmentStatus.text = string.Empty;
			equipmentDescription.text = string.Empty;

			if (centerText)
				centerText.gameObject.SetActive(true);

			if (sellButton) {
				sellButton.Disable();
			}
		}
		else {
			if (equipButton) {
				equipButton.buttonText.text = "Remove";
				equipButton.Enable();
			}
		}

		if (itemList.items.Count == 0) {
			errorText.text = "You currently do not have any equipment.";
		}
		else {
			errorText.text = string.Empty;
		}

		itemList.WaitAndReset();

	}


	/// <summary>
	/// Claims the first unclaimed copy for the given deck and slot and returns true. It returns
	/// false when the name has no entry or every copy is already claimed. The lookup uses
	/// eq.equipmentName, so it relies on inventory keys equal to that name. A copy claimed for the
	/// edited slot of the selected deck is pre-selected, except in the treasures scene.
	/// </summary>
	bool RegisterEquipped (int whichDeck, EquipmentData eq, int whichSlot) {
		var result = false;
		var deck = Player.instance.deckSlots[whichDeck];
		if (equippedDic.ContainsKey(eq.equipmentName)) {
			var list = equippedDic[eq.equipmentName];
			for (int i=0;i<list.Count;i++) {
				if (!list[i].isEquipped) {
					result = true;
					list[i].isEquipped = true;
					list[i].equippedByDeck = deck;
					list[i].deckID = whichDeck;
					list[i].whichSlot = whichSlot;
					list[i].Configure();

					if (whichDeck == Player.instance.selectedDeck && whichSlot == slotNum && MyUtils.GetCurrentSceneName() != "treasures") {
						EquipmentSelected(list[i]);
					}

					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// A copy on the current deck is removed from its slot (eq1 if it matches, otherwise eq2) in
	/// both the slot entry and the live deck. A copy on another deck first asks for confirmation,
	/// whose OK calls ConfirmEquip by name. A free copy is equipped directly.
	/// </summary>
	public void EquipButton () {

		if (selectedChooser) {

			if (selectedChooser.isEquipped) {

				if (selectedChooser.deckID == Player.instance.selectedDeck) {

					if (Player.instance.deckSlots[Player.instance.selectedDeck].eq1 == selectedChooser.equipment) {
						Player.instance.deckSlots[Player.instance.selectedDeck].eq1 = null;
						Player.instance.deck.eq1 = null;
					}
					else {
						Player.instance.deckSlots[Player.instance.selectedDeck].eq2 = null;
						Player.instance.deck.eq2 = null;
					}

					Close();

				}
				else {
					var heroName = Player.instance.heroSlots[selectedChooser.deckID].displayName;
					var verb = "is";
					// A display name ending in lowercase s takes "are" instead of "is"; army
					// numbers are shown one-based, so deckID 0 reads army #1.
					if (selectedChooser.equipment.displayName[selectedChooser.equipment.displayName.Length-1] == 's')
						verb = "are";

					NotifyPopup.instance.ShowConfirmation("Confirm Removal", "The <color=white>" + selectedChooser.equipment.displayName + "</color> " + verb + " equipped by <color=white>" + heroName + "</color> in army #" + (selectedChooser.deckID+1) + ". Remove equipment from <color=white>" + heroName + "</color>?", gameObject, "ConfirmEquip", string.Empty);

				}
			}
			else {
				ConfirmEquip();
			}

		}
	}

	/// <summary>
	/// Frees the copy from the deck that held it, using its recorded slot, then writes it to the
	/// edited slot of the selected deck and to the live deck in one chained assignment.
	/// </summary>
	public void ConfirmEquip () {

		if (selectedChooser.isEquipped) {
			if (selectedChooser.whichSlot == 1)
				selectedChooser.equippedByDeck.eq1 = null;
			else
				selectedChooser.equippedByDeck.eq2 = null;
		}

		if (slotNum == 1) {
			Player.instance.deck.eq1 = Player.instance.deckSlots[Player.instance.selectedDeck].eq1 = selectedChooser.equipment;
		}
		else {
			Player.instance.deck.eq2 = Player.instance.deckSlots[Player.instance.selectedDeck].eq2 = selectedChooser.equipment;
		}

		HeroView.instance.UpdateEquipmentIcons();

		Close();

	}

	/// <summary>
	/// Sell stays disabled while the question is open; SellNo enables it again, while SellYes
	/// leaves it off.
	/// </summary>
	public void SellButton () {

		var gemValue = selectedChooser.equipment.sellValue;
		NotifyPopup.instance.ShowConfirmation("Sell Equipment?", "Do you wish to sell the <color=white>" + selectedChooser.equipment.displayName + "</color> for <color=white>" + gemValue + "<sprite=4></color>?", gameObject, "SellYes", "SellNo");
		sellButton.Disable();

	}

	public void SellYes () {

		var gemValue = selectedChooser.equipment.sellValue;
		// add to total gems
		Player.instance.gems += gemValue;
		Player.instance.gemsFromItems += gemValue;

		// if the player was using this, need to clear it
		if (selectedChooser.isEquipped) {
			// The live deck is a separate reference, cleared only when this copy belongs to the
			// selected deck; the slot cleared is eq1 when that matches the equipment, otherwise
			// eq2.
			var myDeck = selectedChooser.equippedByDeck;
			var isLiveDeck = selectedChooser.deckID == Player.instance.selectedDeck;
			if (myDeck.eq1 == selectedChooser.equipment) {
				myDeck.eq1 = null;
				if (isLiveDeck)
					Player.instance.deck.eq1 = null;
			}
			else {
				myDeck.eq2 = null;
				if (isLiveDeck)
					Player.instance.deck.eq2 = null;
			}
		}

		// clear it from the manager
		EquipmentManager.instance.RemoveEquipment(selectedChooser.equipment);
		PlayerSaveManager.instance.SaveAtNextSceneChange();

		// if hero view is active, update the icons
		if (HeroView.instance) {
			HeroView.instance.UpdateEquipmentIcons();
		}

		Destroy(selectedChooser.gameObject);

		equipmentTitle.text = string.Empty;
		equipmentStatus.text = string.Empty;
		equipmentDescription.text = string.Empty;

		// The block and then this dialog are moved last among siblings so the dialog draws above
		// the block.
		if (MyUtils.GetCurrentSceneName() == "deck") {
			ModalBlock.instance.Show(true);
			ModalBlock.instance.transform.SetAsLastSibling();
			transform.SetAsLastSibling();
		}

	}

	public void SellNo () {
		if (MyUtils.GetCurrentSceneName() != "treasures") {
			ModalBlock.instance.Show(false);
			ModalBlock.instance.transform.SetAsLastSibling();
			transform.SetAsLastSibling();
		}
		sellButton.Enable();
	}

	public void CancelButton () {
		Close();
	}

	/// <summary>
	/// Also tells the deck viewer to reflect any equipment change before the panel hides.
	/// </summary>
	public void Close () {
		HotkeyManager.instance.Enable();
		DeckViewer.instance.EquipmentUpdated();
		GetComponent<PanelHideShow>().HideAll();
	}


	/// <summary>
	/// Texts and fades are rebuilt only when a different cell is chosen; the button states are set
	/// on every call, even for the same cell.
	/// </summary>
	public void EquipmentSelected (EquipmentChooser chooser) {

		if (centerText)
			centerText.gameObject.SetActive(false);

		if (selectedChooser != chooser) {
			if (selectedChooser)
				selectedChooser.UnSelect();
			chooser.Select();
			selectedChooser = chooser;
			equipmentTitle.text = CardData.rarityColors[(int)chooser.equipment.rarity] + chooser.equipment.displayName + " (" + CardData.rarityNames[(int)chooser.equipment.rarity] + ")</color>";
			equipmentDescription.text = chooser.equipment.description;

			var canEquip = CanEquip(chooser.equipment);

			if (equipButton) {
				equipButton.buttonText.text = "Equip";
			}

			// For allowed copies: equipped on the current deck offers Remove, equipped elsewhere
			// names that deck's hero and army, and unequipped reads available. Copies that are not
			// allowed show the required faction in red.
			if (canEquip && chooser.isEquipped) {
				if (chooser.deckID == Player.instance.selectedDeck) {
					equipmentStatus.text = "currently equipped by " + Player.instance.heroSlots[chooser.deckID].displayName;

					if (equipButton) {
						equipButton.buttonText.text = "Remove";
					}
				}
				else {
					equipmentStatus.text = "equipped by " + Player.instance.heroSlots[chooser.deckID].displayName + " in army #" + (chooser.deckID + 1);
				}
			}
			else if (canEquip) {
				equipmentStatus.text = "available";
			}
			else {
				equipmentStatus.text = "<color=red>only equippable by</color> " + CardData.colorStrings[(int)chooser.equipment.faction] + CardData.cardColorNames[(int)chooser.equipment.faction] + "</color> <color=red>heroes.</color>";
			}

			equipmentTitle.GetComponent<FadeText>().DoFade();
			equipmentStatus.GetComponent<FadeText>().DoFade();
			equipmentDescription.GetComponent<FadeText>().DoFade();

		}

		var doEquip = CanEquip(chooser.equipment);

		if (equipButton) {
			if (!doEquip) {
				equipButton.Disable();
			}
			else {
				equipButton.Enable();
			}
		}

		if (sellButton) {
			sellButton.Enable();
		}

	}


	/// <summary>
	/// True for neutral equipment or equipment whose faction equals the hero race of the selected
	/// deck's hero slot.
	/// </summary>
	bool CanEquip (EquipmentData equipment) {

		if (equipment.faction == CardData.cardColors.NEUTRAL || equipment.faction == Player.instance.heroSlots[Player.instance.selectedDeck].heroRace) {
			return true;
		}

		return false;
	}

}
