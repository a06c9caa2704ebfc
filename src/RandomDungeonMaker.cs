/*
 * Builds a randomized opponent mission from a copy of a mission prefab, with caps on rarity and
 * equipment set by the level of the player's selected hero. The deck is filled with clumps of
 * repeated cards until the opponent hero's army size is reached. On the first call the card list
 * is filtered and sorted into buckets by faction colour and rarity. GetCard draws a weighted
 * rarity from those buckets, and AddClump records each card and its copy count in two parallel
 * lists while keeping to the caps.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomDungeonMaker : MonoBehaviour
{
	public static RandomDungeonMaker instance;
	
	public MissionData missionPrefab;
	public int minSpells = 0;
	public HeroData[] heros;
	
	public List<CardData> cardDatas;
	/// <summary>
	/// Card buckets, indexed first by faction colour and then by rarity (7 by 5), built on the
	/// first MakeDungeon call.
	/// </summary>
	List<CardData>[,] factions;
	bool initialized;
	
	int dungeonLevel;
	MissionData mission;
	
	int numCards;
	int maxCards;
	/// <summary>
	/// Copy counts parallel to mission.cards: entry i is how many copies of card i the deck holds.
	/// </summary>
	List<int> cardCounts;
	
	public int minCardClumps = 3;
	public int maxCardClumps = 6;
	public int maxSpells = 5;
	public int maxLegs;
	public int maxEpics;
	int numLegs;
	int numEpics;
	int numEqs;
	
	public float favorFactionMinChance = 0.5f;
	public float favorFactionMaxChance = 1.0f;

	int maxEqTier = 4;


	void Awake()
	{
		instance = this;
	}
	
	public MissionData MakeDungeon(MissionData prefabMission)
	{
		MyUtils.Log("Random dungeon maker making new mission", false);

		mission = Instantiate(prefabMission);
		
		List <CardData> allCards = Factory.instance.cardDatas;

        dungeonLevel = Player.instance.selectedHero.level;
		
		if(dungeonLevel < 5) {
			numEqs = 0;
		}
		else if(dungeonLevel < 9) {
			numEqs = Random.Range(1,3);
            maxEpics = 2;
            maxEqTier = 1;
        }
		
		// Level bands set the ultrarare cap, legendary cap, equipment count and highest equipment
		// tier; for example, level 18 gives 4, 1, 2 and 2.
		if(dungeonLevel < 13) {
            maxEpics = 2;
			maxLegs = 0;
			numEqs = 1;
            maxEqTier = 1;
		}
		else if(dungeonLevel < 16) {
            maxEpics = 3;
			maxLegs = 0;
			numEqs = 1;
            maxEqTier = 2;
        }
		else if(dungeonLevel < 22) {
            maxEpics = 4;
			maxLegs = 1;
			numEqs = 2;
            maxEqTier = 2;
        }
		else if(dungeonLevel < 26) {
            maxEpics = 5;
			maxLegs = 2;
			numEqs = 2;
            maxEqTier = 3;
		}
		else {
            maxEpics = 6;
			maxLegs = 3;
			numEqs = 2;
            maxEqTier = 4;
		}
		
		// The buckets are built only once, so later calls reuse them and never reread
		// Factory.instance.cardDatas.
		if(!initialized) {
			initialized = true;
			cardDatas = new List<CardData>();
			foreach(CardData cd in allCards) {
				// Keeps every non-prototype card, plus prototypes flagged as preview.
				if(!cd.prototype || cd.preview) {
					cardDatas.Add(cd);
				}
			}
			
			int numFactions = 7;
			int numRarities = 5;
			factions = new List<CardData>[numFactions,numRarities];
			for(int a=0;a<numFactions;a++) {
				for (int b = 0; b < numRarities; b++){
					factions[a,b] = new List<CardData>();
				}
			}
			
			foreach(CardData cd in cardDatas) {
				factions[(int)cd.cardColor, (int)cd.rarity].Add(cd);
			}
		}
		
        mission.opponentHero = heros[Random.Range(0, heros.Length)];
		
		mission.opponentDisplayName = mission.opponentHero.displayName;

        int dungLvl = Player.instance.selectedHero.level;
        // Integer Random.Range excludes its upper bound, so the offset runs from -4 to 3; for
        // example, level 2 gives -2 to 5, and anything below 1 is raised to 1.
        dungLvl += Random.Range(-4, 4);

		if(dungLvl < 1) {
			dungLvl = 1;
		}
        else if (dungLvl >XPTable.instance.maxLevel)
        {
            dungLvl = XPTable.instance.maxLevel;
        }
		mission.opponentLevel = dungLvl;
		
		mission.opponentHero.level = mission.opponentLevel;
		mission.BuildOpponentDeck(0);

        MyUtils.Log("Generating random dungeon - hero level = " + mission.opponentLevel, false);
		
		mission.cards = new List<CardData>();
		
		// Integer range from 0 to 5.
		int favoredColor = Random.Range(0, 6);
		
		float faveChance = Random.Range(favorFactionMinChance, favorFactionMaxChance);
		
		numCards = 0;
		numEpics = 0;
		numLegs = 0;
		cardCounts = new List<int>();
		maxCards = mission.opponentHero.armySize;
		
		mission.GetMissionChest(0);

        // With the default bounds of 0 and 5, this yields 0 to 4. Below 3, a single neutral clump
        // of that size is added; both 3 and 4 give two clumps of two.
        int numSpells = Random.Range(this.minSpells, this.maxSpells);
		if(numSpells < 3) {
			AddClump(GetCard(CardData.cardColors.NEUTRAL), numSpells);
		}
		else {
			AddClump(GetCard(CardData.cardColors.NEUTRAL), 2);
			
			int wha = numSpells - 2;
			if(wha>0) {
				AddClump(GetCard(CardData.cardColors.NEUTRAL), 2);
			}
		}
		
		int cnt = 0;
		// Each pass adds at most one clump. The counter ends the loop after 101 passes if GetCard
		// keeps returning null or the caps stop the count from growing.
		while(numCards < maxCards) {
		
			bool fav = false;
			if(Random.value < faveChance) {
				fav = true;
			}
		
			CardData cd;
			// The upper bound is inclusive here, so the defaults give 3 to 6.
			int clumpSize = Random.Range(minCardClumps, maxCardClumps + 1);
			if(fav) {
				cd = GetCard((CardData.cardColors)favoredColor);
			}
			else {
				cd = GetCard((CardData.cardColors)Random.Range(0, 6));
			}
			if(cd)
				AddClump(cd, clumpSize);
			
			cnt++;
			if(cnt > 100) break;
		}
		
		// Copies the counts into the mission so they line up index by index with mission.cards.
		mission.cardCounts = new int[cardCounts.Count];
		for(int a=0;a<cardCounts.Count;a++) {
			mission.cardCounts[a] = cardCounts[a];
		}
		
		if(numEqs >= 1) {
			// Tier is drawn from half the cap up to the cap; for example, maxEqTier 3 gives 1 to
			// 3, which is then cast to a rarity.
			int mt = Random.Range((maxEqTier/2), maxEqTier+1);
			mission.eq1 = EquipmentManager.instance.GetRandom((CardData.cardRarities)mt, CardData.cardColors.MAX);
		}
		
		if(numEqs == 2) {
			int mt = Random.Range((maxEqTier/2), maxEqTier+1);
			mission.eq2 = EquipmentManager.instance.GetRandom((CardData.cardRarities)mt, CardData.cardColors.MAX);
		}
		
        return mission;
	}
	
	void AddClump(CardData whichCard, int num)
	{
		if(whichCard == null) {
			MyUtils.LogWarning("trying to add null clump", false);
			return;
		}
		
		CardData.cardRarities rar = whichCard.rarity;
		
		int numLeft = num;
		// Ultrarare and legendary cards ignore the requested size and take the whole remaining
		// allowance; for example, maxEpics 4 with 1 already added gives 3 copies.
		if(rar == CardData.cardRarities.ULTRARARE) {
			numLeft = maxEpics - numEpics;
		}
		else if(rar == CardData.cardRarities.LEGENDARY) {
			numLeft = maxLegs - numLegs;
		}
		if(numLeft == 0) return;
		
		num = numLeft;
		
		// A clump that would overflow the army size is trimmed; for example, with maxCards 30,
		// numCards 27 and num 5, it adds 3 copies.
		if(numCards + num <= maxCards) {
			mission.cards.Add(whichCard);
			cardCounts.Add(num);
			
			numCards+=num;

            if (rar == CardData.cardRarities.ULTRARARE)
            {
                numEpics += num;
            }
            else if(rar == CardData.cardRarities.LEGENDARY) {
                numLegs += num;
            }
		}
		else {
            int add = maxCards - numCards;
            if(add> 0) {
                mission.cards.Add(whichCard);
                cardCounts.Add(add);

                numCards += add;

                if (rar == CardData.cardRarities.ULTRARARE) {
                    numEpics += add;
                }
                else if (rar == CardData.cardRarities.LEGENDARY) {
                    numLegs += add;
                }
            }
		}
	}
	
	CardData GetCard(CardData.cardColors faction)
	{
		int rIndex;
		float com = 0f;
		float unc = 0f;
		float rare = 0f;
		float ep = 0f;
		float leg = 0f;
		// Rarity weights follow the player's hero level band, and the ultrarare and legendary
		// weights fall to 0 once their caps are reached.
		if(dungeonLevel < 4) {
			com = 1f;
		}
		else if(dungeonLevel < 7) {
			com = 0.8f;
			unc = 0.2f;
		}
		else if(dungeonLevel < 10) {
			com = 0.5f;
			unc = 0.3f;
			rare = 0.2f;
		}
		else if(dungeonLevel < 13) {
			com = 0.4f;
			unc = 0.4f;
			rare = 0.15f;
			if(numEpics < maxEpics) {
				ep = 0.05f;
			}
			else {
				ep = 0f;
			}
		}
		else if(dungeonLevel < 16) {
			com = 0.2f;
			unc = 0.5f;
			rare = 0.2f;
			if(numEpics < maxEpics) {
				ep = 0.1f;
			}
			else {
				ep = 0f;
			}
		}
		else {
			unc = 0.4f;
			rare = 0.4f;
			if(numEpics < maxEpics) {
				ep = 0.15f;
			}
			else {
				ep = 0f;
			}
			if(numLegs < maxLegs) {
				leg = 0.05f;
			}
			else {
				leg = 0f;
			}
		}
		
		// Cumulative thresholds pick the rarity index; for example, level 14 with ultrarares
		// capped gives 0.2, 0.7 and 0.9, so a draw of 0.5 picks index 1.
		float step0 = com;
		float step1 = step0 + unc;
		float step2 = step1 + rare;
		float step3 = step2 + ep;
		float step4 = step3 + leg;
		float rand = Random.Range(0f,step4);
		if(rand < step0) {
			rIndex = 0;
		}
		else if(rand < step1) {
			rIndex = 1;
		}
		else if(rand < step2) {
			rIndex = 2;
		}
		else if(rand < step3) {
			rIndex = 3;
		}
		else {
			rIndex = 4;
		}
		
		List <CardData> cards = factions[(int)faction, rIndex];
		
		CardData whichCard = null;
		// Returns null when the bucket is empty, and callers skip the card or log a warning.
		if(cards != null && cards.Count > 0)
		{
			whichCard = cards[Random.Range(0, cards.Count)]; 
		}
		return whichCard;
	}
}
