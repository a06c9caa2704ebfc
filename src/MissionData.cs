/*
 * Holds one mission's setup for a card battle: the opponent, the rewards, card lists for each
 * difficulty, equipment, and dialogue arrays. BuildOpponentDeck clones the opponent hero under
 * Player.opponentInstance and fills that player's deck. BuildPlayerDeck fills Player.instance's
 * deck from the base list instead. The static createdHero is shared by every mission, so only one
 * cloned opponent hero exists at a time; CleanUp destroys it. GetMissionChest and
 * UpdateMissionChest choose the reward chest, and CheckImageLoaded fills actors and backgrounds
 * from asset bundles by name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

[Serializable]
public class MissionData : MonoBehaviour
{
	public string missionName;
	public string missionDescription;
	public string opponentName;
	public string opponentDisplayName;
	public HeroData opponentHero;
    public int opponentLevel;
	public int XPReward = 100;
	public int goldReward = 100;
	public int energyCost = 1;
	public bool arenaOpponent = true;
	public int eloScore = 1000;
	public bool showPostAfterComplete = true;
	public RewardTable[] rewardChests;
	public bool randomChest;
	public float[] chestChances;
	public RewardTable rewardTable;
	public string funnelID;
	public bool isBot = true;
	public int showTriggeredHelp = -1;
	public bool showArena = false;
	public bool autoSelectNextMission;
	/// <summary>
	/// Shared across all MissionData instances: BuildOpponentDeck destroys any earlier clone before
	/// making a new one, and CleanUp destroys it and clears the field.
	/// </summary>
	public static HeroData createdHero;

	public EquipmentData eq1;
	public EquipmentData eq2;
	public EquipmentData eq3;
	public EquipmentData eq4;
	public EquipmentData eq5;
	public EquipmentData eq6;
	public List<CardData> cards;
	/// <summary>
	/// Parallel to cards: entry i is the copy count for cards[i]. In the opponent build a missing
	/// entry means one copy; in the player build it means none.
	/// </summary>
	public int[] cardCounts;
	public List<CardData> cards1Star;
	public int[] card1Counts;
	public List<CardData> cards2Star;
	public int[] card2Counts;
	public List<CardData> powerCards;
	public int[] powerCardCounts;
	public CardData[] rewardCards;

	public Sprite[] actors;
	public Sprite[] backgrounds;
	public string[] actorBGImageNames;
	public string[] actorFGImageNames;
	public string[] actorBundles;
	public Vector2[] portraitOffsets;
	public bool[] forceClip;
	public string[] actorNames;
	public string[] talks;
	public int[] whoSays;

	public string[] lossTalks;
	public int[] whoSaysLoss;

	public string[] winTalks;
	public int[] whoSaysWin;
	public void BuildOpponentDeck(int difficultyLevel)
	{
		if(createdHero)
			Destroy(createdHero.gameObject);
		createdHero = UnityEngine.Object.Instantiate(opponentHero);
		createdHero.transform.SetParent(Player.opponentInstance.transform);
		Player.opponentInstance.selectedHero = createdHero;
		//modified function so I can change level based on difficulty for rematch
		int level = opponentLevel + (difficultyLevel*5);
		if(level > XPTable.instance.maxLevel)
		{
			level = XPTable.instance.maxLevel;
		}
		createdHero.level = level;
		Player.opponentInstance.deck.Clear();
		//rebuild heroes specials
		createdHero.ConfigureSpecials();
		//also new: handle equipment
		Player.opponentInstance.deck.eq1 = eq1;
		Player.opponentInstance.deck.eq2 = eq2;

		// ability to 'swap' decks for the ending battle
		if(difficultyLevel == 1 && cards1Star.Count > 0)
		{
			for(int i = 0; i< cards1Star.Count; i++)
			{
				var card = cards1Star[i];
				if(card1Counts != null && card1Counts.Length > i)
				{
					// j holds the copy count and k counts up to it, so a count of 0 adds nothing.
					for (int j = card1Counts[i], k=0; k < j; k++)
					{
						Player.opponentInstance.deck.Add(card);
					}
				}
				else
				{
					Player.opponentInstance.deck.Add(card);
				}
			}
			// eq1 and eq2 were already set to the base pieces; they are overwritten only when the
			// upgraded piece is assigned (a Unity object tests false when unset).
			if(eq3)
				Player.opponentInstance.deck.eq1 = eq3;
			if(eq4)
				Player.opponentInstance.deck.eq2 = eq4;
		}
		else if (difficultyLevel == 2 && cards2Star.Count > 0)
		{
			for(int i = 0; i< cards2Star.Count; i++)
			{
				var card = cards2Star[i];
				if(card2Counts != null && card2Counts.Length > i)
				{
					for (int j = card2Counts[i], k=0; k < j; k++)
					{
						Player.opponentInstance.deck.Add(card);
					}
				}
				else
				{
					Player.opponentInstance.deck.Add(card);
				}
			}
			if(eq5)
				Player.opponentInstance.deck.eq1 = eq5;
			if(eq6)
				Player.opponentInstance.deck.eq2 = eq6;
		}
		else
		{
			for(int i = 0; i< cards.Count; i++)
			{
				var card = cards[i];
				if(cardCounts != null && cardCounts.Length > i)
				{
					for (int j = cardCounts[i], k=0; k < j; k++)
					{
						Player.opponentInstance.deck.Add(card);
					}
				}
				else
				{
					Player.opponentInstance.deck.Add(card);
				}
			}
			//if its ranked difficulty or above put in higher rarity cards
			if(difficultyLevel > 0)
			{
				for (int i = 0; i < powerCards.Count; i++)
				{
					var card = powerCards[i];
					if ( powerCardCounts != null && powerCardCounts.Length > i)
					{
						// Power card copies scale with difficulty: a count of 2 at difficulty 2
						// adds 4 copies. A card with no count entry adds exactly one copy at any
						// difficulty.
						for (int j = powerCardCounts[i] * difficultyLevel, k = 0; k < j; k++)
						{
							Player.opponentInstance.deck.Add(card);
						}
					}
					else
					{
						Player.opponentInstance.deck.Add(card);
					}
				}
			
				//swap in enhanced equipment
				if(difficultyLevel == 1)
				{
					//swap in enhanced level 1
					if(eq3)
						Player.opponentInstance.deck.eq1 = eq3;
					if(eq4)
						Player.opponentInstance.deck.eq2 = eq4;
				}
				else if(difficultyLevel == 2)
				{
					if(eq5)
						Player.opponentInstance.deck.eq1 = eq5;
					if(eq6)
						Player.opponentInstance.deck.eq2 = eq6;
				}
			}
		}
		
		Player.opponentInstance.displayName = opponentDisplayName;
		Player.opponentInstance.playerName = opponentName;
		Player.opponentInstance.deck.shuffle = true;

		//elo score
		Player.opponentInstance.eloScore = eloScore;

		// This only ever turns the manager's flag on; nothing here clears it.
		if(autoSelectNextMission)
		{
			MissionManager.instance.autoSelectMission = true;
		}
	}
	
	public void CleanUp()
	{
		if (createdHero != null)
		{
			Destroy(createdHero.gameObject);
			createdHero = null;
		}
	}
	/// <summary>
	/// Counts the base list plus the scaled power cards, with a missing base count counted as 1.
	/// Example: cardCounts {3,2} for three cards gives 6, and one power card with count 2 at
	/// difficulty 1 adds 2, for 8. The star lists are not counted.
	/// </summary>
	public int GetCardCount(int difficultyLevel)
	{
		int count = 0;
		for(int i = 0; i< cards.Count; i++)
		{
			if(i < cardCounts.Length)
			{
				count += cardCounts[i];
			}
			else
			{
				count++;
			}
		}
		
		if(difficultyLevel > 0)
		{
			for (int i = 0; i < powerCards.Count; i++)
			{
				{
					count += powerCardCounts[i] * difficultyLevel;
				}
			}
		}
		

		return count;
	}
	
	/// <summary>
	/// Reuses the base card list for the local player, and takes the opponent's display name and
	/// elo score.
	/// </summary>
	public void BuildPlayerDeck()
	{
		{
			Player.instance.deck.Clear();
			for(int i = 0; i< cards.Count; i++)
			{
				var card = cards[i];
				if(cardCounts != null && cardCounts.Length > i)
				{
					for (int j = 0; j < cardCounts[i]; j++)
					{
						Player.instance.deck.Add(card);
					}
				}
			}
			Player.instance.displayName = opponentDisplayName;
			Player.instance.deck.shuffle = true;
			//elo score
			Player.instance.eloScore = eloScore;
		}
	}
	/// <summary>
	/// In random mode each chest is rolled on its own against chestChances[i], and one survivor is
	/// then picked uniformly. With chances {0.5, 1.0} the second chest always survives. The result,
	/// possibly null, is stored in rewardTable. Otherwise difficulty is clamped to the last index:
	/// three chests at difficulty 5 give index 2, and that branch leaves rewardTable unchanged.
	/// </summary>
	public RewardTable GetMissionChest(int difficulty)
	{
		if(randomChest)
		{
			List<RewardTable> possibleChests = new List<RewardTable>();
			for(int i = 0; i< rewardChests.Length; i++)
			{
				if(UnityEngine.Random.Range(0.0f, 1.0f) < chestChances[i])
				{
					possibleChests.Add(rewardChests[i]);
				}
			}
			if(possibleChests.Count > 0)
			{
				rewardTable = possibleChests[UnityEngine.Random.Range(0, possibleChests.Count)];
			}
			else
			{
				rewardTable = null;
			}
			return rewardTable;
		}
		else
		{
			if(difficulty >= rewardChests.Length)
			{
				difficulty = rewardChests.Length -1;
			}
			return rewardChests[difficulty];
		}
	}
	/// <summary>
	/// Stores the clamped chest for this difficulty in rewardTable. In random mode it does nothing,
	/// so the last roll stands.
	/// </summary>
	public void UpdateMissionChest(int difficulty)
	{
		if(!randomChest)
		{
			if(difficulty >= rewardChests.Length)
			{
				difficulty = rewardChests.Length -1;
			}
			rewardTable = rewardChests[difficulty];
		}
	}
	/// <summary>
	/// Both sprite arrays are sized by the foreground name list. The bundle defaults to "heroes"
	/// when actorBundles has no entry or an empty one. If the bundle is not found, both slots stay
	/// null. An empty background name sets forceClip for that actor.
	/// </summary>
	public void CheckImageLoaded()
	{
		int count = (actorFGImageNames.Length);
		actors = new Sprite[count];
		backgrounds = new Sprite[count];
		for (int i = 0; i < actors.Length; i++)
		{
			string imageBundle = "heroes";
			if (actorBundles.Length > i && actorBundles[i] != string.Empty)
			{
				imageBundle = actorBundles[i];
			}
			var bundle = BundleLoader.instance.GetBundle(imageBundle);
			
			if (bundle)
			{

				actors[i] = bundle.LoadAsset<Sprite>(actorFGImageNames[i]);
				if (actorBGImageNames[i] != string.Empty)
				{
					backgrounds[i] = bundle.LoadAsset<Sprite>(actorBGImageNames[i]);
				}
				else
				{
					forceClip[i] = true;
				}
			}
		}
	}
}
