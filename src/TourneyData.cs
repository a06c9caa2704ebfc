/*
 * Holds one tournament's rules and turns them into text for players and checks against the
 * player's army. Configure rebuilds description from the rule fields, using faction and rarity
 * enum values as indexes into CardData's name and color tables. ValidateArmy checks the selected
 * deck and hero against the same rules, stops at the first failure, and shows one popup describing
 * it.
 */
using System;
using UnityEngine;

public class TourneyData : MonoBehaviour {

	public enum types {
		MONO_FACTION,
		DUEL_FACTION,
		ALL_FACTION
	}
	public enum rarityTypes {
		MAX_RARITY,
		MIN_RARITY,
		ONLY_RARITY
	}
	public int ID;
	public string title;
	public string description;
	public types type;
	public bool draft;
	public CardData.cardColors faction1;
	public CardData.cardColors faction2;
	public rarityTypes rarityType = rarityTypes.MAX_RARITY;
	public CardData.cardRarities maxRarity = CardData.cardRarities.LEGENDARY;
	public bool allowSpells = true;
	public DateTime tourneyStartTime;
	public DateTime tourneyEndTime;

	public void Configure(){
		// ALL_FACTION overwrites both factions with MAX, so any factions set on such a tournament
		// are discarded.
		if(type == types.ALL_FACTION){
			faction1 = CardData.cardColors.MAX;
			faction2 = CardData.cardColors.MAX;
		}
		// The text is reset on every call, so Configure can be run repeatedly without the rules
		// accumulating.
		description = "Rules: ";

		int faction1ID = (int)faction1;
		int faction2ID = (int)faction2;
		int rarityID = (int)maxRarity;
		
		// Draft text describes the card pool rather than deck limits, and it is the only branch
		// that reads rarityType.
		if(draft){
			description = description + "this is a <color=white>draft tournament</color>. You will build an army from <color=white>randomly selected cards</color>.";
			switch(type){
			case types.ALL_FACTION:
				// no need to add anyting...all factions will be available
				break;
			case types.DUEL_FACTION:
				description = description + "Only " + CardData.colorStrings[faction1ID] + CardData.cardColorNames[faction1ID] + "</color> and "+ CardData.colorStrings[faction2ID] + CardData.cardColorNames[faction2ID] + "</color> units and heroes will be available.";
				break;
			case types.MONO_FACTION:
				description = description + "Only " + CardData.colorStrings[faction1ID] + CardData.cardColorNames[faction1ID] + "</color> units and heroes will be available.</color>";
				break;
			}
			switch(rarityType){
			case rarityTypes.MAX_RARITY:
				// Under MAX_RARITY a LEGENDARY cap means no restriction, so no rarity name is
				// printed.
				if(maxRarity == CardData.cardRarities.LEGENDARY){
					description = description + " All card rarities will be available.";
				}else{
					description = description + " All card drafts will be "+CardData.rarityColors[rarityID] + CardData.rarityNames[rarityID] + "</color> or below.";
				}
				break;
			case rarityTypes.MIN_RARITY:
				description = description + " All card drafts will be "+CardData.rarityColors[rarityID] + CardData.rarityNames[rarityID] + "</color> or better.";
				break;
			case rarityTypes.ONLY_RARITY:
				description = description + " All card drafts will be "+CardData.rarityColors[rarityID] + CardData.rarityNames[rarityID] + "</color>.";
				break;
			}
		}else{
			// start with faction scope first
			switch(type){
			case types.ALL_FACTION:
				description = description + "all factions permitted.";
				break;
			case types.DUEL_FACTION:
				description = description + "only</color> " + CardData.colorStrings[faction1ID] + CardData.cardColorNames[faction1ID] + "</color><color=white> and </color>"+ CardData.colorStrings[faction2ID] + CardData.cardColorNames[faction2ID] + "</color><color=white> units and heroes are allowed. </color>";
				break;
			case types.MONO_FACTION:
				description = description + "only</color> " + CardData.colorStrings[faction1ID] + CardData.cardColorNames[faction1ID] + "</color><color=white> units and heroes are allowed.</color>";
				break;
			}
			if(!allowSpells){
				if(description != string.Empty){
					description += "\n";
				}
				description = description + CardData.colorStrings[6] + "Spells </color><color=white>are not allowed.</color>";
			}
			switch(maxRarity){
			case CardData.cardRarities.LEGENDARY:
				// all rarities are okay...don't print anything
				break;
			default:
				if(description != string.Empty){
					description += "\n";
				}
				description = description + "<color=white>Only</color> " + CardData.rarityColors[rarityID] + CardData.rarityNames[rarityID] + "</color><color=white> units and below are allowed.</color>";
				break;
			}
		}
	}

	/// <summary>
	/// Checks run in this order: faction, deck size, hero, rarity, spells; each runs only if the
	/// earlier ones passed. For example, an ALL_FACTION deck of 19 cards fails the size check,
	/// shows that popup, and skips the hero, rarity and spell checks.
	/// </summary>
	public bool ValidateArmy(){
		if(draft){
			// a draft has no army to validate
			return true;
		}
		MyUtils.Log("validating army...");
		// The army checked is the deck in the player's currently selected slot, paired with the
		// currently selected hero.
		Deck army = Player.instance.deckSlots[Player.instance.selectedDeck];
		HeroData hero = Player.instance.selectedHero; 
		bool isValid = true;

		// validate factions
		switch(type){
		case types.ALL_FACTION:
			// no validation is necessary, all factions allowed
			break;
		case types.DUEL_FACTION:
			isValid = army.IsDualColor(faction1, faction2);
			if(!isValid){
				NotifyPopup.instance.Show("Your active army must contain only "+ CardData.colorStrings[(int)faction1] +  CardData.cardColorNames[(int)faction1] + "</color> and " + CardData.colorStrings[(int)faction2] + CardData.cardColorNames[(int)faction2] + "</color> units and heroes.");
			}
			break;
		case types.MONO_FACTION:
			isValid = army.IsColor(faction1);
			if(!isValid){
				NotifyPopup.instance.Show("Your active army must contain only "+ CardData.colorStrings[(int)faction1] + CardData.cardColorNames[(int)faction1] + "</color> cards.");
			}
			break;
		}

		// The minimum of 20 applies to every non-draft tournament, whatever its type.
		if(isValid && army.cards.Count < 20){
			isValid = false;
			NotifyPopup.instance.Show("You must have at least <color=white>20 cards</color> in your army");
		}
		
		// validate hero
		if(isValid){
			switch(type){
				case types.DUEL_FACTION:
					// In a two-faction tournament the hero may belong to either faction.
					if(hero.heroRace != faction1 && hero.heroRace != faction2){
						isValid = false;
					}
					if(!isValid){
						NotifyPopup.instance.Show("Your active army must have a "+ CardData.colorStrings[(int)faction1] + CardData.cardColorNames[(int)faction1] + "</color> or " + CardData.colorStrings[(int)faction2] + CardData.cardColorNames[(int)faction2] +"</color> hero.");
					}
					break;
				case types.MONO_FACTION:
					if(hero.heroRace != faction1){
						isValid = false;
						NotifyPopup.instance.Show("Your active army must have a "+ CardData.colorStrings[(int)faction1] +  CardData.cardColorNames[(int)faction1] + "</color> hero.");
					}
					break;
			}
		}

		// validate card rarity
		if(isValid && maxRarity != CardData.cardRarities.LEGENDARY){
			isValid = army.IsMaxRarity(maxRarity);
			if(!isValid){
				NotifyPopup.instance.Show("Your army must only contain cards of "+ CardData.rarityColors[(int)maxRarity] + CardData.rarityNames[(int)maxRarity] + "</color> rarity or less.");
			}
		}

		// validate no spells
		if(isValid && !allowSpells){
			isValid = !army.HasSpells();
			if(!isValid){
				NotifyPopup.instance.Show("Your army must not contain any " + CardData.colorStrings[6] + "spells</color>.");
			}
		}
		MyUtils.Log("isValid = "+isValid);
		return isValid;
	}
}
