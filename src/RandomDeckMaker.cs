/*
 * Builds numDecksToMake random opponent missions on Start. Non-prototype cards from Factory are
 * grouped into seven lists by cardColor, and list 6 holds the spells. Each deck gets a random hero
 * and level, a number of card types, and for each type a card from the spell list, the favored
 * faction or the whole pool, with a count kept within the hero's armySize.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomDeckMaker : MonoBehaviour
{
    public int numDecksToMake = 100;
    public int minCardTypes = 3;
    public int maxCardTypes = 8;
    /// <summary>
    /// A per-deck chance is drawn from this range; each card slot then favors the deck's faction
    /// with that chance.
    /// </summary>
    public float favorFactionMinChance = 0.5f;
    public float favorFactionMaxChance = 1.0f;
    public float maxSpellChance = 0.25f;
    public float minSpellChance = 0.0f;
    public MissionData missionPrefab;
    public HeroData[] heros;
    public int minHeroLevel = 1;
    public int maxHeroLevel = 20;
    public List<CardData> cardDatas;
    private List<CardData>[] factions;
    private int nameCounter;

    /// <summary>
    /// Prototype cards are filtered out before generation, so they never enter any deck.
    /// </summary>
    void Start()
    {
        List<CardData> _cardDatas = Factory.instance.cardDatas;
        cardDatas = new List<CardData>();
        for (int count = 0; count < _cardDatas.Count; count++)
        {
            if (!_cardDatas[count].prototype)
            {
                cardDatas.Add(_cardDatas[count]);
            }
        }
        Generate();
    }

    void Generate()
    {
        int counter = 0;
        //get the factions sorted
        int totalFactions = 7;
        // Every card's cardColor, cast to int, must be 0..6 to index this array.
        factions = new List<CardData>[totalFactions];
        for (int x = 0; x < totalFactions; x++)
        {
            factions[x] = new List<CardData>();
        }

        for (int c = 0; c < cardDatas.Count; c++)
        {
            factions[(int)cardDatas[c].cardColor].Add(cardDatas[c]);
        }



        for (int m = 0; m < numDecksToMake; m++)
        {
            MyUtils.Log("Generating deck # " + m);
            MissionData md = Instantiate<MissionData>(missionPrefab);
            md.opponentName = NameMaker.instance.Generate();
            md.opponentHero = heros[Random.Range(0, heros.Length)];
            // Integer Random.Range excludes its maximum, so the +1 makes maxHeroLevel reachable.
            // For the same reason cardTypes is at most maxCardTypes-1.
            md.opponentLevel = Random.Range(minHeroLevel, maxHeroLevel + 1);
            md.opponentHero.level = md.opponentLevel;
            int armySize = md.opponentHero.armySize;
            int cardTypes = Random.Range(minCardTypes, maxCardTypes);
            // Example: armySize 20 with 4 types gives minFrac 5/2=2 and maxFrac (int)(5*1.5)=7, so
            // each count falls in 2..6.
            int minFrac = armySize / cardTypes;
            minFrac = minFrac / 2;
            if (minFrac < 1)
            {
                minFrac = 1;
            }
            int maxFrac = (int)((armySize / cardTypes) * 1.5);
            md.cards = new List<CardData>();
            md.cardCounts = new int[cardTypes];
            md.missionName = "deck" + counter;
            // Draws from 0..5, so the spell list at index 6 is never the favored faction.
            int favoredFaction = Random.Range(0, 6);
            float favorFactionChance = Random.Range(favorFactionMinChance, favorFactionMaxChance);
            float spellChance = Random.Range(minSpellChance, maxSpellChance);

            int spellCount = 0;
            for (int c = 0; c < cardTypes; c++)
            {
                bool forceFavorFaction = false;
                bool forceSpell = false;
                if (Random.value < spellChance)
                {
                    forceSpell = true;
                }
                if (Random.value < favorFactionChance)
                {
                    forceFavorFaction = true;
                }

                CardData cd;
                // The spell roll is checked first and wins over the faction roll.
                if (forceSpell)
                {
                    cd = factions[6][Random.Range(0, factions[6].Count)];
                }
                else if (forceFavorFaction)
                {
                    cd = factions[favoredFaction][Random.Range(0, factions[favoredFaction].Count)];
                }
                else
                {
                    cd = cardDatas[Random.Range(0, cardDatas.Count)];
                }

                md.cards.Add(cd);
                int count = Random.Range(minFrac, maxFrac);

                // spellCount holds the running total, so this keeps the deck's total within armySize.
                if (spellCount + count > armySize)
                {
                    // Once the total reaches armySize, later card types get a count of 0.
                    count = armySize - spellCount;
                }
                md.cardCounts[c] = count;
                spellCount += count;
            }

            string path = "Assets/Resources/Decks/deck" + counter + ".prefab";
            counter++;
        }
    }
}
