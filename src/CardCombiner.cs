/*
 * Holds a row of card spots that the player fills from the collection viewer, and turns four cards
 * into one new card. Each add or removal runs CheckSpots, which sets the shared flags and the
 * button state; ShowConfirmDialog and GetGemPrice then read those flags. CombineCards checks
 * fullness and rarity again by itself. It then either picks the card whose precursor is the placed
 * card, or picks a random card of the same rarity. Finally it shows the result, updates the
 * Collection, destroys the source cards and saves. ShowConfirmDialog, CombineCards and its logging
 * read spots 0 to 3 directly, so at least four spots are required.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;

public class CardCombiner : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened combiner.
    /// </summary>
    public static CardCombiner instance;

    public SimpleButton combinerButton;
    public TextMeshProUGUI errorText;
    public TextMeshProUGUI buttonText;
    public GameObject disableMask;
    public CardSpot[] combinerSpots;
    public GameObject cardCombinedDialog;
    public GameObject modalBlock;
    public AudioClip cardClickedSound;
    public TextMeshProUGUI cardRarityText;
    public CombinerConfirm confirmDialog;

    /// <summary>
    /// These five flags are written only by CheckSpots and describe the spots as of its last run.
    /// Until CheckSpots runs again they can be stale.
    /// </summary>
    bool allFull;
    bool tiersMatching;
    bool baseTier;
    bool allSame;
    bool isUpgradable;

    /// <summary>
    /// Cached from combinerSpots in Start. Before Start it is 0, so CanAddCard returns false and
    /// AddCard returns null.
    /// </summary>
    int numSpots;

    public float cardClickedVolume = 0.5f;

    /// <summary>
    /// Both arrays are indexed by the rarity enum cast to int, so that value must lie in 0 to 4.
    /// For example, a rarity with value 2 costs 30 to upgrade or 15 to gamble.
    /// </summary>
    public int[] upgradePrices = new int[] { 2, 8, 30, 350, 500 };
    public int[] gamblePrices = new int[]{ 1, 4, 15, 60, 250 }; 

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        numSpots = combinerSpots.Length;
        // Starts in the same state that CheckSpots sets when the spots are not all full.
        buttonText.text = "Combine Cards";
        combinerButton.Disable();
	}

    void OnEnable()
    {
        disableMask.SetActive(false);
    }

    public bool CanAddCard()
    {
        // Stops at the first empty spot. Returns false when every spot is full or when numSpots is
        // 0.
        for (int i = 0; i < numSpots; ++i)
        {
            if (combinerSpots[i].isEmpty())
            {
                return true;
            }
        }

        return false;
    }

    public CardSpot AddCard(string cardName)
    {
        // Fills only the first empty spot and returns that spot, or null when every spot is full.
        for (int i = 0; i < numSpots; ++i)
        {
            if (combinerSpots[i].isEmpty())
            {
                Card newCard = Factory.MakeCard(cardName);
                newCard.transform.SetParent(this.transform, false);
                combinerSpots[i].add(newCard, true);
                // Scale is copied from the spot after adding, so the card matches the spot's size.
                newCard.transform.localScale = combinerSpots[i].transform.localScale;
                newCard.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
                newCard.ConfigureAll();
                // Hidden at first, then faded to full opacity over 0.2 s after a 0.5 s delay.
                newCard.GetComponent<CanvasGroup>().alpha = 0;
                newCard.GetComponent<CanvasGroup>().DOFade(1, 0.2f).SetDelay(0.5f);

                // Rechecking after each add lets the button and message react as soon as the last
                // spot fills.
                CheckSpots();

                return combinerSpots[i];
            }
        }

        // combiner full
        return null;
    }

    public void CardClicked(Card card)
    {
        // The clicked card goes back to the viewer's count before it leaves its spot.
        CollectionViewer.instance.AddCard(card.cardData.cardName, 1);
        card.currentCardSpot.remove(card);
        card.GetComponent<CanvasGroup>().DOFade(0, 0.30f);
        // Raycasts are blocked at once so the fading card cannot be clicked a second time.
        // Destruction waits 0.5 s so the 0.3 s fade can finish.
        card.GetComponent<CanvasGroup>().blocksRaycasts = false;
        Destroy(card.gameObject, 0.5f);
        CheckSpots();

        SoundPlayer.instance.Play(cardClickedSound, cardClickedVolume, false);
    }

    public void ReturnCards()
    {
        MyUtils.Log("returning cards");

        // Only the first card of each full spot is returned, and it is destroyed at once without a
        // fade. Empty spots are skipped.
        for (int i = 0; i < numSpots; ++i)
        {
            if (combinerSpots[i].isFull())
            {
                Card toReturn = combinerSpots[i].cards[0];

                MyUtils.Log("combiner returning card " + toReturn.cardData.cardName);
                CollectionViewer.instance.AddCard(toReturn.cardData.cardName, 1);
                toReturn.currentCardSpot.remove(toReturn);
                Destroy(toReturn.gameObject);
            }
        }

        // The viewer is refreshed once after all cards are returned, then the spots are checked
        // again to reset the button.
        CollectionViewer.instance.DelayedRefreshAll(0);
        CheckSpots();
    }

    void CheckSpots()
    {
        CardData.cardRarities tierToMatch = CardData.cardRarities.COMMON;
        string nameToMatch = string.Empty;

        allFull = true;
        tiersMatching = true;
        baseTier = false;
        allSame = true;
        isUpgradable = false;

        // The loop breaks at the first empty spot, leaving allFull false. Any flags already set
        // reflect only the spots before it.
        for (int i = 0; i < numSpots; ++i)
        {
            if (combinerSpots[i].isEmpty())
            {
                allFull = false;
                break;
            }
            else
            {
                // baseTier marks that a first card has been seen. That card's rarity becomes the
                // one every later card must match.
                if (!baseTier)
                {
                    baseTier = true;
                    tierToMatch = combinerSpots[i].cards[0].cardData.rarity;
                }
                else
                {
                    if (combinerSpots[i].cards[0].cardData.rarity != tierToMatch)
                    {
                        tiersMatching = false;
                    }
                }

                // The first card's name and its evolvable flag are taken while nameToMatch is
                // still empty. Later cards only clear allSame.
                if (nameToMatch == string.Empty)
                {
                    nameToMatch = combinerSpots[i].cards[0].cardData.cardName;
                    isUpgradable = combinerSpots[i].cards[0].cardData.evolvable;
                }
                else
                {
                    if (combinerSpots[i].cards[0].cardData.cardName != nameToMatch)
                    {
                        allSame = false;
                    }
                }
            }
        }

        // if all spots are full... 
        if (allFull)
        {


            // if the tiers match...
            if (tiersMatching)
            {
                // Four copies of one card upgrade only if that card is evolvable. Four different
                // names of one rarity switch the button to Gamble.
                if (allSame)
                {
                    if (isUpgradable)
                    {
                        combinerButton.Enable();
                        buttonText.text = "Combine Cards";
                        errorText.text = "click combine to upgrade";
                    }
                    else
                    {
                        // This branch and the mixed-rarity branch do not set buttonText, so the
                        // button keeps its last label.
                        combinerButton.Disable();
                        errorText.text = "<color=red>this card is not upgradable</color>";
                    }
                }
                else
                {
                    combinerButton.Enable();
                    errorText.text = "click gamble to get a different card";
                    buttonText.text = "Gamble";
                }
            }
            else
            {
                combinerButton.Disable();
                errorText.text = "<color=red>cards must have the same rarity</color>";
            }
        }
        else
        {
            errorText.text = "add 4 cards to combine them";
            buttonText.text = "Combine Cards";
            combinerButton.Disable();
        }
    }

    public void ShowConfirmDialog()
    {
        // Relies on the flags from the last CheckSpots. A result card is shown only for an
        // upgrade; for a gamble it stays null because the outcome is random.
        confirmDialog.gameObject.SetActive(true);
        CardData resultCard = null;
        CardData.cardRarities rarity = combinerSpots[0].cards[0].cardData.rarity;
        if (allSame && isUpgradable)
        {
            resultCard = GetUpgradeResult();
        }

        confirmDialog.Show(
            combinerSpots[0].cards[0].cardData, 
            combinerSpots[1].cards[0].cardData, 
            combinerSpots[2].cards[0].cardData,
            combinerSpots[3].cards[0].cardData,
            resultCard,
            GetGemPrice(),
            rarity
        );
    }

    CardData GetUpgradeResult()
    {
        // Scans card data in list order and returns the first card whose precursor has the same
        // name as spot 0's card, or null if none matches.
        List<CardData> allCards = Factory.instance.cardDatas;

        string cardToBeat = combinerSpots[0].cards[0].cardData.cardName;

        MyUtils.Log("get upgrade result for " + cardToBeat);

        for (int i = 0; i < allCards.Count; ++i)
        {
            if (allCards[i].precursor && allCards[i].precursor.cardName == cardToBeat)
            {
                MyUtils.Log("card found = " + cardToBeat);
                return allCards[i];
            }
        }

        MyUtils.Log("Card not found");
        return null;
    }

    public int GetGemPrice()
    {
        // The price depends only on allSame and the rarity of spot 0, not on isUpgradable. For
        // example, four different cards of rarity 1 cost 4.
        CardData.cardRarities targetRarity = combinerSpots[0].cards[0].cardData.rarity;
        if (allSame)
        {
            return upgradePrices[(int)targetRarity];
        }
        else
        {
            // calc cost of gamble based on rarity
            return gamblePrices[(int)targetRarity];
        }
    }

    public void CombineCards()
    {
        int i;

        // check that all cards are in combiner
        for (i = 0; i < numSpots; ++i)
        {
            if (combinerSpots[i].isEmpty())
            {
                NotifyPopup.instance.Show("Card combiner requires 4 cards to activate");
                return;
            }
        }

        // save rarity of card1
        CardData.cardRarities targetRarity = combinerSpots[0].cards[0].cardData.rarity;

        // check that all rarity of cards is the same
        for (i = 1; i < numSpots; ++i)
        {
            if (combinerSpots[i].cards[0].cardData.rarity != targetRarity)
            {
                NotifyPopup.instance.Show("All cards in the combiner must be of the same rarity");
                return;
            }
        }

        CardData resultCard = null;

        // This local shadows the field. It compares each spot with the next one and stops at the
        // first name that differs.
        bool allSame = true;
        // check if cards are all the same or not...
        for (i = 0; i < numSpots - 1; ++i)
        {
            if (combinerSpots[i].cards[0].cardData.cardName != combinerSpots[i+1].cards[0].cardData.cardName)
            {
                allSame = false;
                break;
            }
        }

        List<CardData> allCardData = Factory.instance.cardDatas;

        // if they are all the same, look for the card that evolves from them
        if (allSame)
        {
            CardData sourceCard = combinerSpots[0].cards[0].cardData;
            for (int c = 0; c < allCardData.Count; ++c)
            {
                if (allCardData[c].precursor && allCardData[c].precursor.cardName == sourceCard.cardName)
                {
                    resultCard = allCardData[c];
                    break;
                }
            }
        }
        // if they are not all the same...
        else
        {
            // we will pick a new card based on rarity

            int maxRarity = 0;
            // maxRarity ends as the highest rarity present. All four rarities are equal by now
            // anyway, so it is that rarity.
            for (i = 0; i < numSpots; ++i)
            {
                MyUtils.Log("rarity of this card = " + combinerSpots[i].cards[0].cardData.rarity);
                if ((int)combinerSpots[i].cards[0].cardData.rarity > maxRarity)
                {
                    maxRarity = (int)combinerSpots[i].cards[0].cardData.rarity;
                }
            }

            MyUtils.Log("gambling - min rarity = " + maxRarity);

            // Candidates must have exactly the shared rarity, must not share a name with any
            // placed card, and must not be prototypes.
            List<CardData> accepted = new List<CardData>();

            for (int c = 0; c < allCardData.Count; ++c)
            {
                if ((int)(allCardData[c].rarity) == maxRarity)
                {
                    bool isCardInSlots = false;
                    for (int p = 0; p < numSpots; ++p)
                    {
                        if (combinerSpots[p].cards[0].cardData.cardName == allCardData[c].cardName)
                        {
                            isCardInSlots = true;
                            break;
                        }
                    }

                    if (!isCardInSlots && !allCardData[c].prototype)
                    {
                        accepted.Add(allCardData[c]);
                    }
                }

            }

            // The integer overload of Random.Range excludes its upper bound, so each accepted card
            // is equally likely.
            int choice = UnityEngine.Random.Range(0, accepted.Count);
            resultCard = accepted[choice];
        }

        // Null can occur here only on the all-same path, when no card lists the placed card as its
        // precursor.
        if (resultCard == null)
        {

            NotifyPopup.instance.Show("No valid upgrade exists for these cards");
        }
        else
        {
            // The modal block and then the dialog are moved to the last sibling slot, so the
            // dialog draws above the block.
            GameCanvas.instance.ShowModalBlock();
            ModalBlock.instance.transform.SetAsLastSibling();
            cardCombinedDialog.SetActive(true);
            cardCombinedDialog.transform.SetAsLastSibling();
            cardCombinedDialog.GetComponent<PanelHideShow>().Show();
            disableMask.SetActive(false);

            // analytics logging
            ServerManager.instance.LogCombinator(
                combinerSpots[0].cards[0].cardData.displayName,
                combinerSpots[1].cards[0].cardData.displayName,
                combinerSpots[2].cards[0].cardData.displayName,
                combinerSpots[3].cards[0].cardData.displayName,
                resultCard.displayName,
                GetGemPrice(),
                0
            );

            // clear result card slot
            CardSpot spot = cardCombinedDialog.GetComponentInChildren<CardSpot>();
            // Any card left from an earlier combine is removed from the result spot before the new
            // one is added.
            if (spot.isFull())
            {
                Destroy(spot.cards[0].gameObject);
                spot.remove(spot.cards[0]);
            }

            Card newCard = Factory.MakeCard(resultCard.cardName);
            newCard.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
            newCard.ConfigureAll();
            spot.add(newCard, true);
            newCard.transform.SetParent(spot.transform, true);
            newCard.transform.localScale = spot.transform.localScale;

            foreach (PlayParticles p in cardCombinedDialog.GetComponentsInChildren<PlayParticles>())
            {
                p.Reset();
            }

            // The result is added once, and one copy of each placed card's name is removed. Four
            // identical cards therefore remove four copies.
            Collection.instance.Add(resultCard.cardName, 1, true);

            for (i = 0; i < numSpots; ++i)
            {
                Collection.instance.Remove(combinerSpots[i].cards[0].cardData.cardName, 1);
            }

            CollectionViewer.instance.DelayedRefreshAll(0);

            // Only RARE, ULTRARARE and LEGENDARY get a coloured label; every other rarity clears
            // the text.
            switch (newCard.cardData.rarity)
            {
                case CardData.cardRarities.RARE:
                    cardRarityText.text = CardData.rarityColors[(int)(CardData.cardRarities.RARE)] + "Rare!</color>";
                    break;
                case CardData.cardRarities.ULTRARARE:
                    cardRarityText.text = CardData.rarityColors[(int)(CardData.cardRarities.ULTRARARE)] + "EPIC!</color>";
                    break;
                case CardData.cardRarities.LEGENDARY:
                    cardRarityText.text = CardData.rarityColors[(int)(CardData.cardRarities.LEGENDARY)] + "LEGENDARY!</color>";
                    break;
                default:
                    cardRarityText.text = string.Empty;
                    break;
            }

            // Source cards are destroyed only after their data has been used for logging and for
            // the Collection update.
            for (i = 0; i < numSpots; ++i)
            {
                Card deadCard = combinerSpots[i].cards[0];
                combinerSpots[i].remove(deadCard);
                Destroy(deadCard.gameObject);
            }

            // Decks are validated against the reduced collection before saving. CheckSpots then
            // returns the combiner to its empty-spot message.
            Player.instance.ValidateDecks();
            PlayerSaveManager.instance.SaveImmediately(false);

            CheckSpots();
        }
    }


}
