/*
 * Opens a modal view of the selected hero and the deck in the selected slot. Show groups identical
 * cards into stacks and makes one Card per stack inside the dialog's CardSpot children, each with
 * a count label. It records the cards it makes, and Close destroys those cards and hides the
 * dialog and the modal block.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ViewDeckDialog : MonoBehaviour
{
    public HeroPortrait heroPortrait;

    public ItemListManager itemList;

    public CardSpot[] cardSpots;

    List<Card> madeCards;
    public TextMeshProUGUI heroName;

    public RectTransform contentRect;

    public void Show()
    {
        GetComponent<PanelHideShow>().Show();

        GameCanvas.instance.ShowModalBlock();
        ModalBlock.instance.transform.SetAsLastSibling();
		transform.SetAsLastSibling();

        heroPortrait.heroData = Player.instance.selectedHero;
        heroPortrait.Configure();
        heroName.text = Player.instance.selectedHero.displayName;
        
        // Spots are looked up again on each Show and their labels cleared, so a spot left unused
        // by a smaller deck shows no stale count.
        cardSpots = GetComponentsInChildren<CardSpot>();
        for(int i =0; i < cardSpots.Length; i++)
        {
            cardSpots[i].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = string.Empty;
        }

        // Tracks every Card this Show makes so that Close can destroy them.
        madeCards = new List<Card>();

        Deck curDeck = Player.instance.deckSlots[Player.instance.selectedDeck];

        // consolidate cards into "stacks"
        List<CardData> cardStacks = new List<CardData>();
        List<int> cardStackCounts = new List<int>();


        // Stacks keep first-appearance order and match with ==; a deck of A, B, A, A gives stacks
        // A and B with counts 3 and 1.
        for(int i = 0; i < curDeck.cards.Count; i++)
        {
            bool found = false;
            for(int j = 0; j < cardStacks.Count; j++)
            {
                if(cardStacks[j] == curDeck.cards[i])
                {
                    found = true;
                    cardStackCounts[j] ++;
                    break;
                }
            }

            if(!found)
            {
                cardStacks.Add(curDeck.cards[i]);
                cardStackCounts.Add(1);
            }
        }


        // curId stops the loop once every spot is filled, so stacks beyond the spot count are not
        // shown.
        int curId = 0;
        for(int i =0; i < cardStacks.Count; i++)
        {
            Card card = Factory.MakeCard(cardStacks[i]);

             if(cardStackCounts[i] > 1)
            {
                 cardSpots[i].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = cardStackCounts[i] +" cards";

            }
            else
            {
                cardSpots[i].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = cardStackCounts[i] +" card";
            }
            card.transform.SetParent( cardSpots[i].transform);
            cardSpots[i].add(card);
            // SetParent keeps the world transform, so the local scale is set back to one to fit
            // the spot.
            card.transform.localScale = Vector3.one;
            card.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
            card.ConfigureAll();
            madeCards.Add(card);

            curId ++;
            if(curId >= cardSpots.Length)
                break;
        }

        contentRect.anchoredPosition = Vector2.zero;
               itemList.WaitAndReset();

    }

    public void Close()
    {
        for(int i = 0; i < madeCards.Count; i ++)
        {
            Destroy(madeCards[i].gameObject);
        }
        GetComponent<PanelHideShow>().Hide();
        ModalBlock.instance.Hide();
    }
}
