/*
 * Lists the player's saved armies so one can be loaded. Refresh builds an item for each non-null
 * deck slot and selects the current one. SelectDeckItem.Select reports back through ArmySelected,
 * which keeps a single item highlighted. SelectArmyButton loads the chosen deck, shows a notice
 * and refreshes any open screens that show the army.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SelectArmyDialog : MonoBehaviour
{
	public static SelectArmyDialog instance;
	public ItemListManager itemList;
	public SelectDeckItem deckItemPrefab;
	private SelectDeckItem selectedItem;
	public CanvasGroup notifierPrefab;

	public void Show ()
	{
		// This is set before Refresh because items call back through this static instance when
		// they are selected.
		instance = this;
		GetComponent<PanelHideShow>().ShowAll();
		Refresh();
	}

	public void Refresh ()
	{
		itemList.ClearItems();
		if(CameraController.instance)
		{
			// Camera controls stay off while the list is open and are turned back on in Close.
			CameraController.instance.controlsEnabled = false;
		}
		int currentDeck = Player.instance.selectedDeck;
		for(int i=0; i<Player.instance.deckSlots.Count; ++i)
		{
			if(Player.instance.deckSlots[i] != null)
			{
				var deckItem = Instantiate(deckItemPrefab);
				deckItem.Configure(i+1, Player.instance.deckSlots[i], Player.instance.heroSlots[i], i);
				itemList.AddItem(deckItem.gameObject, 0, 0);
				if(i == currentDeck)
				{
					deckItem.Select();
				}
			}
		}
		if(selectedItem)
		{
			itemList.ScrollToItem(selectedItem.gameObject, false);
		}else{
			itemList.ScrollToBeginning(false);
		}
	}

	public void Close ()
	{
		if(CameraController.instance)
		{
			CameraController.instance.controlsEnabled = true;
		}
		itemList.ClearItems();
		GetComponent<PanelHideShow>().HideAll();
	}

	public void SelectArmyButton()
	{
		Player.instance.LoadDeck(selectedItem.deckID);

		var notifier = Instantiate(notifierPrefab);
		notifier.transform.SetParent(GameCanvas.instance.transform, false);
		notifier.transform.SetAsLastSibling();
		var popupText = notifier.GetComponentInChildren<TextMeshProUGUI>();
		// deckID is zero-based, so deck 0 is shown as Deck 1. The name part is added only when the
		// deck has a name.
		popupText.text = "Deck <color=white>" + (selectedItem.deckID+1) + "</color> has been loaded (<color=white>";
		if (Player.instance.deck.deckName != string.Empty)
			popupText.text += Player.instance.deck.deckName + "</color> ";
		popupText.text += "using <color=white>" + Player.instance.selectedHero.displayName + "</color>)";

		Close();
		if(MyUtils.GetCurrentSceneName() == "deck")
		{
			DeckViewer.instance.LoadDeck();
			CollectionViewer.instance.DelayedRefreshAll(0.0f);
		}

		// Each of these screens is updated only if its instance exists in the current scene.
		if(BottomMenu.instance)
			BottomMenu.instance.UpdateHeroButtonImages();
		if(ColiseumDialog.instance)
			ColiseumDialog.instance.UpdateSelectArmyImages();
		if(ChooseCrewOpponent.instance)
			ChooseCrewOpponent.instance.UpdateSelectArmyButton();
	}

	public void ArmySelected (SelectDeckItem selected)
	{
		if(selected != selectedItem)
		{
			if(selectedItem != null)
			{
				selectedItem.Unselect();
			}
			selectedItem = selected;
		}
	}
}
