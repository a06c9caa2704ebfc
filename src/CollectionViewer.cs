/*
 * Shows the player's card collection as a scrolling list of card spots, and sends a copy into a
 * deck or combiner when a card is clicked. RefreshAll copies Player.instance's collection and
 * deck, subtracts each deck card from the owned counts into currentCollection and totals copies
 * per color. After a short delay it calls Refresh, which filters by seven color flags, sorts,
 * builds rows and places reused or new Card objects into CardSpots. Filter and sort handlers
 * rebuild through Refresh, while clicks and AddCard edit currentCollection and the visible labels
 * in place. Sort settings persist in PlayerPrefs and are restored in Awake and Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Awake reads Player.instance.collection, so Player.instance must already be set when this
/// component wakes.
/// </summary>
public class CollectionViewer : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; a second CollectionViewer would overwrite it.
    /// </summary>
    public static CollectionViewer instance;

    public Collection collection;

    public GameObject collectionDisableMask;

    public GameObject noCardsMask;

    public Deck deck;

    public GameObject cardGroupPrefab;

    /// <summary>
    /// Refresh clears its rows and adds one card-group row per AddItem call on every rebuild.
    /// </summary>
    public ItemListManager listManager;
	/// <summary>
	/// Drag events on cards are forwarded here so dragging a card scrolls the list, and Refresh
	/// resets its normalizedPosition to zero after each rebuild.
	/// </summary>
	public ScrollRect listScrollRect;

    //pings with card name and amount
    private Dictionary<ObscuredString, ObscuredInt> currentCollection;
    //pings with card name and object
    private Dictionary<ObscuredString, GameObject> cardObjects;
    //pings with card name and card instance (must exist because we need to reset disabled ones on refresh)
    private Dictionary<ObscuredString, Card> cardLibrary;

    public GameObject cardAnimDestination;

    public AudioClip cardSelectedSound;

    /// <summary>
    /// Volume scale passed to PlayOneShot with cardSelectedSound each time a click sends a card
    /// out.
    /// </summary>
    public float cardSelectedSoundVolume;

    /// <summary>
    /// Set by DragBegin and cleared by DragEnd; CardClicked ignores clicks while it is true, so
    /// releasing a drag over a card does not send that card out.
    /// </summary>
    public bool isDragging;

    /// <summary>
    /// Seconds used for both the move and scale tweens of the flying copy, and as the delay before
    /// that copy is destroyed.
    /// </summary>
    public float cardAnimTime = 0.4f;

    /// <summary>
    /// Refresh multiplies this by each card's sort position to build InitCard's delay argument;
    /// with 0.03 the card at index 10 gets 0.3.
    /// </summary>
    public float cardFadeInTime = 0.03f;

    /// <summary>
    /// Wait between RefreshAll rebuilding the counts and Refresh rebuilding the list.
    /// </summary>
    public float loadingStartDelay = 0.1f;
    /// <summary>
    /// Wait before the first RefreshAll started from Start.
    /// </summary>
    public float initialStartDelay = 0.5f;

    /// <summary>
    /// Shows "&lt;color name&gt; Cards" after SelectColor or "All Factions" after ShowAll;
    /// ToggleFilter leaves it unchanged.
    /// </summary>
    public TMPro.TextMeshProUGUI filterText;

    /// <summary>
    /// Set by CloseDisableMask and cleared at the start of every CardClicked; while set,
    /// CheckDisableMask hides the mask instead of showing it.
    /// </summary>
    private bool disableMaskClosed;

    /// <summary>
    /// Indexed by color value; Refresh lights a color's flag when that color holds a new card,
    /// except for color 0 and the selected color.
    /// </summary>
    public GameObject[] newFlags;

    /// <summary>
    /// Seven tabs indexed by color value, enabled or disabled in Refresh from colorCounts.
    /// </summary>
    public Button[] factionTabs;

    public TabGroup sortButtons;

    /// <summary>
    /// Per-color totals shown next to the tabs; hidden when a tab is disabled.
    /// </summary>
    public TMPro.TextMeshProUGUI[] factionTexts;

    /// <summary>
    /// Owned copies per color summed from the full collection, so copies already in the deck still
    /// count here.
    /// </summary>
    private int[] colorCounts;

    /// <summary>
    /// Re-entry guard for CardClicked; cleared on each early return after it is set and again at
    /// the end.
    /// </summary>
    private bool cardClickProcessing;

    /// <summary>
    /// Flips when the already active sort is chosen again; saved as 1 or 0 under "sortReverse".
    /// </summary>
    private bool sortReverse = false;

    /// <summary>
    /// Saved as its integer value under "sortMode".
    /// </summary>
    private sortTypes sortMode = sortTypes.NAME;

    /// <summary>
    /// Changed only by SelectColor; Refresh uses it to suppress that color's new flag and to name
    /// the color in the empty-list message.
    /// </summary>
    CardData.cardColors selectedColor;

    /// <summary>
    /// While true, Refresh enables every faction tab even when its count is zero.
    /// </summary>
    private bool showAllCards;

    /// <summary>
    /// No sort button sets COLOR; Refresh applies it as a final grouping pass after the chosen
    /// sort.
    /// </summary>
    public enum sortTypes
    {
        NAME, COLOR, RARITY, TIME
    };

    /// <summary>
    /// Seven flags indexed by color value; Refresh lists a card only when its color's flag is true.
    /// </summary>
    private bool[] colorFilters;

    void Awake()
    {
        // Both keys are written together by the Sort methods, so sortReverse is read only when
        // sortMode was saved.
        if (PlayerPrefs.HasKey("sortMode"))
        {
            int sortmodeinteger = PlayerPrefs.GetInt("sortMode");
            // A stored integer with no matching member matches no case in Start's or Refresh's
            // switch, leaving only the color pass to order the list.
            sortMode = (sortTypes)sortmodeinteger;

            int getReverse = PlayerPrefs.GetInt("sortReverse");
            if (getReverse == 1)
            {
                sortReverse = true;
            }
            else
            {
                sortReverse = false;
            }
        }

        instance = this;
        // Only color index 0 starts visible; SelectColor and ShowAll replace the whole array
        // later.
        colorFilters = new bool[7];
        for (int i = 0; i < 7; i++)
		{
            colorFilters[i] = false;
        }
        colorFilters[0] = true;
        filterText.text = "Atlantean Cards";
        selectedColor = CardData.cardColors.ATLANTEAN;
        // Created once and kept across refreshes, so each card name maps to one reused Card
        // object, while cardObjects is rebuilt on every Refresh.
        cardLibrary = new Dictionary<ObscuredString, Card>();
        showAllCards = false;
        
        // Runs while showAllCards starts false; ToggleAllCards calls the same method with the same
        // argument when showAllCards is turned off.
        Player.instance.collection.RemoveAllCards(0);
    }


    // Use this for initialization
    void Start()
    {
        // Tab indices 0, 1 and 2 map to name, time and rarity; any other mode selects no default
        // tab.
        switch (sortMode)
        {
            case sortTypes.NAME: sortButtons.DefaultTab(0);
                break;
            case sortTypes.TIME: sortButtons.DefaultTab(1);
                break;
            case sortTypes.RARITY: sortButtons.DefaultTab(2);
                break;
        }

        // The first load waits initialStartDelay before counting.
        StartCoroutine(RefreshAll(initialStartDelay));
        
    }

    /// <summary>
    /// Refresh calls StopAllCoroutines, so another rebuild can cancel this one while it is still
    /// waiting.
    /// </summary>
    public IEnumerator DelayedRefresh(float delay)
    {
        yield return new WaitForSeconds(delay);
        Refresh();
    }

    /// <summary>
    /// Entry point for code outside this class; starts RefreshAll so the counts are rebuilt before
    /// the list is.
    /// </summary>
    public void DelayedRefreshAll(float delay = 0f)
    {
        StartCoroutine(RefreshAll(delay));
    }

    /// <summary>
    /// Rebuilds remaining counts from scratch, so any in-place edits made by CardClicked or AddCard
    /// are replaced with values derived from the current collection and deck.
    /// </summary>
    IEnumerator RefreshAll(float delay)
    {
        yield return new WaitForSeconds(delay);
        // A new dictionary each time, so names no longer in the collection drop out of the list.
        currentCollection = new Dictionary<ObscuredString, ObscuredInt>();
        collection = Player.instance.collection;
        deck = Player.instance.deck;
        // One slot per color value, so card colors must lie in 0 to 6 for the indexing below.
        colorCounts = new int[7];
        foreach (KeyValuePair<ObscuredString, ObscuredInt> pair in collection.cards)
        {
            currentCollection.Add(pair.Key, pair.Value);
            CardData cData = Factory.GetCardData(pair.Key);
            // Example: 3 owned copies with 1 in the deck add 3 to the color total, while
            // currentCollection ends at 2 after the deck pass.
            colorCounts[(int)cData.cardColor] += pair.Value;
        }

        // Each deck entry is one copy. Example: 2 owned and 3 in the deck count down 1, 0, -1, and
        // the last step is clamped back to 0 with an error logged.
        for (int i = 0; i < deck.cards.Count; i++)
        {
            if (currentCollection.ContainsKey(deck.cards[i].cardName))
            {
                currentCollection[deck.cards[i].cardName]--;
                if (currentCollection[deck.cards[i].cardName] < 0)
                {
                    MyUtils.LogError("deck seems to have cards that aren't in the collection!");
                    currentCollection[deck.cards[i].cardName] = 0;
                }
            }
            else
            {
                // A deck card missing from the collection is logged and otherwise ignored.
                MyUtils.LogError("unable to find card " + deck.cards[i].cardName + " in collection");
            }
        }

        // The list rebuild is deferred by loadingStartDelay through DelayedRefresh.
        StartCoroutine(DelayedRefresh(loadingStartDelay));
    }

    /// <summary>
    /// Rebuilds the list from currentCollection, colorFilters and the sort settings without
    /// recounting the collection.
    /// </summary>
    void Refresh()
    {
        MyUtils.Log("*** Collection refreshing...");
        //clean up old cards
        if (cardLibrary != null)
        {
            // Every cached card is deactivated and reparented under this viewer before rows and
            // spots are cleared, so InitCard can reuse it.
            foreach (KeyValuePair<ObscuredString, Card> pair in cardLibrary)
            {
                Card card = cardLibrary[pair.Key];
                card.gameObject.SetActive(false);
                card.transform.SetParent(transform);
            }
        }

        listManager.ClearItems();
        CardSpots.instance.ClearSpots();

        // Stops every coroutine started on this component, including a pending RefreshAll or
        // DelayedRefresh, so a queued rebuild does not run after this one.
        StopAllCoroutines();

        // Holds only the cards placed by this pass; AddCard and ExitScene look cards up here.
        cardObjects = new Dictionary<ObscuredString, GameObject>();
        List<CardData> cardsToSort = new List<CardData>();
        List<int> sortedCounts = new List<int>();


        // All new flags are turned off first and relit below from the current flags.
        for (int i = 0; i < newFlags.Length; i++)
		{
            newFlags[i].SetActive(false);
		}
        foreach (KeyValuePair<ObscuredString, ObscuredInt> pair in currentCollection)
        {
            CardData cData = Factory.GetCardData(pair.Key);

            // The new-card check covers every owned card, filtered out or not, so tabs of hidden
            // colors can still show a flag.
            if (collection.CheckNewFlag(cData.cardName))
            {
                int safecolor = (int)cData.cardColor;
                int secondsafecolor = (int)selectedColor;
                if (safecolor != 0 && safecolor != secondsafecolor)
                    newFlags[safecolor].SetActive(true);
            }
            // Only colors whose filter flag is set reach the sort and the list.
            if(colorFilters[(int)cData.cardColor])
             cardsToSort.Add(cData);
        }

        // LINQ ordering is stable, so the name pass sets the order within equal rarity or time
        // values. Because sortReverse also reverses the name pass, a reversed rarity sort lists
        // names descending inside each rarity.
        switch (sortMode)
        {
            case sortTypes.NAME: cardsToSort = Sort(cardsToSort, sortTypes.NAME);
                break;
            case sortTypes.RARITY:
                cardsToSort = Sort(cardsToSort, sortTypes.NAME);
                cardsToSort = Sort(cardsToSort, sortTypes.RARITY);
                break;
            case sortTypes.TIME:
                cardsToSort = Sort(cardsToSort, sortTypes.NAME);
                cardsToSort = Sort(cardsToSort, sortTypes.TIME);
                break;
        }

        // The color pass always runs ascending and, being stable, groups cards by color while
        // keeping the order from the passes above.
        cardsToSort = Sort(cardsToSort, sortTypes.COLOR);

        // Kept parallel to cardsToSort so index i gives the remaining copies of card i.
        for (int i = 0; i < cardsToSort.Count; i++)
        {
            sortedCounts.Add((int) currentCollection[cardsToSort[i].cardName]);
        }


        for (int i = 0; i < 7; i++)
        {
            if (colorCounts[i] == 0 && !showAllCards)
            {
                factionTabs[i].GetComponent<FactionTab>().Disable();
                factionTexts[i].gameObject.SetActive(false);
                Tooltip tip = factionTabs[i].GetComponentInChildren<Tooltip>();
                // The tooltip is set only in the disabled branch; enabling a tab leaves its
                // tooltip text as it was.
                tip.tooltipText = "You do not possess any " + CardData.cardColorNames[i] + " cards";

            }
            else
            {
                factionTexts[i].text = colorCounts[i].ToString();
                factionTexts[i].gameObject.SetActive(true);
                factionTabs[i].GetComponent<FactionTab>().Enable();
            }
        }
        
        // With no listed cards, the panel is shown with a message naming selectedColor.
        if (cardsToSort.Count == 0)
        {
            noCardsMask.gameObject.SetActive(true);
            noCardsMask.GetComponent<PanelHideShow>().Show();
            TMPro.TextMeshProUGUI text = noCardsMask.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            text.text = "You do not have any " + CardData.cardColorNames[((int)selectedColor)] + " cards";
        }
        else
        {
            // Hide is called only when the panel is active, so it is not hidden again when already
            // down.
            if (noCardsMask.activeInHierarchy)
            {
                noCardsMask.GetComponent<PanelHideShow>().Hide();
            }
        }

        int listCount = cardsToSort.Count;
        // Row count is half the card count plus one: 5 cards give 3 rows, 4 cards give 3 rows, and
        // 0 cards give 1 row. InitCard indexes CardSpots.instance.spots by sort position, so these
        // rows must supply enough spots.
        int loops = (listCount/2) + 1;
        

        for (int i = 0; i < loops; i++)
        {
            GameObject cardGroup = Instantiate(cardGroupPrefab);
            // Each row is created from cardGroupPrefab and its CardSpots are initialized before
            // any card is placed.
            listManager.AddItem(cardGroup, 30, -20);

            CardSpot[] spots = cardGroup.GetComponentsInChildren<CardSpot>();
            foreach (CardSpot spot in spots)
            {
				spot.Initialize();
            }

        }
        int sortIndex = 0;

        for (int i = 0; i < cardsToSort.Count; i++)
        {
            // sortIndex follows i, so the spot index and the delay both follow the sorted order.
            InitCard(cardFadeInTime * sortIndex, cardsToSort[i].cardName, sortedCounts[i], sortIndex);
           
            sortIndex++;

           
        }

        // Spots left without a card are hidden, then LoadingPanelMonitor is marked ready.
        CardSpots.instance.HideEmptySpots();
        GetComponent<LoadingPanelMonitor>().ready = true;

        listScrollRect.normalizedPosition = Vector2.zero;
    }

    /// <summary>
    /// Reuses the cached Card for the name or creates and caches a new one, then puts it in the
    /// spot at spotIndex, shows a new marker once and writes the count label.
    /// </summary>
    private void InitCard(float delay, string cardName, int cardCount, int spotIndex)
    {
        Card cloneCard = null;



        if (cardLibrary.ContainsKey(cardName))
        {
            cloneCard = cardLibrary[cardName];
            cloneCard.gameObject.SetActive(true);
            // Alpha and the disable mask are reset because a click in an earlier pass may have
            // dimmed or masked this cached card.
            cloneCard.GetComponent<CanvasGroup>().alpha = 1;
            cloneCard.cardConfigurator.disableMask.gameObject.SetActive(false);
            cardObjects.Add(cardName, cloneCard.gameObject);
        }
        else
        {
            // New cards are configured in DECK display mode and recorded in both cardObjects and
            // cardLibrary.
            cloneCard = Factory.MakeCard(cardName, shiny: false);
            cloneCard.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
            cloneCard.cardConfigurator.ConfigureAll(cloneCard.cardData);

            cardObjects.Add(cardName, cloneCard.gameObject);
            cardLibrary.Add(cardName, cloneCard);
        }

        CardSpot spot = CardSpots.instance.spots[spotIndex];
		spot.gameObject.SetActive(true);

        CardSpots.instance.AddCard(cloneCard, spot);

		// When the card is new, the marker is shown and the flag is cleared at once, so the next
		// rebuild shows no marker for it.
		Transform newMarker = spot.transform.FindChild("NewMarkerSmall");
		if (newMarker)
		{
			if (collection.CheckNewFlag(cardName))
			{
				newMarker.gameObject.SetActive(true);
				collection.ClearNewFlag(cardName);
			}
			else
			{
				newMarker.gameObject.SetActive(false);
			}
		}

        TMPro.TextMeshProUGUI text = spot.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        // Zero remaining copies dim the card to 0.3 alpha with a red "0 cards" label; 1 gives "1
        // card" and 2 gives "2 cards".
        if (cardCount == 0)
        {
            cloneCard.GetComponent<CanvasGroup>().alpha = 0.3f;
            text.text = "<color=red>" + cardCount + " cards</color>";
        }
        else if (cardCount == 1)
        {
            text.text = cardCount.ToString() + " card";
        }
        else
        {
            text.text = cardCount.ToString() + " cards";
        }
    }

    /// <summary>
    /// Drag callbacks forward to listScrollRect; eventData is cast to PointerEventData, which
    /// throws for any other event data type.
    /// </summary>
    public void DragBegin(Card thisCard, BaseEventData eventData)
    {
        listScrollRect.OnBeginDrag ((PointerEventData)eventData);
        isDragging = true;
    }

    public void DragEnd(Card thisCard, BaseEventData eventData)
    {
		listScrollRect.OnEndDrag ((PointerEventData)eventData);
		isDragging = false;
    }

	public void DragInit(Card thisCard, BaseEventData eventData)
	{
        listScrollRect.OnInitializePotentialDrag((PointerEventData)eventData);
	}

    public void CardDragged(Card thisCard, BaseEventData eventData)
    {
        listScrollRect.OnDrag((PointerEventData)eventData);
    }

    /// <summary>
    /// Sends one copy of the clicked card to the deck when DeckViewer's list is active, or to
    /// CardCombiner otherwise, flying a temporary copy to the target and lowering the remaining
    /// count.
    /// </summary>
    public void CardClicked(Card card)
    {
        // Cleared on every click, so CloseDisableMask suppresses the mask only until the next
        // click.
        disableMaskClosed = false;
        if (cardClickProcessing == true)
        {
            return;
        }
        cardClickProcessing = true;

        if (isDragging == true)
        {
            cardClickProcessing = false;
            return;
        }
        if (card.GetComponent<ShowCardDetail>().dialogShown == true)
        {
            cardClickProcessing = false;
            return;
        }
        // The deck route is taken whenever DeckViewer's list is active, even if no card can be
        // added; then only CheckDisableMask runs.
        if (DeckViewer.instance.listManager.isActiveAndEnabled)
        {
            if (DeckViewer.instance.CanAddCard())
            {
                string cardName = card.cardData.cardName;
                // At least one remaining copy is needed, and the card must currently sit in a
                // spot.
                if (currentCollection[cardName] > 0)
                {
                    CardSpot previousSpot = card.currentCardSpot;
                    if (previousSpot)
                    {

                        // Decremented before the label is rebuilt, so 2 remaining becomes "1 card"
                        // and 1 becomes a red "0 cards".
                        currentCollection[cardName]--;
                        TMPro.TextMeshProUGUI text = previousSpot.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                        int count = currentCollection[cardName];
                        if (count == 0)
                        {
                            text.text = "<color=red>" + count + " cards</color>";
                        }
                        else if (count == 1)
                        {
                            text.text = count.ToString() + " card";
                        }
                        else
                        {
                            text.text = count.ToString() + " cards";
                        }

                        // DeckViewer returns the world position the flying copy moves to.
                        Vector3 destination = DeckViewer.instance.AddCard(cardName);

                        // A separate copy animates to the target, shrinking to scale 0.2, and is
                        // destroyed after cardAnimTime; the listed card stays in place.
                        Card animCard = Factory.MakeCard(card.cardData, shiny: false);
                        animCard.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
                        animCard.ConfigureAll();

                        animCard.transform.position = card.transform.position;
                        animCard.transform.localScale = card.transform.localScale;

                        animCard.transform.DOMove(destination, cardAnimTime).SetEase(Ease.OutQuad);
                        animCard.transform.DOScale(0.2f, cardAnimTime).SetEase(Ease.Linear);
                        animCard.name = "animcard";

                        Destroy(animCard.gameObject, cardAnimTime);

                        Persistent.instance.GetComponent<AudioSource>().PlayOneShot(cardSelectedSound, cardSelectedSoundVolume);

                        // Moving the card container to the last sibling makes it render above its
                        // sibling UI.
                        Factory.instance.cardContainer.SetAsLastSibling();
                        // The listed card is dimmed at zero copies and shown at full alpha
                        // otherwise.
                        if (currentCollection[cardName] == 0)
                        {
                            card.GetComponent<CanvasGroup>().alpha = 0.3f;
                        }
                        else
                        {
                            card.GetComponent<CanvasGroup>().alpha = 1;
                        }
                    }
                    else
                        MyUtils.LogWarning("Card " + cardName + " had no cardspot");

                }
                else
                    MyUtils.LogWarning("current collection count for " + cardName + " = 0");
            }
            else
            {
                CheckDisableMask();
            }
          

        }
        else if (CardCombiner.instance.CanAddCard())
        {
             string cardName = card.cardData.cardName;
                if (currentCollection[cardName] > 0)
                {
                    CardSpot previousSpot = card.currentCardSpot;
                    if (previousSpot)
                    {

                        currentCollection[cardName]--;
                        TMPro.TextMeshProUGUI text = previousSpot.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                        int count = currentCollection[cardName];
                        if (count == 0)
                        {
                            text.text = "<color=red>" + count + " cards</color>";
                        }
                        else if (count == 1)
                        {
                            text.text = count.ToString() + " card";
                        }
                        else
                        {
                            text.text = count.ToString() + " cards";
                        }
                        CardSpot destinationSpot = CardCombiner.instance.AddCard(cardName);
                        Vector3 destination = destinationSpot.transform.position;

                        Card animCard = Factory.MakeCard(card.cardData, shiny: false);
                        animCard.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
                        animCard.ConfigureAll();

                        animCard.transform.position = card.transform.position;
                        animCard.transform.localScale = card.transform.localScale;

                        animCard.transform.DOMove(destinationSpot.transform.position, cardAnimTime).SetEase(Ease.OutExpo);
                        animCard.transform.DOScale(destinationSpot.transform.localScale, cardAnimTime);
                        animCard.name = "animcard";

                        Destroy(animCard.gameObject, cardAnimTime);

                        Persistent.instance.GetComponent<AudioSource>().PlayOneShot(cardSelectedSound, cardSelectedSoundVolume);

					Factory.instance.cardContainer.SetAsLastSibling();

					if (currentCollection[cardName] == 0)
					{
						card.cardConfigurator.disableMask.gameObject.SetActive(true);
					}
                }
            }
        
        }
        // Cleared after both routes so the next click is accepted.
        cardClickProcessing = false;
    }

    /// <summary>
    /// Returns copies to the list. A known name gets its count raised and its card unmasked,
    /// undimmed and relabelled in place; an unknown name triggers a full RefreshAll.
    /// </summary>
    public void AddCard(string cardName, int count = 1)
    {

        if (currentCollection.ContainsKey(cardName))
        {
            currentCollection[cardName] += count;

            // Cards filtered out of the list are absent from cardObjects, so only their count
            // changes.
            if (cardObjects.ContainsKey(cardName))
            {
                GameObject obj = cardObjects[cardName];
                if (obj)
                {
                    Card card = obj.GetComponent<Card>();
                    if (card)
                    {
                        CanvasGroup cg = card.GetComponent<CanvasGroup>();
                        if (cg)
                        {
                            cg.alpha = 1;
                        }
                        card.cardConfigurator.disableMask.gameObject.SetActive(false);

                        CardSpot spot = card.currentCardSpot;
                        if (spot)
                        {
                            TMPro.TextMeshProUGUI text = spot.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                            if (text)
                            {
                                int count2 = currentCollection[cardName];
                                if (count2 == 1)
                                {
                                    text.text = count2.ToString() + " card";
                                }
                                else
                                {
                                    text.text = count2.ToString() + " cards";
                                }
                            }
                        }
                    }
                }
            }

            // Any add for a known name hides the collection disable mask.
            if (collectionDisableMask)
            {
                collectionDisableMask.GetComponent<PanelHideShow>().Hide();
            }
        }
        else
        {
            MyUtils.Log("add card refreshing all");
            StartCoroutine(RefreshAll(0));
        }
    }

    /// <summary>
    /// Shows the mask when the deck cannot take more cards, unless the player closed it since the
    /// last click.
    /// </summary>
    public void CheckDisableMask()
    {
        if (disableMaskClosed == true)
        {
            collectionDisableMask.SetActive(false);
            return;
        }
        if (!DeckViewer.instance.CanAddCard())
        {
            collectionDisableMask.gameObject.SetActive(true);
            collectionDisableMask.GetComponent<PanelHideShow>().Show();
        }
    }

    /// <summary>
    /// Flips one color's visibility and rebuilds; turning every flag off leaves an empty list with
    /// the no-cards panel.
    /// </summary>
    public void ToggleFilter(int colorID)
    {
        colorFilters[colorID] = !colorFilters[colorID];
        Refresh();
        MyUtils.Log("Color filter " + colorID + " set to " + colorFilters[colorID]);
    }

    public void SelectColor(int colorID)
    {
        // Choosing the faction that is already selected and shown alone does nothing, which
        // avoids a needless rebuild.
        if (colorID == (int)selectedColor && colorFilters[colorID] && colorFilters.Count(f => f) == 1)
            return;
        // Selecting a color shows that color alone and clears its new flag.
        selectedColor = (CardData.cardColors)colorID;

        newFlags[colorID].SetActive(false);

        for(int i = 0; i < 7; i++)
		{
            if (i == colorID)
                colorFilters[i] = true;
            else
                colorFilters[i] = false;
		}

        CardData.cardColors color = (CardData.cardColors)colorID;
        filterText.text = CardData.cardColorNames[(int)color] + " Cards";
        Refresh();
    }

    /// <summary>
    /// Shows every color but leaves selectedColor unchanged, so that color's new flag stays
    /// suppressed.
    /// </summary>
    public void ShowAll()
    {
        for (int i = 0; i < 7; i++)
            { colorFilters[i] = true; }

        filterText.text = "All Factions";
        Refresh();
    }

    /// <summary>
    /// Choosing the active sort flips the direction; choosing another sort keeps the current
    /// direction. Both values are saved before rebuilding.
    /// </summary>
    public void SortRarity()
    {
        if (sortMode != sortTypes.RARITY)
        {
            sortMode = sortTypes.RARITY;
        }
        else
        {
            sortReverse = !sortReverse;
        }
        PlayerPrefs.SetInt("sortMode", (int)sortMode);
        if (sortReverse)
        {
            PlayerPrefs.SetInt("sortReverse", 1);
        }
        else
        {
            PlayerPrefs.SetInt("sortReverse", 0);
        }
        Refresh();
    }

    /// <summary>
    /// Same pattern as SortRarity, applied to the time sort.
    /// </summary>
    public void SortTime()
    {
        if (sortMode != sortTypes.TIME)
        {
            sortMode = sortTypes.TIME;
        }
        else
        {
            sortReverse = !sortReverse;
        }
        PlayerPrefs.SetInt("sortMode", (int)sortMode);
        if (sortReverse)
        {
            PlayerPrefs.SetInt("sortReverse", 1);
        }
        else
        {
            PlayerPrefs.SetInt("sortReverse", 0);
        }
        Refresh();
    }

    /// <summary>
    /// Same pattern as SortRarity, applied to the name sort.
    /// </summary>
    public void SortName()
    {
        if (sortMode != sortTypes.NAME)
        {
            sortMode = sortTypes.NAME;
        }
        else
        {
            sortReverse = !sortReverse;
        }
        PlayerPrefs.SetInt("sortMode", (int)sortMode);
        if (sortReverse)
        {
            PlayerPrefs.SetInt("sortReverse", 1);
        }
        else
        {
            PlayerPrefs.SetInt("sortReverse", 0);
        }
        Refresh();
    }

    /// <summary>
    /// Returns a new list ordered by one key; sortReverse makes the order descending for every type
    /// except COLOR. The query's select into select passes each element through unchanged.
    /// </summary>
    private List<CardData> Sort(List<CardData> cards, sortTypes type)
    {
        IEnumerable<CardData> reOrg = null;
        switch (type)
        {
            case sortTypes.COLOR: 
                reOrg =
                from o in cards
                orderby o.cardColor ascending
                select o into op
                select op;
                break;

            case sortTypes.NAME: if (sortReverse)
                {
                    reOrg =
                from o in cards
                orderby o.cardName descending
                select o into op
                select op;
                }
                else
                {
                    reOrg =
                from o in cards
                orderby o.cardName ascending
                select o into op
                select op;
                }
                break;

            case sortTypes.RARITY: if (sortReverse)
                {
                    reOrg =
                from o in cards
                orderby o.rarity descending
                select o into op
                select op;
                }
                else
                {
                    reOrg =
                from o in cards
                orderby o.rarity ascending
                select o into op
                select op;
                }
                break;

            case sortTypes.TIME: if (sortReverse)
                {
                    reOrg =
                from o in cards
                orderby o.playTime descending
                select o into op
                select op;
                }
                else
                {
                    reOrg =
                from o in cards
                orderby o.playTime ascending
                select o into op
                select op;
                }
                break;
        }

        return reOrg.ToList();
    }
    /// <summary>
    /// Hides the mask and sets disableMaskClosed so CheckDisableMask keeps it hidden until the next
    /// click.
    /// </summary>
    public void CloseDisableMask()
    {
		collectionDisableMask.GetComponent<PanelHideShow>().Hide();
        disableMaskClosed = true;
    }

    /// <summary>
    /// Returns the remaining count after deck copies and clicks are subtracted, or 0 for a name not
    /// in currentCollection.
    /// </summary>
    public int GetCurrentCardCount(string cardName)
    {
        if (currentCollection.ContainsKey(cardName))
        {
            return currentCollection[cardName];
        }

        return 0;
    }

    /// <summary>
    /// Calls GetAllCards or RemoveAllCards on the collection with argument 0, then recounts with
    /// RefreshAll; the flag also controls whether zero-count tabs stay enabled.
    /// </summary>
    public void ToggleAllCards()
    {
        showAllCards = !showAllCards;
        if (showAllCards)
        {
            collection.GetAllCards(0);
            DelayedRefreshAll(0);
        }
        else
        {
            collection.RemoveAllCards(0);
            DelayedRefreshAll(0);
        }
    }

    // Clean up resources before exiting
    public void ExitScene()
    {

        // Only cards placed by the latest Refresh are in cardObjects, so cached cards of
        // filtered-out colors are not visited here.
        foreach (KeyValuePair<ObscuredString, GameObject> entry in this.cardObjects)
        {
            if( entry.Value ) {
                Card card = entry.Value.GetComponent<Card> ();
                if (card) {
                    card.CleanUp ();
                }
            }
        }

        // The level load starts only after CleanUp has run on each listed card.
        LevelManager.instance.LoadLastMainLevelFade(); 
    }
}
