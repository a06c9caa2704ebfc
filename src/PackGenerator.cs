/*
 * Returns packCount cards drawn with replacement from the factory's card list, so duplicates can
 * occur and a packCount of 0 returns an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackGenerator : MonoBehaviour
{
    public static PackGenerator instance;

    void Awake()
    {
        instance = this;
    }

    public List<CardData> GetPack(int packCount)
    {
        List<CardData> allCards = Factory.instance.cardDatas;
        List<CardData> pack = new List<CardData>();
        for (int i = 0; i < packCount; i++)
        {
            int whichCard = Random.Range(0, allCards.Count);
            pack.Add(allCards[whichCard]);
        }
        return pack;
    }
}
