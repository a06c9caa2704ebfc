/*
 * Generates a random card pack. SortCards narrows possibleCards (or every card from Factory when
 * allCards is set) to the pack's set and factions and splits them into rarity lists. GetCards then
 * draws numCards cards. Each slot rolls against cumulative per-slot rarity weights. Optional
 * timers stored on Player can replace a slot with a guaranteed ultra-rare or legendary card.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class Pack : MonoBehaviour 
{
	public int packID;
	public bool allCards;
	public bool allFactions = true;
	public int numCards = 5;
	public CardData.cardSets cardSet;
	public bool allSets;
	public bool twoFaction;
	public bool includeCrew;
	public CardData.cardColors specificFaction;
	public CardData.cardColors secondaryFaction;
	public float[] legendaryChances;
	public float[] ultraRareChances;
	public float[] rareChances;
	public float[] uncommonChances;
	public float[] commonChances;
	public bool epicOverride;
	public bool legendaryOverride;
	public ObscuredInt epicAdvance = 1;
	public ObscuredInt legAdvance = 1;
	public List<CardData> possibleCards;
	List<CardData> commonCards;
	List<CardData> uncommonCards;
	List<CardData> rareCards;
	List<CardData> ultraRareCards;
	List<CardData> legendaryCards;
	void Start()
	{
		SortCards();
	}
	
	void SortCards()
	{
		if(allCards)
		{
			possibleCards = Factory.instance.cardDatas;
		}
		commonCards = new List<CardData>();
		uncommonCards = new List<CardData>();
		rareCards = new List<CardData>();
		ultraRareCards = new List<CardData>();
		legendaryCards = new List<CardData>();
		for(int i = 0; i< possibleCards.Count; i++)
		{
			// Filters in order: prototypes are excluded; the set must match unless allSets; crew
			// cards need includeCrew; the faction passes when allFactions is set, when it matches
			// specificFaction, or with twoFaction when it is the secondary or neutral.
			if(!possibleCards[i].prototype)
			{
				if(possibleCards[i].cardSet == cardSet || allSets)
				{
					if(possibleCards[i].cardSet != CardData.cardSets.CREW || includeCrew)
					{
						if(allFactions || possibleCards[i].cardColor == specificFaction || 
						   (twoFaction && (possibleCards[i].cardColor == secondaryFaction || possibleCards[i].cardColor == CardData.cardColors.NEUTRAL)))
						{
							if(cardSet != CardData.cardSets.CREW || includeCrew)
							{
								switch(possibleCards[i].rarity)
								{
								case CardData.cardRarities.COMMON:
									commonCards.Add(possibleCards[i]);
									break;
								case CardData.cardRarities.UNCOMMON:
									uncommonCards.Add(possibleCards[i]);
									break;
								case CardData.cardRarities.RARE:
									rareCards.Add(possibleCards[i]);
									break;
								case CardData.cardRarities.ULTRARARE:
									ultraRareCards.Add(possibleCards[i]);
									break;
								case CardData.cardRarities.LEGENDARY:
									legendaryCards.Add(possibleCards[i]);
									break;
								}
							}
						}
					}
				}
			}
		}
	}
	
	public List<CardData> GetCards()
	{
		// An empty or missing common list triggers a re-sort, for example when GetCards runs
		// before Start.
		if(commonCards == null || commonCards.Count == 0)
		{
			SortCards();
		}
		List<CardData> returnCards = new List<CardData>();

		int createdNumCards = numCards;
		if(epicOverride)
		{
			// Each pack moves the player's timer down by epicAdvance. At zero or below it is reset
			// to a value from min to max inclusive (the int overload excludes its upper bound,
			// hence +1), and one slot is taken by an ultra-rare card.
			Player.instance.timeToEpic -= epicAdvance;
			if(Player.instance.timeToEpic <= 0)
			{
				//reset
				Player.instance.timeToEpic = UnityEngine.Random.Range(@global.minTimeToEpic, @global.maxTimeToEpic + 1);
				//produce epic card
				createdNumCards--;
				int random = UnityEngine.Random.Range(0, ultraRareCards.Count);
				returnCards.Add(ultraRareCards[random]);
			}
		}
		if(legendaryOverride)
		{
			Player.instance.timeToLegendary -= legAdvance;
			if(Player.instance.timeToLegendary <= 0)
			{
				//reset
				Player.instance.timeToLegendary = UnityEngine.Random.Range(@global.minTimeToLegendary, @global.maxTimeToLegendary + 1);
				//produce legendary card
				createdNumCards--;
				int random = UnityEngine.Random.Range(0, legendaryCards.Count);
				returnCards.Add(legendaryCards[random]);
			}
		}
		// The chance arrays are indexed by slot, so each needs at least createdNumCards entries.
		// The weights are stacked into thresholds and need not sum to 1. Example: common 0.7,
		// uncommon 0.2, rare 0.1, others 0 give a total of 1.0, and a roll of 0.75 lands in
		// uncommon.
		for(int i = 0; i < createdNumCards; i++)
		{
			float commonChance = commonChances[i];
			float uncommonChance = commonChance + uncommonChances[i];
			float rareChance = uncommonChance + rareChances[i];
			float ultraRareChance = rareChance + ultraRareChances[i];
			float legendaryChance = ultraRareChance + legendaryChances[i];
			
			float random = UnityEngine.Random.Range(0.0f, legendaryChance);
			if(random < commonChance)
			{
				int randomCard = UnityEngine.Random.Range(0, commonCards.Count);
				returnCards.Add(commonCards[randomCard]);
			}
			else if(random < uncommonChance)
			{
				int randomCard = UnityEngine.Random.Range(0, uncommonCards.Count);
				returnCards.Add(uncommonCards[randomCard]);
			}
			else if(random < rareChance)
			{
				int randomCard = UnityEngine.Random.Range(0, rareCards.Count);
				returnCards.Add(rareCards[randomCard]);
			}
			else if(random < ultraRareChance)
			{
				int randomCard = UnityEngine.Random.Range(0, ultraRareCards.Count);
				returnCards.Add(ultraRareCards[randomCard]);
			}
			else
			{
				int randomCard = UnityEngine.Random.Range(0, legendaryCards.Count);
				returnCards.Add(legendaryCards[randomCard]);
			}
			
		}
		
		return returnCards;
	}
}
