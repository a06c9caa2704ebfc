/*
 * Runs the single-card shop: a saved seed decides which cards the pack offers, and the seed and a
 * saved tick time roll over once storeUpdateSeconds have passed. RefreshStore checks the tick
 * through CheckStoreTick, seeds Unity's random generator, draws the pack, builds one store item
 * for each card not yet bought, starts the countdown text loop and schedules its own next run.
 * Purchases go through BuyButtonPressed, then a confirmation panel, then PurchaseConfirmed, which
 * charges gems or gold and flags the card so later refreshes skip it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;

public class CardStoreManager : MonoBehaviour {

	public Pack drawingPack;
	public List<CardData> storePack;

	/// <summary>
	/// Copied from the saved tick in CheckStoreTick, as wall-clock time.
	/// </summary>
	public DateTime lastRefresh;

	public float nextRefreshSeconds;
	/// <summary>
	/// Seconds left on the displayed timer; UpdateTimeText lowers it by one on each pass.
	/// </summary>
	private float countDown;	//for timer

	public ItemListManager storeItems;
	public SingleCardItem itemPrefab;

	public static CardStoreManager instance;

	public TextMeshProUGUI timeText;

	//purchase confirmation
	public GameObject confirmPanel;
	public TextMeshProUGUI costText;
	public TextMeshProUGUI descriptionText;

	private SingleCardItem cardItem; //which card item is it?

	public SimpleButton goodyBoxButton;
	public InventoryItem goodyBoxPrefab;

	/// <summary>
	/// Game time (Time.time) of the last RefreshStore run, used by Start and OnEnable to skip
	/// refreshes less than 3 seconds apart.
	/// </summary>
	private float lastRefreshTime;

	public float storeUpdateSeconds = 15f;

	/// <summary>
	/// Common and uncommon cards are priced in gold, rare and ultra rare in gems.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt commonPrice = 1;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt uncommonPrice = 2;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt rarePrice = 3;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ultraPrice = 4;

	void Start(){
		instance = this;
		MyUtils.Log("Cardstore manager starting");

		if (Time.time > lastRefreshTime + 3f){
			// Stopping coroutines first drops any pending refresh and timer loop, so only the new
			// ones run.
			StopAllCoroutines();
			StartCoroutine(RefreshStore(0f));
		}
	}

	void OnEnable(){
		instance = this;

		if (Time.time > lastRefreshTime + 3f){
			StopAllCoroutines();
			StartCoroutine(RefreshStore(0f));
		}
	}



	//call this when opening the store
	public void CheckStoreTick(){

		// When at least storeUpdateSeconds have passed since the saved tick, the pre-rolled next
		// seed becomes the current one (a fresh seed if it is zero), a new next seed is rolled,
		// the tick is stamped, the purchase flags are reset and the save is written. Otherwise
		// only the remaining time is stored.
		DateTime systemTime = SystemTime.Now;

		//we already have saved seed and tick
		lastRefresh = Player.instance.storeTickDateTime;

		//compare this saved tick to system time
		TimeSpan timeSpan = systemTime.Subtract(lastRefresh);

		//determine time since last update
		double elapsedSeconds = timeSpan.TotalSeconds;
		
		//see if enough time has passed
		if (elapsedSeconds >= storeUpdateSeconds){
			double remainder = elapsedSeconds - storeUpdateSeconds;
			double secondsUntilRefresh = storeUpdateSeconds - remainder;
			if (secondsUntilRefresh < 0d){
				secondsUntilRefresh = storeUpdateSeconds;
			}

			//replace seed
			if (Player.instance.nextStorePackSeed == 0){
				Player.instance.storePackSeed = MyUtils.GetSeed();
			}
			else{
				Player.instance.storePackSeed = Player.instance.nextStorePackSeed;
			}
			Player.instance.nextStorePackSeed = MyUtils.GetSeed();

			//replace tick
			Player.instance.storeTickDateTime = systemTime;

			//reset bools
			Player.instance.storeCardsPurchased = new bool[drawingPack.numCards];
			for (int i = 0; i < drawingPack.numCards; i++){
				Player.instance.storeCardsPurchased[i] = false;
			}
			PlayerSaveManager.instance.SaveImmediately();
		}
		else{
			// Example: with storeUpdateSeconds 15 and 6 seconds elapsed, 9 seconds remain.
			nextRefreshSeconds = storeUpdateSeconds - (float)elapsedSeconds;
		}
	}

	//can be used to refresh without delay
	public void RefreshNow(){
		StartCoroutine(RefreshStore(0.5f));
	}

	public IEnumerator RefreshStore(float delay){
		yield return new WaitForSeconds(delay);
		MyUtils.Log("Refreshing store...");

		lastRefreshTime = Time.time;

		CheckStoreTick();
		if (confirmPanel.activeInHierarchy){
			confirmPanel.GetComponent<PanelHideShow>().Hide();
			ModalBlock.instance.Hide();
		}

		//set timer to be equal to seconds until refresh
		countDown = nextRefreshSeconds;
		// This drops the old countdown loop and any pending refresh, including the one the
		// previous run scheduled for itself.
		StopAllCoroutines();
		StartCoroutine(UpdateTimeText(0f));

		// The saved seed goes into Unity's generator before the pack is drawn, so draws that use
		// it repeat for the same seed.
		UnityEngine.Random.seed = (int)Player.instance.storePackSeed;
		Pack packObj = Instantiate(drawingPack);
		storePack = packObj.GetCards();
		Destroy(packObj.gameObject);

		//clear items
		storeItems.ClearItems();

		//setup items
		for (int i = 0; i < storePack.Count; i++){

			//dont add if already bought
			if (Player.instance.storeCardsPurchased[i]){
				// Positions stay fixed, so cardIndex still matches storeCardsPurchased even when
				// bought cards are skipped.
				continue;
			}

			SingleCardItem newItem = Instantiate(itemPrefab);
			newItem.cardToShow = storePack[i];
			// A rarity outside these four gets neither price set here.
			switch (storePack[i].rarity){
			case CardData.cardRarities.COMMON:
				newItem.goldPrice = commonPrice;
				break;
			case CardData.cardRarities.UNCOMMON:
				newItem.goldPrice = uncommonPrice;
				break;
			case CardData.cardRarities.RARE:
				newItem.gemPrice = rarePrice;
				break;
			case CardData.cardRarities.ULTRARARE:
				newItem.gemPrice = ultraPrice;
				break;
			}
			newItem.Configure();

			FadeInOnEnable fi = newItem.GetComponent<FadeInOnEnable>();
			// Zero delay and zero fade time make the items appear at once.
			fi.startDelay = 0f;
			fi.fadeInTime = 0f;

			newItem.cardIndex = i;
			storeItems.AddItem(newItem.gameObject);
		}
		storeItems.ScrollToBeginning(false);

		//refresh next shop
		StartCoroutine(RefreshStore(nextRefreshSeconds + 1f));



		//goody box
		InventoryItem goodyBox = TreasureManager.instance.GetItem(goodyBoxPrefab.itemName);
		// The goody box button shows only when the inventory holds at least one box.
		if (goodyBox){
			int howMuch = goodyBox.itemCount;
			if (howMuch > 0){
				goodyBoxButton.gameObject.SetActive(true);
			}
			else{
				goodyBoxButton.gameObject.SetActive(false);
			}
		}
		else{
			goodyBoxButton.gameObject.SetActive(false);
		}
	}

	public IEnumerator UpdateTimeText(float delay){
		yield return new WaitForSeconds(delay);

		//output timer
		int seconds = (int)countDown;
		if (seconds < 0) seconds = 0;
		// Example: 3725 seconds formats as 1:02:05.
		string ttext = string.Format("{0}:{1:00}:{2:00}", seconds / 3600, (seconds / 60) % 60, seconds % 60);
		timeText.text = "Single card shop will refresh in <color=purple>" + ttext + "</color>. Check back later for different cards!";
		
		//decrement timer for next loop
		countDown--;
		
		// The loop reschedules itself every second until StopAllCoroutines ends it; countDown may
		// go negative, but the display clamps at zero.
		StartCoroutine(UpdateTimeText(1f));
	}



	public void BuyButtonPressed(SingleCardItem item){
		cardItem = item;
		// The currency is chosen by whether gemPrice is positive; gold items must have gemPrice at
		// zero.
		if (item.gemPrice > 0){
			if (Player.instance.gems >= cardItem.gemPrice){
				ShowConfirmDialog();
			}
			else{
				NotifyPopup.instance.ShowNavigate("Need more gems!", "You do not have enough <sprite=4> to purchase this card.\nGet more <sprite=4> now?", "getGems");
			}
		}
		else{
			if (Player.instance.gold >= cardItem.goldPrice){
				ShowConfirmDialog();
			}
			else{
				NotifyPopup.instance.Show("You do not have enough <sprite=2> to purchase this card.");
			}
		}
	}

	private void ShowConfirmDialog(){
		GameCanvas.instance.ShowModalBlock();
		confirmPanel.SetActive(true);
		confirmPanel.GetComponent<PanelHideShow>().Show();
		confirmPanel.transform.SetAsLastSibling();
		if (cardItem.gemPrice > 0) costText.text = cardItem.gemPrice + " <sprite=4> ?";
		else costText.text = cardItem.goldPrice + " <sprite=2> ?";
		string rarityString = CardData.colorStrings[(int)cardItem.cardToShow.cardColor];
		descriptionText.text = "Purchase " + rarityString + cardItem.cardToShow.displayName + "</color> for";
	}

	/// <summary>
	/// This relies on cardItem set by BuyButtonPressed. Setting the purchase flag keeps the card
	/// out of later refreshes until the flags are reset.
	/// </summary>
	public void PurchaseConfirmed(){
		GameCanvas.instance.HideModalBlock();
		confirmPanel.GetComponent<PanelHideShow>().Hide();
		string rarityString = CardData.colorStrings[(int)cardItem.cardToShow.cardColor];
		NotifyPopup.instance.Show (rarityString + cardItem.cardToShow.displayName + "</color> has been added to your collection.");
		if (cardItem.gemPrice > 0) Player.instance.gems -= cardItem.gemPrice;
		else Player.instance.gold -= cardItem.goldPrice;
		Player.instance.collection.Add(cardItem.cardToShow.cardName, 1, true);
		Player.instance.storeCardsPurchased[cardItem.cardIndex] = true;
		storeItems.RemoveItem(cardItem.gameObject);
		ServerManager.instance.LogPurchase("single", 1, cardItem.cardToShow.cardName);
	}
}
