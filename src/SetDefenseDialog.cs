/*
 * Settings dialog for the selected army: saving it as the fixed defense, renaming it, choosing its
 * card back and exporting its card list as text. OnEnable resets the fields and button states each
 * time the panel opens and turns hotkeys off. Close saves any typed name first and turns hotkeys
 * back on. Changes are written to the player's deck slot and, when present, to the deck viewer's
 * deck.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class SetDefenseDialog : MonoBehaviour
{
	public static SetDefenseDialog instance;
	public SimpleButton setDefenseButton;
	public SimpleButton clearDefenseButton;
	public TextMeshProUGUI errorText;
	public CopyPasteDialog copyPaste;
	public InputField nameInput;
	public Text placeholderText;
	public GameObject[] cardBackLocks;
	public GameObject[] cardBackHighlights;
	public SimpleButton[] cardBackSelectors;
	public bool defenseOn = true;

	private void Start ()
	{
		instance = this;
		// OnEnable already runs before Start on first activation, so the setup runs a second time
		// here, after instance is set.
		OnEnable();
	}

	private void OnEnable ()
	{
		if(!Player.instance.fixedDefense)
		{
			clearDefenseButton.Disable();
		}
		errorText.text = string.Empty;
		nameInput.text = string.Empty;
		// A defense can be set only when the viewer's deck holds at least 20 cards.
		if(DeckViewer.instance.totalCardCount < 20)
		{
			setDefenseButton.Disable();
		}else{
			setDefenseButton.Enable();
		}

		if(Player.instance.deckSlots[Player.instance.selectedDeck].deckName != string.Empty)
		{
			placeholderText.text = Player.instance.deckSlots[Player.instance.selectedDeck].deckName;
		}else{
			placeholderText.text = "unnamed army";
		}

		//unlock cardbacks?
		for(int i=0; i<Player.instance.cardBackUnlocked.Length; ++i)
		{
			// A locked card back shows its lock and cannot be chosen. An unlocked one hides its
			// lock where one exists.
			if(!Player.instance.cardBackUnlocked[i])
			{
				cardBackLocks[i].SetActive(true);
				cardBackSelectors[i].Disable();
			}else{
				if(cardBackLocks[i] != null)
				{
					cardBackLocks[i].SetActive(false);
				}
				cardBackSelectors[i].Enable();
			}
		}

		int cardback = (int)Player.instance.deckSlots[Player.instance.selectedDeck].cardBack;
		// Only the first three highlights are set here, with the one matching the deck's card back
		// index lit.
		for(int i=0; i<3; ++i)
		{
			if(i == cardback)
			{
				cardBackHighlights[i].SetActive(true);
			}else{
				cardBackHighlights[i].SetActive(false);
			}
		}
		HotkeyManager.instance.Disable();
	}

	public void SetDefenseButton ()
	{
		Player.instance.fixedDefense = true;
		// Marks the defense as fixed and sends the current hero, deck and elo score to the server.
		ServerManager.instance.PushDeckToServer(Player.instance.playerName, Player.instance.selectedHero, Player.instance.deck, Player.instance.eloScore);
		clearDefenseButton.Enable();
		errorText.text = "Defenses set.";
	}

	public void ClearDefenseButton ()
	{
		Player.instance.fixedDefense = false;
		errorText.text = "Defenses cleared.";
	}

	public void NameUpdated ()
	{
		if(nameInput.text != string.Empty)
		{
			// Quotes are trimmed only from the ends, while slashes are removed throughout. An
			// empty field keeps the current name.
			string newName = nameInput.text.Trim('"');
			newName = newName.Replace("\\", string.Empty);	//cant save these in text file :(
			newName = newName.Replace("/", string.Empty);	//cant save these in text file :(
			Player.instance.deckSlots[Player.instance.selectedDeck].deckName = newName;
			Player.instance.deck.name = newName;
			if(DeckViewer.instance)
			{
				DeckViewer.instance.deck.deckName = newName;
			}
		}
	}

	public void CopyToClipboard ()
	{
		List<string> cardNames = new List<string>();
		List<int> cardNumbers = new List<int>();
		string result = string.Empty;

		result = "Hero: "+Player.instance.selectedHero.displayName+"\n";

		Deck myDeck = DeckViewer.instance.deck;
		//go through cards in Deck viewer deck
		for(int i=0; i<myDeck.cards.Count; ++i)
		{
			bool found = false;
			for(int j=0; j<cardNames.Count; ++j)
			{
				if(cardNames[j] == myDeck.cards[i].cardName)
				{
					found = true;
					cardNumbers[j]++;
					break;
				}
			}
			if(!found)
			{
				cardNames.Add(myDeck.cards[i].cardName);
				cardNumbers.Add(1);
			}
		}
		//go through card names
		for(int i=0; i<cardNames.Count; ++i)
		{
			result = result+cardNumbers[i]+" "+cardNames[i]+"\n";
		}

		Close();
		copyPaste.gameObject.SetActive(true);
		copyPaste.Show("Army Export", "Use ctrl-c to copy the text below to your clipboard", result, CopyPasteDialog.modes.COPY, null, string.Empty);
	}

	public void Close ()
	{
		NameUpdated();
		GetComponent<PanelHideShow>().Hide();
		ModalBlock.instance.Hide();
		HotkeyManager.instance.Enable();
	}

	public void SelectCardBack(int id)
	{
		for(int i=0; i<cardBackHighlights.Length; ++i)
		{
			if(i == id)
			{
				cardBackHighlights[i].SetActive(true);
			}else{
				cardBackHighlights[i].SetActive(false);
			}
		}
		// The id is cast to the card back enum, so it must match one of that enum's values.
		Player.instance.deckSlots[Player.instance.selectedDeck].cardBack = (Deck.cardBacks)id;
		if(DeckViewer.instance)
		{
			DeckViewer.instance.deck.cardBack = (Deck.cardBacks)id;
		}
	}
}
