/*
 * One row in the army list, showing a deck's hero images, slot number and name. Select highlights
 * the row and tells SelectArmyDialog.instance, which unhighlights the previous row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SelectDeckItem : MonoBehaviour
{
	public Image heroFG;
	public Image heroBG;
	public TextMeshProUGUI slotNumber;
	public TextMeshProUGUI deckName;
	public GameObject selectedHighlight;

	public int deckID;

	public Deck myDeck;

	public void Configure (int slot, Deck deck, HeroData hero, int ID)
	{
		hero.CheckImages();
		heroFG.sprite = hero.heroFG;
		heroBG.sprite = hero.heroBG;
		slotNumber.text = "#"+slot;
		deckID = ID;
		// A deck with an empty name is shown as Unnamed Army.
		if(deck.deckName != string.Empty)
		{
			deckName.text = deck.deckName;
		}else{
			deckName.text = "Unnamed Army";
		}
		selectedHighlight.SetActive(false);
		myDeck = deck;
	}

	public void Select ()
	{
		selectedHighlight.SetActive(true);
		SelectArmyDialog.instance.ArmySelected(this);
	}

	public void Unselect ()
	{
		selectedHighlight.SetActive(false);
	}
}
