/*
 * Keeps the deck a player builds in cards and, for a match, copies it into playCards, a draw pile
 * that Draw takes from the front, moving each entry to drawnCards and turning it into a Card
 * through Factory. MakePlayDeck has to run before drawing. ReturnToDeck and Return put entries
 * back on the pile. BuildEquipmentSpecials creates special objects from the two equipment items
 * under this object, and CleanUp destroys them and empties the match lists. The class also checks
 * a deck against a collection and tests its colors and rarities, and it saves card names to
 * PlayerPrefs under a key made from the player name and deck name.
 */
using UnityEngine;
using System.Collections.Generic;

public class Deck : MonoBehaviour
{
	public enum cardBacks
	{
		NORMAL,
		FIRE,
		DEATH,
		MAX
	}
	
	public cardBacks		cardBack;
	public string			deckName = string.Empty;
	public EquipmentData	eq1;
	public EquipmentData	eq2;
	public List<CardData>	cards;				// the deck the player builds
	public List<CardData>	playCards;			// cards to play in order in a battle/match
	public List<CardData>	drawnCards;			// for players, the cards that have been drawn
	public List<Special>	equipmentSpecials;	// equipment specials gathered for play
	
	public List<Special>	startingEqSpecials;	// equipment starting specials gathered for play
	public List<Special>	allEqSpecials;		// equipment specials gathered for play
	
	public bool				shuffleFirst;
	public bool				shuffle								= true;
	/// <summary>
	/// Set on the first Draw and never changed after that. BuildEquipmentSpecials takes its own
	/// parameter of the same name and does not touch this field.
	/// </summary>
	private Player			myPlayer;
	
	/// <summary>
	/// Index 0 is the top of the pile. The method returns null when the pile is empty, so callers
	/// must check the result.
	/// </summary>
	public Card Draw()
	{
		// for battle
		if(myPlayer == null)
		{
			// The owner is chosen by the turn at the first draw: turn 0 gives the opponent, any
			// other turn gives the local player.
			if(GamePlayer.instance.playerTurn == 0)
			{
				myPlayer				= Player.opponentInstance;
			}
			else
			{
				myPlayer				= Player.instance;
			}
		}
	
		if(playCards.Count > 0)
		{
			CardData		cardData	= playCards[0];
			playCards.Remove(cardData);
			drawnCards.Add(cardData);
			Card			card		= null;
			
			// The true argument asks for a shiny card, but Factory builds one only if its quality
			// check allowed it at startup.
			card						= Factory.MakeCard(cardData, true);
			card.cardConfigurator.SetCardback(cardBack);
			card.SetOwner(myPlayer);
			return card;
		}

		return null;
	}

	/// <summary>
	/// Adds the shared master CardData found by name to the bottom of the pile, with no shuffle. An
	/// unknown name appends null.
	/// </summary>
	public void Return(Card card)
	{
		playCards.Add(Factory.GetCardData(card.cardData.cardName));
	}
	
	/// <summary>
	/// Entries that are null or destroyed are skipped by Unity's bool test. cards is left alone, so
	/// MakePlayDeck can rebuild the pile later.
	/// </summary>
	public void CleanUp()
	{
		for(int i = 0; i < drawnCards.Count; i++)
		{
			if(drawnCards[i])
			{
				drawnCards[i].CleanUp();
			}
		}
		for(int i = 0; i < playCards.Count; i++)
		{
			if(playCards[i])
			{
				playCards[i].CleanUp();
			}
		}
		
		for(int i = 0; i < allEqSpecials.Count; i++)
		{
			Destroy(allEqSpecials[i].gameObject);
		}
		
		allEqSpecials		= new List<Special>();
		startingEqSpecials	= new List<Special>();
		equipmentSpecials	= new List<Special>();
		drawnCards			= new List<CardData>();
		playCards			= new List<CardData>();
	}
	
	/// <summary>
	/// Matches by name, so the first drawn entry with that name moves back, even if it is a
	/// different copy. The shuffle parameter hides the field of the same name.
	/// </summary>
	public void ReturnToDeck(Card card, bool shuffle = true)
	{
		bool	found		= false;
		
		for(int i = 0; i < drawnCards.Count; i++)
		{
			if(drawnCards[i].cardName == card.cardData.cardName)
			{
				found		= true;
				
				CardData	toReturn = drawnCards[i];
				
				drawnCards.Remove(toReturn);
				playCards.Add(toReturn);
				
				if(shuffle)
				{
					Shuffle();
				}
				break;
			}
		}
		
		// if it's not one of the drawn cards, it must be a token or something
		if(found == false)
		{
			// Instantiate gives the pile its own CardData copy, not the shared master held by
			// Factory.
			CardData	token	= Instantiate(Factory.GetCardData(card.cardData.cardName));
			playCards.Add(token);
			
			if(shuffle)
			{
				Shuffle();
			}
		}
	}
	
	/// <summary>
	/// The pile holds the same references as cards. It is shuffled only when the shuffle field is
	/// true, and drawnCards starts empty.
	/// </summary>
	public void MakePlayDeck(int seed = 0)
	{
		playCards				= new List<CardData>();
		
		for(int i = 0; i < cards.Count; i++)
		{
			playCards.Add(cards[i]);
		}
		
		if(shuffle)
		{
			Shuffle(seed);
		}

		drawnCards				= new List<CardData>();
	}
	
	/// <summary>
	/// Old specials are destroyed first, so a second call leaves no duplicates. Each non-null
	/// prefab in eq1 and then eq2 is copied and goes into allEqSpecials. The item's equipmentType
	/// also puts it in startingEqSpecials (ON_START) or equipmentSpecials (ON_TURN); PASSIVE
	/// specials stay only in allEqSpecials.
	/// </summary>
	public void BuildEquipmentSpecials(Player myPlayer)
	{
		if(allEqSpecials != null)
		{
			for(int i = 0; i < allEqSpecials.Count; i++)
			{
				Destroy(allEqSpecials[i].gameObject);
			}
		}
		
		Debug.Log("building equipment specials, player = " + myPlayer);
		
		allEqSpecials								= new List<Special>();
		equipmentSpecials							= new List<Special>();
		startingEqSpecials							= new List<Special>();
		
		if(eq1)
		{
			for(int i = 0; i < eq1.equipmentSpecials.Length; i++)
			{
				if(eq1.equipmentSpecials[i])
				{
					Special			s						= Instantiate(eq1.equipmentSpecials[i]);
					s.myPlayer									= myPlayer;
					s.transform.SetParent(transform);
					allEqSpecials.Add(s);
				
					switch(eq1.equipmentType)
					{
						case EquipmentData.equipmentTypes.ON_START:
							startingEqSpecials.Add(s);
							break;
						
						case EquipmentData.equipmentTypes.ON_TURN:
							equipmentSpecials.Add(s);
							break;
						
						case EquipmentData.equipmentTypes.PASSIVE:
							break;
					}
				}
			}
		}
		
		if(eq2)
		{
			for(int i = 0; i < eq2.equipmentSpecials.Length; i++)
			{
				if(eq2.equipmentSpecials[i])
				{
					Special			s						= Instantiate(eq2.equipmentSpecials[i]);
					s.myPlayer									= myPlayer;
					s.transform.SetParent(transform);
					allEqSpecials.Add(s);
				
					switch(eq2.equipmentType)
					{
						case EquipmentData.equipmentTypes.ON_START:
							startingEqSpecials.Add(s);
							break;

						case EquipmentData.equipmentTypes.ON_TURN:
							equipmentSpecials.Add(s);
							break;
						
						case EquipmentData.equipmentTypes.PASSIVE:
							break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A seed other than zero resets Unity's global Random, so the same seed and the same starting
	/// order give the same result. Seed 0 keeps the current sequence. Example: with [A,B,C],
	/// Range(0,3)=1 takes B, Range(0,2)=0 then takes A from [A,C], and C is left, giving [B,A,C].
	/// </summary>
	public void Shuffle(int seed = 0)
	{
		if(seed != 0)
		{
			Random.seed				= seed;
		}
		
		int						originalCount	= playCards.Count;
		
		List<CardData>					newList		= new List<CardData>();
		for(int i = 0; i < originalCount; i++)
		{
			int					x				= Random.Range(0, playCards.Count);
			newList.Add(playCards[x]);
			playCards.Remove(playCards[x]);
		}
		playCards = newList;
	}
	
	/// <summary>
	/// Equipment and card back are kept.
	/// </summary>
	public void Clear()
	{
		cards					= new List<CardData>();
		deckName				= string.Empty;
	}
	
	public void Add(CardData card)
	{
		if(cards == null)
		{
			cards				= new List<CardData>();
		}
		
		cards.Add(card);
	}
	
	/// <summary>
	/// Null entries are dropped. The match lists and specials are not copied.
	/// </summary>
	public void Copy(Deck toCopy)
	{
		Clear();
		
		for(int i = 0; i < toCopy.cards.Count; i++)
		{
			if(toCopy.cards[i] != null)
			{
				Add(toCopy.cards[i]);
			}	
		}
		deckName				= toCopy.deckName;
		eq1						= toCopy.eq1;
		eq2						= toCopy.eq2;
		cardBack				= toCopy.cardBack;
	}
	
	/// <summary>
	/// True only if at least one card has the color and every other card is NEUTRAL. So [NEUTRAL,
	/// color] gives true, while [NEUTRAL] or an empty deck gives false.
	/// </summary>
	public bool IsColor(CardData.cardColors color)
	{
		bool					foundColor	= false;
		
		// check for color cards
		for(int i = 0; i < cards.Count; i++)
		{
			if(cards[i].cardColor == color)
			{
				foundColor		= true;
			}
			
			if(cards[i].cardColor != CardData.cardColors.NEUTRAL && cards[i].cardColor != color)
			{
				return false;
			}
		}
		return foundColor;
	}
	
	/// <summary>
	/// Works like IsColor, with either color counting. One card of color1 alone is enough.
	/// </summary>
	public bool IsDualColor(CardData.cardColors color1, CardData.cardColors color2)
	{
		bool					foundColor	= false;
		
		// check for color cards
		for(int i = 0; i < cards.Count; i++)
		{
			if(cards[i].cardColor == color1 || cards[i].cardColor == color2)
			{
				foundColor		= true;
			}
			
			if(cards[i].cardColor != CardData.cardColors.NEUTRAL && cards[i].cardColor != color1 && cards[i].cardColor != color2)
			{
				return false;
			}
		}
		return foundColor;
	}
	
	/// <summary>
	/// A NEUTRAL card counts as a spell here.
	/// </summary>
	public bool HasSpells()
	{
		// check for color cards
		for(int i = 0; i < cards.Count; i++)
		{
			if(cards[i].cardColor == CardData.cardColors.NEUTRAL)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An empty deck returns true.
	/// </summary>
	public bool IsRarity(CardData.cardRarities rarity)
	{
		for(int i = 0; i < cards.Count; i++)
		{
			if(cards[i].rarity != rarity)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Compares the enum values in order, so any card ranked above rarity fails. An empty deck
	/// returns true.
	/// </summary>
	public bool IsMaxRarity(CardData.cardRarities rarity)
	{
		for(int i = 0; i < cards.Count; i++)
		{
			if(cards[i].rarity > rarity)
			{
				return false;
			}
		}
		return true;
	}

	public bool isFullMono(HeroData hero)
	{
		return IsColor(hero.heroRace);
	}
	
	/// <summary>
	/// Example: [A,B] gives "A,B", with no trailing comma. An empty deck gives "".
	/// </summary>
	public string GetDeckData()
	{
		string				dString = string.Empty;
		for(int c = 0; c < cards.Count; c++)
		{
			dString			+= cards[c].cardName;
			if(c < cards.Count - 1)
			{
				dString		+= ",";
			}
		}
		return dString;
	}
	
	public int count
	{
		get
		{
			return cards.Count;
		}
	}
	
	/// <summary>
	/// Keeps the first count copies of cardName in their order and drops the later ones. Example:
	/// X,Y,X,X with count 2 becomes X,Y,X. A count of 0 removes them all.
	/// </summary>
	public void Limit(string cardName, int count)
	{
		int					found		= 0;
		List<CardData>		newDeck		= new List<CardData>();
		
		for(int i = 0; i < cards.Count; i++)
		{
			if(cards[i].cardName == cardName)
			{
				found++;
				if(found <= count)
				{
					newDeck.Add(cards[i]);
				}
			}
			else
			{
				newDeck.Add(cards[i]);
			}
		}
		
		cards							= newDeck;
	}
	
	/// <summary>
	/// foundCards and found are parallel lists holding each name and how many copies have been kept
	/// so far. A card is kept only while the collection owns at least that number plus one.
	/// Example: if 2 copies are owned and the deck has 3, the third is dropped and logged.
	/// Equipment the manager does not list is cleared.
	/// </summary>
	public void Validate(Collection collection)
	{
		List<string>		foundCards	= new List<string>();
		List<int>			found		= new List<int>();
		
		List<CardData>		newDeck		= new List<CardData>();
		
		for(int c = 0; c < cards.Count; c++)
		{
			bool			foundIt		= false;
			string			cName		= cards[c].cardName;
			
			for(int i = 0; i < foundCards.Count; i++)
			{
				if(foundCards[i] == cName)
				{
					foundIt 							= true;
					
					// do we have this card
					if(collection.cards.ContainsKey(cName))
					{
						int	c1				= found[i] + 1; // the amount were using
						int	c2				= collection.cards[cName]; // the amount we own
						
						if(c2 >= c1)
						{
							found[i]		+= 1;
							newDeck.Add(cards[c]);
						}
						else
						{
							MyUtils.Log("Invalid card found - " + cName);
						}
					}
					else
					{
						MyUtils.Log("Invalid card found - " + cName);
					}
					break;
				}
			}
			
			// count new cards
			if(!foundIt)
			{
				if(collection.cards.ContainsKey(cName) && collection.cards[cName] > 0)
				{
					newDeck.Add(cards[c]);
					foundCards.Add(cName);
					found.Add(1);
				}
				else
				{
					MyUtils.Log("Invalid card found - " + cName);
				}	
			}
		}
		
		cards				= newDeck;
		
		if(eq1 != null && !EquipmentManager.instance.HasEquipment(eq1.equipmentName))
		{
			eq1				= null;
		}
		
		if(eq2 != null && !EquipmentManager.instance.HasEquipment(eq2.equipmentName))
		{
			eq2				= null;
		}
	}
	/// <summary>
	/// Writes tag_count and then tag_card0, tag_card1 and so on, in deck order.
	/// </summary>
	public void StoreToPrefs()
	{
		string				tag	= "D_" + Player.instance.playerName + "_" + deckName;
		
		PlayerPrefs.SetInt(tag +"_count", cards.Count);
		for(int i = 0; i < cards.Count; i++)
		{
			PlayerPrefs.SetString(tag + "_card" + i, cards[i].cardName);
		}
	}
	
	public void RestoreFromPrefs()
	{
		// Clear wipes deckName, so the name is saved first and put back before the key is built.
		string				savedName	= deckName;
		Clear();
		deckName			= savedName;
		
		string				tag		= "D_" + Player.instance.playerName + "_" + deckName;
		
		if(PlayerPrefs.HasKey(tag +"_count"))
		{
			int count		= PlayerPrefs.GetInt(tag +"_count");
		
			for(int i = 0; i < count; i++)
			{
				string		key		= PlayerPrefs.GetString(tag + "_card" + i);
			
				// Unknown names add null entries. If there is no count key, the deck stays empty.
				cards.Add(Factory.GetCardData(key));
			}
		}
	}
	
	/// <summary>
	/// Removes the card keys for the stored count, then the count key.
	/// </summary>
	public void ClearFromPrefs()
	{
		string				tag		= "D_" + Player.instance.playerName + "_" + deckName;
		
		if(PlayerPrefs.HasKey(tag +"_count"))
		{
			int count		= PlayerPrefs.GetInt(tag +"_count");
		
			for(int i = 0; i < count; i++)
			{
				PlayerPrefs.DeleteKey(tag + "_card" + i);
			}
		}
		
		PlayerPrefs.DeleteKey(tag +"_count");
	}
	
	public void NotifySpecials(string message)
	{
		for(int i = 0; i < allEqSpecials.Count; i++)
		{
			if(allEqSpecials[i] != null)
			{
				// DontRequireReceiver lets specials that lack the method ignore the message
				// quietly.
				allEqSpecials[i].SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Looks through all specials, passive ones included.
	/// </summary>
	public bool HasSpecial(string specialName)
	{
		for(int i = 0; i < allEqSpecials.Count; i++)
		{
			if(allEqSpecials[i].specialName == specialName)
			{
				return true;
			}
		}
		return false;
	}
}
