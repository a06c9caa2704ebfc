/*
 * At Start, opens numDraws packs from one pack instance and logs how often each card name
 * appeared, to show the draw distribution.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackTester : MonoBehaviour
{
    public Pack packPrefab;
    Dictionary<string, int> cardCounts;
    public Pack newPack;
    public int numDraws = 1000;

    void Start()
    {
        newPack = Instantiate(packPrefab);
        cardCounts = new Dictionary<string, int>();

        for (int draw = 0; draw < numDraws; draw++)
        {
            // Each draw seeds Unity's generator from the stored seed for this pack and then stores
            // a fresh seed, so the next draw uses a different sequence.
            Random.seed = (int)Player.instance.nextPackSeed[newPack.packID];
            MyUtils.Log("getting pack - seed = " + Player.instance.nextPackSeed);
            Player.instance.nextPackSeed[newPack.packID] = MyUtils.GetSeed();
            List<CardData> cards = newPack.GetCards();
            for (int i = 0; i < cards.Count; i++)
            {
                string cardName = cards[i].cardName;
                // Counts by card name, so different cards that share a name are tallied together.
                if (cardCounts.ContainsKey(cardName))
                {
                    cardCounts[cardName]++;
                }
                else
                {
                    cardCounts.Add(cardName, 1);
                }
            }
        }

        foreach (KeyValuePair<string, int> entry in cardCounts)
        {
            MyUtils.Log(entry.Key + " = " + entry.Value);
        }
    }
}
