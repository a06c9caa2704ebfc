/*
 * Describes one equipment item: display text, rarity, icon, stat modifiers, specials and faction
 * restriction. Its buy and sell values are fixed tables keyed by rarity, and its tooltip is rich
 * text built from CardData's lookup arrays.
 */
using UnityEngine;

public class EquipmentData : MonoBehaviour
{
	public enum equipmentTypes
	{
		ON_START,
		ON_TURN,
		PASSIVE
	};

	public string equipmentName;
	public string displayName;
	public bool nameIsPlural;
	public string description;
	public CardData.cardRarities rarity;

	/// <summary>
	/// Any rarity outside the five listed cases gives 0.
	/// </summary>
	public int value
	{
		get
		{
			int ret = 0;
			switch( rarity )
			{
				case CardData.cardRarities.COMMON:
					ret = 3;
					break;
				case CardData.cardRarities.UNCOMMON:
					ret = 12;
					break;
				case CardData.cardRarities.RARE:
					ret = 25;
					break;
				case CardData.cardRarities.ULTRARARE:
					ret = 85;
					break;
				case CardData.cardRarities.LEGENDARY:
					ret = 200;
					break;
			}
			return ret;
		}
	}
	/// <summary>
	/// Same rarity keying as value on a smaller scale; unlisted rarities give 0.
	/// </summary>
	public int sellValue
	{
		get
		{
			int ret = 0;
			switch( rarity )
			{
				case CardData.cardRarities.COMMON:
					ret = 1;
					break;
				case CardData.cardRarities.UNCOMMON:
					ret = 2;
					break;
				case CardData.cardRarities.RARE:
					ret = 4;
					break;
				case CardData.cardRarities.ULTRARARE:
					ret = 8;
					break;
				case CardData.cardRarities.LEGENDARY:
					ret = 20;
					break;
			}
			return ret;
		}
	}
	public Sprite icon;
	public int healthMod;
	public int armyMod;
	public EquipmentData.equipmentTypes equipmentType;
	public Special[] equipmentSpecials;
	public bool markedNew;
	public CardData.cardColors faction = CardData.cardColors.NEUTRAL;
	public CardData.cardColors PreferredFaction = CardData.cardColors.NEUTRAL;

	public string GetTooltipText()
	{
		string retString = string.Empty;

		// CardData's arrays are indexed by the enum's integer value, so they must follow the
		// cardRarities order; the name line ends with a closing colour tag.
		retString += CardData.rarityColors[(int)rarity] +  displayName + " (" + CardData.rarityNames[(int)rarity] + ")" + "</color>" + '\n';

		retString += description;

		// Neutral items add no restriction line; any other faction is named as the only one
		// allowed, the same rule HeroData.CanEquip applies.
		if( faction != CardData.cardColors.NEUTRAL )
		{
			retString += '\n' + "(only equippable by " + CardData.colorStrings[(int)faction] + CardData.cardColorNames[(int)faction] + "</color> heroes.)";
		}

		return retString;
	}
}
