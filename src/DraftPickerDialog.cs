/*
 * Runs a tourney card draft and hero pick. Show resets the panel, makes a fresh pack and deck,
 * then either draws the first offer or asks the server for a saved build, whose reply arrives in
 * DraftBuildRetrieved. DrawNextCards fills every draw spot with a card of one forced rarity, and
 * CardClicked adds the pick to the deck, saves the partial build, clears the spots and draws again
 * until numCardPicks picks are made. DraftComplete, HideArmy and ShowHeroes then move on to the
 * hero choice, and SelectHero hands the deck and hero to the Player and saves, with StoreResponse
 * retrying until the save succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class DraftPickerDialog : MonoBehaviour
{
    public static DraftPickerDialog instance;

    /// <summary>
    /// Total picks in a draft. It also bounds the index into pickRarities, so pickRarities needs at
    /// least this many entries.
    /// </summary>
    public int numCardPicks;
    int curCardPick;
    /// <summary>
    /// Base rarity for each pick, indexed by curCardPick, before the tourney's rarity rule adjusts
    /// it.
    /// </summary>
    public CardData.cardRarities[] pickRarities;
    /// <summary>
    /// Overwritten from the tourney data in Show. Depending on rarityType it acts as a cap, a floor
    /// or the only rarity allowed.
    /// </summary>
    public CardData.cardRarities maxRarity;
    /// <summary>
    /// Each spot shows one offered card, so the number of spots is the number of choices per pick.
    /// </summary>
    public CardSpot[] drawSpots;

    List<HeroData> heroPrefabs;

    public HeroData chosenHero;
    public List<HeroData> heroes;

    public TextMeshProUGUI countText;
    public ItemListManager armyList;
    public ItemListManager heroList;

    public Deck deckPrefab;
    Deck playDeck;

    public Pack draftPackPrefab;
    Pack draftPack;

    TourneyData myData;

    public DeckItem deckItemPrefab;
    public HeroItem heroItemPrefab;

    public Transform animDest;
    public Vector3 animOffset;
    public float animTime = 1f;
    public GameObject armyGroup;
    public GameObject heroGroup;

    public TextMeshProUGUI draftCompleteText;

    public SimpleButton chooseHeroButton;

    public GameObject endLock;

    public TextMeshProUGUI errorText;

    public bool resumingFromCrash;

    /// <summary>
    /// Cards instantiated into the draw spots, kept so that ClearCards can destroy them.
    /// </summary>
    List<Card> madeCards;

    public void Show( TourneyData data, bool resume )
    {
        // The static instance is set here rather than in Awake, so it only points at this dialog
        // once the dialog has been shown.
        instance = this;

        madeCards = new List<Card>();

        myData = data;

        GetComponent<PanelHideShow>().ShowAll();

        MyUtils.Log("showing tourney dialog - resume = " + resume, false);
        errorText.text = string.Empty;

        // Any deck or hero that SelectHero gave the Player in an earlier draft is destroyed, so
        // each draft starts without them.
        if (Player.instance.draftDeck != null)
        {
            Destroy(Player.instance.draftDeck.gameObject);
        }
        if (Player.instance.draftHero != null)
        {
            Destroy(Player.instance.draftHero.gameObject);
        }

        draftPack = Instantiate(draftPackPrefab);

        playDeck = Instantiate(deckPrefab);

        // Without tourney data the pack keeps its prefab faction settings and maxRarity keeps its
        // inspector value. MONO_FACTION limits the pack to faction1, DUEL_FACTION to faction1 and
        // faction2, and any other type leaves the pack unchanged.
        if ( myData )
        { 
            maxRarity = myData.maxRarity;
            if ( myData.type == TourneyData.types.MONO_FACTION )
            {
                draftPack.allFactions = false;
                draftPack.specificFaction = myData.faction1;
            }
            else if ( myData.type == TourneyData.types.DUEL_FACTION )
            {
                draftPack.allFactions = false;
                draftPack.twoFaction = true;
                draftPack.specificFaction = myData.faction1;
                draftPack.secondaryFaction = myData.faction2;
            }
        }

        armyGroup.SetActive( true );
        heroGroup.SetActive(false);
        endLock.SetActive(false);
        armyList.ClearItems();
        ClearCards();

        // Both groups are made visible and clickable again, because HideArmy and SelectHero faded
        // them out and turned off their raycasts in a previous run.
        CanvasGroup cg = armyGroup.GetComponent<CanvasGroup>();
        cg.blocksRaycasts = true;
        cg.alpha = 1f;
        cg = heroGroup.GetComponent<CanvasGroup>();
        cg.blocksRaycasts = true;
        cg.alpha = 1f;


        draftCompleteText.gameObject.SetActive(false);
        chooseHeroButton.gameObject.SetActive(false);

        curCardPick = 0;

        
        // On resume nothing is drawn yet. Drawing waits for the server's answer in
        // DraftBuildRetrieved, or DraftBuildRetrieveFailed closes the dialog.
        if ( resume )
        {
            ServerManager.instance.GetTourneyBuild();
        }
        else
        {
            DrawNextCards();
        }
    }

    /// <summary>
    /// Offers the next set of choices for pick curCardPick. That value must be below numCardPicks,
    /// since it indexes pickRarities.
    /// </summary>
    public void DrawNextCards()
    {
        countText.text = "Choose cards to build your army.\nYou have <color=white>" + (numCardPicks - curCardPick) + "</color> cards left.";
        
        MyUtils.Log("cur card pick = " + curCardPick + " numCardPicks = " + numCardPicks, false);

        CardData.cardRarities raritiesToUse = pickRarities[curCardPick];

        // With MAX_RARITY and maxRarity RARE, a LEGENDARY entry drops to RARE. With MIN_RARITY, a
        // COMMON entry rises to RARE. ONLY_RARITY ignores the table entry. The comparisons rely on
        // the enum's declared order.
        if ( myData )
        switch ( myData.rarityType)
        {
            case TourneyData.rarityTypes.MAX_RARITY:
                if ( raritiesToUse > maxRarity )
                {
                    raritiesToUse = maxRarity;
                }
                break;
            case TourneyData.rarityTypes.MIN_RARITY:
                if ( raritiesToUse < maxRarity )
                {
                    raritiesToUse = maxRarity;
                }
                break;
            case TourneyData.rarityTypes.ONLY_RARITY:
                raritiesToUse = maxRarity;
                break;
        }

        // Only slot 0 of each chance array is touched. Every rarity is zeroed and the chosen one
        // is set to 1, which forces the rarity of the pack's first card; that card is the only one
        // used below.
        draftPack.commonChances[0] = 0f;
        draftPack.uncommonChances[0] = 0f;
        draftPack.rareChances[0] = 0f;
        draftPack.ultraRareChances[0] = 0f;
        draftPack.legendaryChances[0] = 0f;

        switch( raritiesToUse)
        {
            case CardData.cardRarities.COMMON:
                draftPack.commonChances[0] = 1f;
                break;
            case CardData.cardRarities.UNCOMMON:
                draftPack.uncommonChances[0] = 1f;
                break;
            case CardData.cardRarities.RARE:
                draftPack.rareChances[0] = 1f;
                break;
            case CardData.cardRarities.ULTRARARE:
                draftPack.ultraRareChances[0] = 1f;
                break;
            case CardData.cardRarities.LEGENDARY:
                draftPack.legendaryChances[0] = 1f;
                break;
        }

        // For each spot the pack is re-rolled until its first card's name differs from the cards
        // in earlier spots. The failsafe stops after 11 draws and uses the last draw anyway, so a
        // small pool cannot loop forever but may repeat a card.
        for (int i=0;i<drawSpots.Length;i++)
        {

            bool valid = true;
            int failsafe = 0;
            List<CardData> cards;
            do
            {
                valid = true;
                cards = draftPack.GetCards();
                for ( int j=0;j<i;j++)
                {
                    if (drawSpots[j].cards[0].cardData.cardName == cards[0].cardName)
                    {
                        valid = false;
                        break;
                    }
                }
                failsafe++;
                if (failsafe > 10)
                {
                    break;
                }
            } while (!valid );

            Card card = Factory.MakeCard(cards[0], true);
            card.transform.SetParent(drawSpots[i].transform);
            card.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
            card.ConfigureAll();
            // A spot first shown this frame has not started; its Start would clear the card it holds.
            drawSpots[i].Initialize();
            drawSpots[i].add(card, true);
            drawSpots[i].GetComponent<FadeInOnEnable>().DoFade();
            // The card is tracked so ClearCards can destroy it when the pick is made.
            madeCards.Add(card);
        }

    }

    /// <summary>
    /// Destroys every card that DrawNextCards made and empties each spot. It runs before every new
    /// offer and from Show.
    /// </summary>
    void ClearCards( )
    {
        for ( int i=0;i<madeCards.Count;i++)
        {
            Destroy(madeCards[i].gameObject );
        }
        madeCards = new List<Card>();
        for (int i = 0; i < drawSpots.Length; i++)
        {
            drawSpots[i].ClearSpot();
        }
    }


    public void CardClicked( Card whichCard )
    {
        // Once all picks are made, further clicks are ignored.
        if (curCardPick >= numCardPicks)
        {
            return;
        }

        // The card added to the deck is the CardData that Factory returns for the clicked card's
        // name.
        CardData cardData = Factory.GetCardData( whichCard.cardData.cardName );

        playDeck.Add(cardData);

        curCardPick++;

        Transform dest = animDest;

        SoundPlayer.instance.Play("menu_slide", 0.5f);

        // If the army list already has a row for this card, its count goes up instead of a new row
        // being added. For example, a row with runningCount 2 becomes 3.
        bool foundIt = false;
        for ( int i=0;i<armyList.items.Count;i++)
        {
            DeckItem di = armyList.items[i].GetComponent<DeckItem>();
            if (di.cardData.cardName == whichCard.cardData.cardName)
            {
                di.SetCount(di.runningCount + 1);
                armyList.ScrollToItem(di.gameObject);
                foundIt = true;
                di.Flash(0.5f);
                break;
            }
        }

        // A new row appears 0.3 seconds later through AddCard, which scrolls to the end again once
        // the row exists.
        if (!foundIt )
        {
            StartCoroutine(AddCard( cardData, 0.3f));
            armyList.ScrollToEnd();
        }
        // A separate copy flies from the clicked card to animDest, shrinking to 0.4 scale and
        // fading to 0.4 alpha over animTime, and is destroyed after animTime. It is parented to
        // the dialog, so ClearCards, which only destroys madeCards, does not remove it.
        Card card = Factory.MakeCard(cardData, false);
        card.transform.SetParent(transform);
        card.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
        card.ConfigureAll();
        card.transform.position = whichCard.transform.position;
        card.transform.localScale = whichCard.transform.localScale;

        card.transform.DOMove(dest.position,animTime).SetEase(Ease.OutQuad);
        card.transform.DOScale(0.4f, animTime).SetEase(Ease.Linear);
        card.GetComponent<CanvasGroup>().DOFade(0.4f, animTime).SetEase(Ease.Linear);


        card.gameObject.name = "animcard";
        Destroy(card.gameObject, animTime);

        // This runs only after the copy has read the clicked card's position and scale, because
        // ClearCards destroys the clicked card.
        ClearCards();

        // The partial build is saved after every pick; a resumed Show fetches this saved build.
        ServerManager.instance.SetTourneyBuild(playDeck);

        if ( curCardPick == numCardPicks )
        {
            DraftComplete();
        }
        else
        {
            DrawNextCards();
        }
    }

    /// <summary>
    /// Adds one army list row with count 1 after the given delay. New picks use a 0.3 second delay
    /// and a resume uses 0.
    /// </summary>
    IEnumerator AddCard(CardData card, float delay )
    {
        yield return new WaitForSeconds(delay);
        DeckItem di = Instantiate(deckItemPrefab);
        di.Configure(card);
        di.SetCount(1);
        di.Flash(0.5f);

        armyList.AddItem(di.gameObject);
        armyList.ScrollToEnd();
    }

    /// <summary>
    /// Besides the cards in the spots, this destroys every Card still under the dialog, including
    /// the flying copy from the last pick, which ends its animation early. The hero button fades in
    /// after a 0.5 second delay.
    /// </summary>
    void DraftComplete()
    {
        ClearCards();
        Card[] cards = GetComponentsInChildren<Card>();
        for ( int i=0;i<cards.Length;i++)
        {
            Destroy(cards[i].gameObject);
        }
        countText.text = "Choose cards to build your army.\nYou have <color=white>0</color> cards left.";
        draftCompleteText.gameObject.SetActive(true);
        draftCompleteText.transform.localScale = Vector3.one * 0.5f;
        draftCompleteText.DOScale(1f,0.5f).SetEase( Ease.InExpo );
        chooseHeroButton.gameObject.SetActive(true);
        SoundPlayer.instance.Play("event_2", 0.5f);
        chooseHeroButton.GetComponent<CanvasGroup>().alpha = 0f;

        chooseHeroButton.GetComponent<CanvasGroup>().DOFade(1f, 0.5f).SetDelay(0.5f);

    }

    /// <summary>
    /// The army group stops taking input at once and fades out after a 0.5 second delay. Its
    /// completion calls ShowHeroes, while the hero button fades out at the same time.
    /// </summary>
    public void HideArmy()
    {
        CanvasGroup cg = armyGroup.GetComponent<CanvasGroup>();
        cg.blocksRaycasts = false;
        cg.DOFade(0f, 0.5f).SetDelay(0.5f).OnComplete(ShowHeroes);
        cg = chooseHeroButton.GetComponent<CanvasGroup>();
        cg.DOFade(0f, 0.5f);
    }

    /// <summary>
    /// Lists the player's heroes, filtered by the tourney's faction rule and skipping prototypes.
    /// Each listed hero is an instantiated copy set to level 20.
    /// </summary>
    void ShowHeroes()
    {
        armyGroup.SetActive(false);
        SoundPlayer.instance.Play("event_3", 0.5f);
        chooseHeroButton.gameObject.SetActive(false);
        draftCompleteText.DOFade(0f, 0.5f);

        countText.text = "Choose your <color=white>hero</color>!";
        countText.transform.localScale = Vector3.one * 1.5f;
        countText.DOScale(1f, 0.5f).SetDelay(0.5f);

        heroGroup.SetActive(true);
        heroGroup.transform.localScale = Vector3.one * 0.5f;
        heroGroup.transform.DOScale(1f, 0.5f);
        heroPrefabs = HeroManager.instance.GetPlayerHeroes();

        heroList.ClearItems();
        heroes = new List<HeroData>();

        // num counts only heroes that are added, so filtered heroes add no delay. The third row
        // added starts fading in at 0.75 seconds.
        int num = 0;
        for ( int i=0;i<heroPrefabs.Count;i++)
        {
            bool addIt = true;

            if ( myData )
            switch( myData.type)
            {
                case TourneyData.types.MONO_FACTION:
                    if ( heroPrefabs[i].heroRace != myData.faction1 )
                    {
                        addIt = false;
                    }
                    break;
                case TourneyData.types.DUEL_FACTION:
                    if ( heroPrefabs[i].heroRace != myData.faction1 && heroPrefabs[i].heroRace != myData.faction2 )
                    {
                        addIt = false;
                    }
                    break;
            }

            if ( heroPrefabs[i].prototype )
            {
                addIt = false;
            }
            if ( addIt )
            {
                num++;
                HeroData hero = Instantiate(heroPrefabs[i]);
                hero.level = 20;
                HeroItem hi = Instantiate(heroItemPrefab);
                hi.heroData = hero;
                heroList.AddItem(hi.gameObject);
                hi.Configure();
                CanvasGroup cgroup = hi.GetComponent<CanvasGroup>();
                cgroup.alpha = 0f;
                cgroup.DOFade(1f, 0.5f).SetDelay( num* 0.25f );
            }
        }
    }

    /// <summary>
    /// Fades out the hero list, shows endLock, and gives the Player an instantiated copy of the
    /// chosen hero at level 20 together with playDeck, parenting both under the Player. The next
    /// Show destroys them.
    /// </summary>
    public void SelectHero(HeroItem hero)
    {
        CanvasGroup cg = heroGroup.GetComponent<CanvasGroup>();
        cg.blocksRaycasts = false;
        cg.DOFade(0f, 0.5f);
        countText.text = string.Empty;
        endLock.gameObject.SetActive(true);
        endLock.transform.localScale = Vector3.one * 0.5f;
        endLock.transform.DOScale(1f, 0.3f);

        chosenHero = Instantiate(hero.heroData);

        playDeck.transform.SetParent(Player.instance.transform);
        Player.instance.draftDeck = playDeck;
        chosenHero.transform.SetParent(Player.instance.transform);
        chosenHero.level = 20;
        chosenHero.ConfigureSpecials();
        Player.instance.draftHero = chosenHero;

        for (int i=0;i<heroes.Count;i++)
        {
            Destroy(heroes[i].gameObject);
        }

        // The reply handler is registered by method name on this object before SaveImmediately, so
        // the result reaches StoreResponse.
        PlayerSaveManager.instance.SetStoreResponse(gameObject, "StoreResponse");
        PlayerSaveManager.instance.SaveImmediately(false);
        SoundPlayer.instance.Play("event_2", 0.5f);

    }

    /// <summary>
    /// "success" joins the tourney and closes the dialog after 1.5 seconds. "delayed" retries
    /// without a message. Any other reply is shown in errorText and also retried, with no retry
    /// limit.
    /// </summary>
    public void StoreResponse(string message)
    {
        MyUtils.Log("store response to draft picker dialog = " + message, false);
        if (message == "success")
        {
            TourneyManager.instance.JoinTourney(true);
            StartCoroutine(CloseDialog());
        }
        else if ( message == "delayed")
        {
            StartCoroutine(RetryStore());
        }
        else
        {
            errorText.text = "Unable to contact game server (" + message + ") ... retrying.";
            StartCoroutine(RetryStore());
        }
    }

    /// <summary>
    /// Waits one second, then registers the callback again before each new save attempt.
    /// </summary>
    IEnumerator RetryStore()
    {
        MyUtils.Log("Retrying tourney deck store...", false);
        yield return new WaitForSeconds(1f);
        PlayerSaveManager.instance.SetStoreResponse(gameObject, "StoreResponse");
        PlayerSaveManager.instance.SaveImmediately(false);
    }

    IEnumerator CloseDialog()
    {
        yield return new WaitForSeconds(1.5f);
        GetComponent<PanelHideShow>().HideAll();
    }

    /// <summary>
    /// Handles the reply to GetTourneyBuild. A non-empty restored deck is copied into playDeck and
    /// sets the pick count to its card count, so 7 restored cards with 30 picks leaves 23 to draw.
    /// The restored object is then destroyed.
    /// </summary>
    public void DraftBuildRetrieved( Deck restoredDeck )
    {
        if (restoredDeck != null && restoredDeck.cards.Count > 0)
        {
            playDeck.Copy(restoredDeck);
            curCardPick = restoredDeck.cards.Count;
            Destroy(restoredDeck.gameObject);
        }
        else
        {
            playDeck.Clear();
            curCardPick = 0;
        }

        // Each deck card gets its own row with count 1. Unlike CardClicked, rows are not merged,
        // so a card picked twice shows two rows.
        for (int i = 0; i < playDeck.cards.Count; i++)
        {
            StartCoroutine(AddCard(playDeck.cards[i],0f));
        }

        // Compares against numCardPicks.
        if ( curCardPick < numCardPicks )
        {
            DrawNextCards();
        }
        else
        {
            // A build that is already full goes straight to the hero list, without DraftComplete's
            // message or button.
            ShowHeroes();
        }

    }

    /// <summary>
    /// Closes the dialog after 1.5 seconds and shows the server's error message in a popup.
    /// </summary>
    public void DraftBuildRetrieveFailed(string errorMessage)
    {
        StartCoroutine(CloseDialog());
        NotifyPopup.instance.Show("Unable to retrieve draft deck: " + errorMessage);
    }


    /// <summary>
    /// Same closing path as a failed retrieve, but reporting that the save failed.
    /// </summary>
    public void StoreTourneyDeckFailed(string errorMessage)
    {
        StartCoroutine(CloseDialog());
        NotifyPopup.instance.Show("Unable to save draft deck: " + errorMessage);
    }

}
