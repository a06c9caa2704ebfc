/*
 * Tracks how many copies of each card the player owns, keyed by card name in a dictionary of
 * obscured types. It also keeps a count of distinct card types and a set of "new" flags for names
 * added for the first time. The single instance comes through the static field set in Awake, so
 * Awake must run before other code uses it. NewPlayer seeds the starting collection and the
 * player's deck, while GetAllCards and RemoveAllCards adjust every card that Factory knows.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class Collection : MonoBehaviour
{
    public static Collection instance;

    /// <summary>
    /// Methods take plain string names, which convert implicitly to the ObscuredString keys.
    /// </summary>
    public Dictionary<ObscuredString, ObscuredInt> cards;
    private Dictionary<string, bool> flagNewDict;

    public int startingCardsInArmy = 12;

    /// <summary>
    /// Add and Remove keep this in step. NewPlayer and the bulk methods overwrite it with a list
    /// length.
    /// </summary>
    public int cardTypeCount;

    public CardData[] startingCards;
    public int[] startingCounts;

    public bool[] countChanged;

    void Awake()
    {
        cards = new Dictionary<ObscuredString,ObscuredInt>();
        flagNewDict = new Dictionary<string, bool>();

        instance = this;
    }

    /// <summary>
    /// Sums the copies of every card, not the number of distinct cards.
    /// </summary>
    public int cardCount
    {
        get
        {
            int count = 0;

            foreach (var pair in cards)
            {
                count += pair.Value;
            }

            return count;
        }
    }

    public int CardCount(string cardName)
    {
        if (cards.ContainsKey(cardName))
        {
            return cards[cardName];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// An existing count is overwritten. A new name goes through Add, so it is counted as a type
    /// and flagged new.
    /// </summary>
    public void Set(string cardName, int value)
    {
        if (cards.ContainsKey(cardName))
        {
            cards[cardName] = value;
        }
        else
        {
            Add(cardName, value, true);
        }
    }

    /// <summary>
    /// For a known name the quantity is just added. A new name counts as a type only when the
    /// quantity is positive, and it is flagged only when flagAsNew is set.
    /// </summary>
    public void Add(string cardName, int quantity = 1, bool flagAsNew = true)
    {
        if (cards.ContainsKey(cardName))
        {
            cards[cardName] += quantity;
        }
        else
        {
            cards[cardName] = quantity;

            if (quantity > 0)
            {
                cardTypeCount++;
            }

            if (flagAsNew)
            {
                flagNewDict[cardName] = true;
            }
        }
    }

    /// <summary>
    /// If the owned count is at most quantity, the entry is dropped and the type count falls.
    /// Example: owning 3 and removing 3 drops the entry, while removing 1 leaves 2. Unknown names
    /// are ignored.
    /// </summary>
    public void Remove(string cardName, int quantity)
    {
        if (cards.ContainsKey(cardName))
        {
            if (cards[cardName] > quantity)
            {
                cards[cardName] -= quantity;
            }
            else
            {
                cards.Remove(cardName);
                cardTypeCount--;
            }
        }
    }

    /// <summary>
    /// Each starting card gets startingCounts[i] copies. Every copy after the first also goes into
    /// the deck until startingCardsInArmy extras are added. Example: counts 3 and 2 add 2 and 1 to
    /// the deck. startingCounts must be at least as long as startingCards. Dictionary.Add throws on
    /// a repeated name, and no new flags are set.
    /// </summary>
    public void NewPlayer()
    {
        int extrasAdded = 0;
        cards.Clear();
        for (int i = 0; i < startingCards.Length; i++)
        {
            cards.Add(startingCards[i].cardName, startingCounts[i]);
            for (int j = 0; j < startingCounts[i] - 1; j++)
            {
                if (extrasAdded < startingCardsInArmy)
                {
                    Player.instance.deck.Add(startingCards[i]);
                }

                extrasAdded++;
            }
        }

        cardTypeCount = startingCards.Length;

    }

    public void GetAllCards(int numCards = 10)
    {
        List<CardData> list = Factory.instance.cardDatas;

        // A positive numCards adds to every card. Zero or less touches only cards that are not
        // prototypes or are previews.
        for (int i = 0; i < list.Count; i++)
            if (numCards > 0 || !list[i].prototype || list[i].preview)
            {
                Add(list[i].cardName, numCards, false);
            }

        cardTypeCount = list.Count;
    }

    public void RemoveAllCards(int numCards = 10)
    {
        List<CardData> list = Factory.instance.cardDatas;

        for (int i = 0; i < list.Count; i++)
        {
            Remove(list[i].cardName, numCards);
        }

        cardTypeCount = list.Count;
    }

    public bool CheckNewFlag(string cardName)
    {
        return (flagNewDict.ContainsKey(cardName) && flagNewDict[cardName] == true);
    }

    public bool CheckAnyNew()
    {
        foreach (KeyValuePair<string, bool> entry in flagNewDict)
        {
            if (entry.Value == true)
            {
                return true;
            }
        }

        return false;
    }

    public int GetCardCount(string cardName)
    {
        if (cards.ContainsKey(cardName))
        {
            return cards[cardName];
        }
        else
        {
            return 0;
        }
    }

    public void ClearNewFlags()
    {
        // Replaces the dictionary, so every card stops counting as new.
        flagNewDict = new Dictionary<string, bool>();
    }

    public void ClearNewFlag(string cardName)
    {
        flagNewDict[cardName] = false;
    }
}
