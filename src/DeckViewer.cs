/*
 * Shows and edits the player's selected army (deck) as a scrolling list with one item per card
 * name and a count. LoadDeck rebuilds two parallel maps from the deck: card name to copy count,
 * and list item to card name. AddCard and ItemClicked keep those maps, totalCardCount and the list
 * items in step, and each change is written back through SaveDeck. Previous/next buttons page
 * through the deck slots, with an extra locked page past either end that offers to buy a new slot
 * for gems.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;

public class DeckViewer : MonoBehaviour {

	public static DeckViewer instance;

	[Header("Slots")]
	public GameObject slotLocked;
	public TextMeshProUGUI slotUnlockCostText;

	[Header("Army")]
	public Deck deck;
	public ItemListManager listManager;
	public GameObject itemPrefab;
	public TextMeshProUGUI deckTitleText;
	public PanelHideShow defenseDialog;
	/// <summary>
	/// Card name to number of copies in the army; the keys are the set of list items shown.
	/// </summary>
	Dictionary<string,int> cardDictionary;
	/// <summary>
	/// Reverse lookup from a spawned list item to its card name, used when that item is clicked.
	/// </summary>
	Dictionary<GameObject,string> cardItems;
	/// <summary>
	/// Sum of all counts in cardDictionary, compared against Player.instance.maxArmy.
	/// </summary>
	public int totalCardCount;

	public ButtonAnims saveButtonAnim;

	[Header("Sounds")]
	public AudioClip cardRemovedSound; public float cardRemovedVolume = 0.5f;

	[Header("Unlock confirm")]
	public Transform cardAnimDestination;
	public GameObject confirmDialog;
	public TextMeshProUGUI descText;
	public TextMeshProUGUI priceText;
	public ParticleSystem unlockParticle;

	int yOffset;

	public GameObject armyView; public GameObject combinerView; 
	public bool combinerActive;
	public GameObject leftCombinerToggle;
	public GameObject rightCombinerToggle;

	void Awake () {

		instance = this;

		cardDictionary = new Dictionary<string,int> ();
		cardItems = new Dictionary<GameObject,string> ();

		combinerView.SetActive (false);
		armyView.SetActive (true);

		if (leftCombinerToggle != null){
			// Narrow screens below a 1.32 aspect ratio (for example 4:3, which is 1.33, is wide)
			// use the left-side combiner toggle, wider ones the right.
			if (Camera.main.aspect < 1.32f){
				leftCombinerToggle.SetActive (true);
				rightCombinerToggle.SetActive (false);
			} else {
				leftCombinerToggle.SetActive (false);
				rightCombinerToggle.SetActive (true);
			}
		}
	}

	void Start(){
		cardRemovedSound = BundleLoader.LoadSound("menu_cancel");
		deck = Persistent.instance.player.deck;

		// The current hero is held across Player.LoadDeck and put back, so the hero chosen before
		// this view opened is kept and stored in the current slot.
		HeroData h = Player.instance.selectedHero;
		Player.instance.LoadDeck (Player.instance.selectedDeck);
		Player.instance.selectedHero = h;
		Player.instance.heroSlots [Player.instance.selectedDeck] = h;

		LoadDeck ();
	}


	public void LoadDeck(){

		slotLocked.SetActive (false);

		totalCardCount = 0;
		listManager.ClearItems ();
		cardDictionary = new Dictionary<string,int> ();
		cardItems = new Dictionary<GameObject,string> ();

		// Counts cards up to maxArmy. With maxArmy 20 and 23 stored cards, index 20 fails
		// CanAddCard, so RemoveRange(20, 3) cuts the extra three and the shortened deck is saved.
		for (int i = 0; i < deck.cards.Count; i++) {
			if ( CanAddCard() ){
				totalCardCount += 1;
				// Cards are keyed by name, both when checked and when added.
				if (cardDictionary.ContainsKey ( deck.cards [i].name ) ) {
					cardDictionary [deck.cards [i].name] += 1;
				} else {
					cardDictionary.Add (deck.cards[i].name, 1);
				}
			} else {
				deck.cards.RemoveRange (i, deck.cards.Count - i);
				SaveDeck ();
				break;
			}
		}

		// Spawns one list item per distinct card name, not per copy.
		foreach( var item in cardDictionary) {
			GameObject g = Instantiate (itemPrefab);
			DeckItem d = g.GetComponent<DeckItem> ();

			CardData c = Factory.GetCardData(item.Key);

			Button b = g.GetComponentInChildren<Button>();
			b.onClick.AddListener(() => { ItemClicked(g); });
			d.Configure (c);
			d.SetCount (item.Value);
			listManager.AddItem(g, 0, yOffset);
			cardItems.Add (g, item.Key);
		}
		UpdateTitleText ();

		HeroView.instance.Configure ();
		// Signals the loading panel only after the list and hero view are built.
		GetComponent<LoadingPanelMonitor>().ready = true;
	}

	/// <summary>
	/// Rebuilds Player.instance.deck from the name counts, so its card order follows dictionary
	/// order, then copies it into the selected deck slot.
	/// </summary>
	public void SaveDeck(){
		// The name is read before the clear and rebuild and written back after them.
		string deckname = deck.deckName;

		Player.instance.deck.Clear ();
		foreach (KeyValuePair<string,int> kvp in cardDictionary) {
			for (int i = 0; i < kvp.Value; i++) {
				Player.instance.deck.Add (Factory.GetCardData(kvp.Key));
			}
		}
		Player.instance.deck.eq1 = deck.eq1;
		Player.instance.deck.eq2 = deck.eq2;
		deck.deckName = deckname;

		Player.instance.deckSlots [Player.instance.selectedDeck].Copy (Player.instance.deck);
	}

	public void EquipmentUpdated(){
		UpdateTitleText ();
		// Equipment can change maxArmy, so an army now too large is reloaded, which trims it, and
		// the collection is refreshed to take back the cut cards.
		if (deck.cards.Count > Player.instance.maxArmy){
			LoadDeck ();
			CollectionViewer.instance.DelayedRefreshAll (0);
		} else {
			HeroView.instance.Configure();
		}
	}

	public void ClearDeck(){
		NotifyPopup.instance.ShowConfirmation ("Clear Army?", "Clear all cards from your army?", gameObject, "ClearDeckYes");
	}

	public void ClearDeckYes(){
		MyUtils.Log("clearing deck");
		Player.instance.deck.Clear ();
		Player.instance.deckSlots[Player.instance.selectedDeck].Copy (Player.instance.deck);
		LoadDeck ();
		CollectionViewer.instance.DelayedRefreshAll (0);
	}

	/// <summary>
	/// Adds a card to the army and returns the position the card animation flies to
	/// </summary>
	/// <returns>The animation destination position.</returns>
	/// <param name="cardName">Card name.</param>
	public Vector3 AddCard(string cardName){
		CardData c = Factory.GetCardData (cardName);
		if (cardDictionary.ContainsKey (cardName)) {
			cardDictionary [cardName] += 1;

			// Linear search for the item holding this name, since cardItems maps item to name and
			// not the other way.
			foreach (KeyValuePair<GameObject, string> kvp in cardItems) {
				if (kvp.Value == cardName){
					GameObject g = kvp.Key;
					g.GetComponent<DeckItem> ().SetCount (cardDictionary [cardName]);
					listManager.ScrollToItem (g, false);
					g.GetComponent<DeckItem> ().Flash (0.4f);
					break;
				}
			}

		} else {
			cardDictionary.Add (cardName, 1);
			
			GameObject g = Instantiate (itemPrefab);
			DeckItem d = g.GetComponent<DeckItem> ();

			Button b = g.GetComponentInChildren<Button>();
			b.onClick.AddListener(() => { ItemClicked(g); });

			d.cardData = c;
			d.Configure (null);

			d.SetCount (1);

			listManager.AddItem(g, 0, yOffset);

			CanvasGroup cg = d.GetComponent <CanvasGroup>();
			cg.alpha = 0;
			cg.DOFade (1, 0.5f).SetDelay (0.2f).SetEase (Ease.Linear);
			d.Flash(0.4f);


			cardItems.Add (g, cardName);

			listManager.ScrollToEnd ();
		}
		totalCardCount++;
		UpdateTitleText ();

		SaveDeck ();
		return cardAnimDestination.position;
	}

	public bool CanAddCard(){
		if (totalCardCount < Player.instance.maxArmy) {
			return true;
		}
		return false;
	}

	public void ItemClicked(GameObject item){

		// A held right mouse button opens the card detail dialog instead of removing a copy.
		if ( Input.GetMouseButton (1) ){

			DeckItem d = item.GetComponent<DeckItem>();

			GameCanvas.instance.ShowCardDetailDialog (d.cardData);

		} else {
			string key = cardItems [item];
			int count = cardDictionary [key];

			if (count > 1) {
				cardDictionary [key] -= 1;
				item.GetComponent<DeckItem> ().SetCount (cardDictionary [key]);
			} else {
				// On the last copy, both map entries are dropped and the button is disabled before
				// removal, so a second click on the fading item cannot look up a key that is gone.
				cardDictionary.Remove (key);
				cardItems.Remove (item);
				Button b = item.GetComponentInChildren<Button> ();
				b.interactable = false;
				listManager.RemoveItem (item);
			}


			// The removed copy goes back to the collection view.
			CollectionViewer.instance.AddCard (key, 1);
			totalCardCount--;

			SaveDeck ();
			UpdateTitleText ();

			Persistent.instance.GetComponent<AudioSource> ().PlayOneShot (cardRemovedSound, cardRemovedVolume);
		}
	}

	public void UpdateTitleText(){
		// The total shown is maxDeckSlots + 1 because the locked unlock page counts as the last
		// page.
		deckTitleText.text = "army " + (Player.instance.selectedDeck + 1) + " of " + (Player.instance.maxDeckSlots + 1) + ": (" + totalCardCount + "/" + Player.instance.maxArmy + ")";
	}

	public void LastDeckButton(){
		// From the locked page, going back lands on the last slot in deckSlots.
		if (slotLocked.activeInHierarchy) {
			slotLocked.SetActive (false);
			Player.instance.selectedDeck = Player.instance.deckSlots.Count - 1;

			MyUtils.Log("loading deck = " + Player.instance.selectedDeck);
			Player.instance.LoadDeck (Player.instance.selectedDeck);
			LoadDeck ();
			CollectionViewer.instance.DelayedRefreshAll (0f);
		} else {
			SaveDeck ();
			Player.instance.SaveDeck ();
			// Before going back, the current army is saved; stepping below slot 0 shows the locked
			// page and leaves selectedDeck at 0.
			Player.instance.selectedDeck -= 1;
			if (Player.instance.selectedDeck < 0) {
				slotLocked.SetActive (true);
				CalcSlotUnlockCost ();
				Player.instance.selectedDeck = 0;
				deckTitleText.text = "army " + (Player.instance.maxDeckSlots+1) + " of " + (Player.instance.maxDeckSlots+1);
			} else {
				MyUtils.Log("loading deck = " + Player.instance.selectedDeck);
				Player.instance.LoadDeck (Player.instance.selectedDeck);
				LoadDeck ();
				CollectionViewer.instance.DelayedRefreshAll (0f);
			}
		}
	}

	public void NextDeckButton(){
		// From the locked page, going forward wraps to slot 0.
		if (slotLocked.activeInHierarchy) {
			slotLocked.SetActive (false);
			Player.instance.selectedDeck = 0;

			MyUtils.Log("loading deck = " + Player.instance.selectedDeck);
			Player.instance.LoadDeck (Player.instance.selectedDeck);
			LoadDeck ();
			CollectionViewer.instance.DelayedRefreshAll (0f);
		} else {
			SaveDeck ();
			Player.instance.SaveDeck ();
			Player.instance.selectedDeck += 1;
			// Stepping past the last slot shows the locked page and keeps selectedDeck on the last
			// real slot.
			if (Player.instance.selectedDeck >= Player.instance.maxDeckSlots) {
				slotLocked.gameObject.SetActive(true);
				CalcSlotUnlockCost ();
				deckTitleText.text = "army " + (Player.instance.maxDeckSlots+1) + " of " + (Player.instance.maxDeckSlots+1);
				Player.instance.selectedDeck = Player.instance.maxDeckSlots-1;
			} else {
				MyUtils.Log("loading deck = " + Player.instance.selectedDeck);
				Player.instance.LoadDeck (Player.instance.selectedDeck);
				LoadDeck ();
				CollectionViewer.instance.DelayedRefreshAll (0f);
			}
		}
	}

	/// <summary>
	/// Returns the calculated unlock cost of the next deck slot
	/// </summary>
	/// <returns>The slot unlock cost.</returns>
	public int CalcSlotUnlockCost(){
		// The price grows by 25 gems per slot already owned past the first: with 3 slots it is (3
		// - 1) * 25 = 50. It also writes that price to the locked page text.
		int upperLimit = (Player.instance.maxDeckSlots - 1) * 25;
		slotUnlockCostText.text = "unlock for " + upperLimit + " <sprite=4>";
		return upperLimit;
	}

	public void UnlockDeckButton(){
		int upperLimit = CalcSlotUnlockCost();
		if (Player.instance.gems >= upperLimit) {
			GameCanvas.instance.ShowModalBlock();
			// The modal block is raised first, then the dialog, so the dialog draws above the
			// block.
			ModalBlock.instance.transform.SetAsLastSibling();
			confirmDialog.gameObject.SetActive(true);
			confirmDialog.GetComponent<PanelHideShow>().Show();
			confirmDialog.transform.SetAsLastSibling();

			descText.text = "Unlock the <color=white> army slot</color> for";
			priceText.text = upperLimit + " <sprite=4>?";
		} else {
			NotifyPopup.instance.ShowNavigate ("Need Gems!", "You do not have enough <sprite=4> to open this chest. Get more <sprite=4> now?", "getGems");
		}
	}

	public void ConfirmUnlockSpot(){
		// The price is taken before AddDeckSlot, so the gems charged match the price shown in the
		// dialog.
		int upperLimit = CalcSlotUnlockCost ();
		Player.instance.gems -= upperLimit;
		Player.instance.AddDeckSlot ();
		confirmDialog.GetComponent<PanelHideShow>().Hide();
		ModalBlock.instance.Hide ();
		ServerManager.instance.LogPurchase ("army_slot", 1, "price:" + upperLimit);

		unlockParticle.gameObject.SetActive(true);
		unlockParticle.Play();
		slotLocked.SetActive (false);
		// After the slot is added, the view jumps to slot maxDeckSlots - 1, and the save is
		// written at once.
		Player.instance.selectedDeck = Player.instance.maxDeckSlots - 1;

		MyUtils.Log("loading deck = " + Player.instance.selectedDeck);
		Player.instance.LoadDeck (Player.instance.selectedDeck);
		LoadDeck ();
		CollectionViewer.instance.DelayedRefreshAll (0f);

		PlayerSaveManager.instance.SaveImmediately(false);
	}

	public void CancelUnlockSpot(){
		ModalBlock.instance.Hide();
		confirmDialog.GetComponent<PanelHideShow>().Hide();
	}

	public void SetDefenseDeck(){
		SaveDeck ();
		defenseDialog.gameObject.SetActive(true);
		GameCanvas.instance.ShowModalBlock();
		defenseDialog.Show();
		ModalBlock.instance.transform.SetAsLastSibling();
		defenseDialog.transform.SetAsLastSibling();
	}

	public void ToggleCombiner(){
		combinerActive = !combinerActive;
		// When leaving the combiner, its cards are handed back before the army view shows again.
		if (!combinerActive){
			CardCombiner.instance.ReturnCards();
		}

		combinerView.SetActive(combinerActive);
		armyView.SetActive(!combinerActive);
	}
}
