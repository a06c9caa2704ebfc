/*
 * Holds one card's rules data, presentation assets and display strings, plus static lookup tables
 * indexed by the card enums. Awake copies attack and defense into the base and max fields. It also
 * replaces each special prefab reference with a clone parented under this object and fills default
 * values. The specials list then drives HasSpecial, RemoveSpecial and the two rich-text builders.
 * CheckImageLoaded and MakeImage fetch the card art from an asset bundle chosen by imageBundle or
 * cardSet, and CleanUp releases the art and sounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardData : MonoBehaviour
{
	public enum cardRarities
	{
		COMMON,
		UNCOMMON,
		RARE,
		ULTRARARE,
		LEGENDARY
	};

	public enum attackTypes
	{
		ATTACK,RANGED,MAGIC
	};

	public enum cardClasses
	{
		INFANTRY, RANGED, CAVALRY, ELEMENTAL, BEAST, WALL,
		SPELL, MAGE, SUPPORT, MEK, TRAP, DRAGON, MAX
	};

	public enum cardTypes
	{
		UNIT, HERO, SPELL, EQUIPMENT, MAX
	};

	public enum cardColors
	{
		ATLANTEAN, DARK_ELF, HIGH_ELF, SPIDER_PEOPLE, ORC, WORDLESS, NEUTRAL, MAX
	};

	public enum cardSets
	{
		BASIC,
		DRAGONS,
		CREW
	}

	public CardData.cardRarities	rarity;
	public CardData.cardClasses		cardClass;
	public CardData					precursor;
	public bool						evolvable;

	public bool						prototype;
	public bool						preview;
	public bool						noAttack;
	public CardData.cardSets		cardSet;

	public string					cardName;
	public string					displayName;
	public string					cardDescription;
	/// <summary>
	/// There is one entry per cardTypes value before MAX, and UNIT maps to an empty string.
	/// </summary>
	public static string[]			cardTypeNames = new string[] { "", "Hero", "Spell", "Equipment" };
	public cardTypes 				cardType;
	/// <summary>
	/// Indexed by cardColors, with eight entries: one per value, including MAX.
	/// </summary>
	public static string[] 			cardColorNames = new string[] { "Atlantean", "Dark Elf", "High Elf", "Spider People", "Orcish Tribes", "Nameless Horde", "Spell", "Max" };
	/// <summary>
	/// Rich-text opening color tags indexed by cardColors, with seven entries covering ATLANTEAN
	/// through NEUTRAL; colorStrings2 holds the same colors without the tag brackets.
	/// </summary>
	public static string[]			colorStrings = new string[] { "<#405EC7>", "<#6E586E>", "<#476C09>", "<#CA297D>", "<#D2342D>", "<#962BFF>","<#2BFF9D>" };
	public static string[]			colorStrings2 = new string[] { "#405EC7", "#6E586E", "#476C09", "#CA297D", "#D2342D", "#962BFF","#2BFF9D" };
	/// <summary>
	/// Indexed by cardRarities, with five entries; rarityColors2 holds the same colors without the
	/// tag brackets.
	/// </summary>
	public static string[]			rarityColors = new string[] { "<#C45408>", "<#AAAAAA>", "<#EADF25>", "<#AD05C1>", "<#FF0000>" };
	public static string[]			rarityColors2 = new string[] { "#C45408", "#AAAAAA", "#EADF25", "#AD05C1", "#FF0000" };
	/// <summary>
	/// Display names by cardRarities index; ULTRARARE is shown as "epic".
	/// </summary>
	public static string[]			rarityNames = new string[] { "common", "uncommon", "rare", "epic", "legendary" };
	/// <summary>
	/// There is one name per cardSets value, in enum order.
	/// </summary>
	public static string[]			setNames = new string[] { "Basic", "Dragons", "Crew" };
	/// <summary>
	/// The row is the cardClasses index (twelve rows; MAX has none) and the column is the
	/// cardRarities index. For example, [(int)cardClasses.WALL, (int)cardRarities.RARE] gives
	/// "Heavy Wall".
	/// </summary>
	public static string[,]			cardClassNames = new string[,]
									{
										{ "Infantry", "Elite Infantry", "Infantry Hero", "Champion Infantry", "Legendary Infantry" },
										{ "Ranged", "Elite Ranged", "Ranged Hero", "Champion Ranged", "Legendary Ranged" },
										{ "Cavalry", "Elite Cavalry", "Cavalry Hero", "Champion Cavalry", "Legendary Cavalry" },
										{ "Lesser Elemental", "Elemental", "Greater Elemental", "Mythical Elemental", "Legendary Elemental" },
										{ "Beast", "Greater Beast", "Beast Hero", "Mythical Beast", "Legendary Beast" },
										{ "Light Wall", "Wall", "Heavy Wall", "Fortress", "Stronghold" },
										{ "Spell", "Uncommon Spell", "Rare Spell", "Mystic Spell", "Legendary Spell" },
										{ "Mage", "Adept Mage", "Master Mage", "Champion Mage", "Legendary Mage" },
										{ "Support", "Elite Support", "Support Hero", "Champion Support", "Legendary Support" },
										{ "Mek", "Advanced Mek", "Power Mek", "Supreme Mek", "Legendary Mek" },
										{ "Trap", "Advanced Trap", "Deadly Trap", "Masterful Trap", "Legendary Trap" },
										{ "Dragon", "Dragon", "Young Dragon", "Dragon", "Elder Dragon" }
									};
	public cardColors				cardColor;
	public CardData.attackTypes		attackType;

	public int						attack;
	public int						defense;
	public int						playTime;
	public int						startingPlayTime;
	/// <summary>
	/// MakeSpecialsTooltip substitutes this count for "#targets" in special descriptions.
	/// </summary>
	public int						spellTargets = 1;

	public List<Special>			specials;

	public Sprite					unitImage;
	/// <summary>
	/// The asset name that CheckImageLoaded and MakeImage load from the chosen bundle.
	/// </summary>
	public string					unitImageName;
	/// <summary>
	/// The bundle name to use; when null or empty, the bundle is picked from cardSet instead.
	/// </summary>
	public string					imageBundle;
	public Vector2					armyViewOffset;
	public Vector3					projectileOffset;
		
	public AudioClip				entrySound;
	public string					entrySoundName;
	public float					entrySoundVolume = 0.5f;
	public AudioClip				deathSound;
	public string					deathSoundName;
	public float					deathSoundVolume = 0.5f;
	public string[]					tags;
	/// <summary>
	/// These four are overwritten in Awake from attack and defense, so values set on the prefab do
	/// not survive.
	/// </summary>
	public int						maxDefense;
	public int						maxAttack;
	public int						baseAttack;
	public int						baseDefense;
	public bool						flagAsNew;
	public int						skullRequirement;

	public bool						monoBonusApplied;

	void							Awake ()
	{
		// A null serialized list becomes empty so that this loop and later lookups can iterate it.
		if (specials == null) { specials = new List<Special>(); }
		maxDefense = defense;
		maxAttack = attack;
		baseAttack = attack;
		baseDefense = defense;
		for (int i = 0; i < specials.Count; ++i)
		{
			if (specials[i] != null)
			{
				// Each prefab reference is replaced by a fresh instance under this card, so later
				// edits and the Destroy in RemoveSpecial act on this card's copy only.
				specials[i] = Instantiate(specials[i]) as Special;
				specials[i].transform.SetParent(this.transform);
			}
			else
			{
				// Null entries are logged but left in the list.
				MyUtils.LogError("Null special found on card " + cardName);
			}
		}
		// Zero counts as unset, so playTime becomes the starting value.
		if (startingPlayTime == 0) { startingPlayTime = playTime; }
		// Only an exactly empty name falls back to cardName; a null displayName stays null.
		if (displayName == string.Empty) { displayName = cardName; }
	}

	public bool				HasSpecial(string specialName)
	{
		for (int i = 0; i < specials.Count; ++i)
		{
			// The comparison is exact and case-sensitive, and the method returns at the first
			// match.
			if (specials[i].specialName == specialName) { return true; }
		}
		return false;
	}

	public bool				HasTag(string tagName)
	{
		// tags must be non-null here; matching is exact.
		for (int i = 0; i < tags.Length; ++i)
		{
			if (tags[i] == tagName) { return true; }
		}
		return false;
	}

	public void				RemoveSpecial(string specialName)
	{
		for (int i = 0; i < specials.Count; ++i)
		{
			if (specials[i].specialName == specialName)
			{
				Special				s;
				s = specials[i];
				// Each matching special gets OnSpecialRemoved while its object still exists, then
				// leaves the list and is destroyed; a receiver is optional.
				s.gameObject.SendMessage("OnSpecialRemoved", null, SendMessageOptions.DontRequireReceiver);	
				specials.Remove(s);
				Destroy(s.gameObject);
			}
		}
	}

	public void				RemoveSpecial(Special special)
	{
		// The message is sent before Destroy so the special's own components can still react.
		special.gameObject.SendMessage("OnSpecialRemoved", null, SendMessageOptions.DontRequireReceiver);
		specials.Remove(special);
		Destroy(special.gameObject);
	}

	public static Color		GetColor(cardColors faction)
	{
		// Any value not listed below, such as MAX, keeps white.
		Color color = Color.white;
		switch (faction)
		{
			case CardData.cardColors.ATLANTEAN:
				color = MyUtils.HexToColor("32E9FFFF");
				break;
			case CardData.cardColors.DARK_ELF:
				color = MyUtils.HexToColor("727190FF");
				break;
			case CardData.cardColors.HIGH_ELF:
				color = MyUtils.HexToColor("FFEF39FF");
				break;
			case CardData.cardColors.NEUTRAL:
				color = MyUtils.HexToColor("CACACAFF");
				break;
			case CardData.cardColors.ORC:
				color = MyUtils.HexToColor("FD465BFF");
				break;
			case CardData.cardColors.SPIDER_PEOPLE:
				color = MyUtils.HexToColor("33E230FF");
				break;
			case CardData.cardColors.WORDLESS:
				color = MyUtils.HexToColor("9166CAFF");
				break;
		}

		return color;
	}

	/// <summary>
	/// Makes the specials text.
	/// </summary>
	/// <returns>The specials text.</returns>
	public string 			MakeSpecialsText()
	{
		string				specialsString = string.Empty;
		// isFirst stays false until the first shown special is written, so it decides when a comma
		// goes in front. For example, a shown A followed by a debuff B gives "A,
		// <color=red>B</color>".
		bool				isFirst = false;
		for (int i = 0; i < specials.Count; ++i)
		{
            if (specials[i].showSpecial)
            {
                if (isFirst) { specialsString += ", "; }
                // When a special has both flags, debuff styling wins over magic styling.
                if (specials[i].debuff)
                {
                    specialsString += "<color=red>" + specials[i].specialName + "</color>";
                }
                else if (specials[i].magic)
                {
                    specialsString += "<#B066FF>" + specials[i].specialName + "</color>";
                }
                else
                {
                    specialsString += specials[i].specialName;
                }
                isFirst = true;
            }
		}
		return specialsString;
	}

	public string 			MakeSpecialsTooltip()
	{
		string				specialsString = string.Empty;
		bool 				isFirst = false;
		for (int i = 0; i < specials.Count; ++i)
		{
			if (specials[i].showSpecial)
			{
				// This follows the same pattern as MakeSpecialsText, but entries are separated by
				// a blank line and each name is followed by its description.
				if (isFirst) { specialsString += "\n\n"; }
				if (specials[i].debuff)
				{
					specialsString += "<color=red>" + specials[i].specialName + "</color>: ";
				}
				else if (specials[i].magic)
				{
					specialsString += "<#B066FF>" + specials[i].specialName + " (magic ability)</color>: ";
				}
				else
				{
					specialsString += "<color=white>"+specials[i].specialName + "</color>: ";
				}
				// Every "#targets" becomes spellTargets in white followed by a space. For example,
				// with spellTargets 2, "Hits #targets" becomes "Hits <color=white>2</color> ".
				specialsString += specials[i].description.Replace("#targets", "<color=white>" + spellTargets.ToString() + "</color> ");
				isFirst = true;
			}
		}
		return specialsString;
	}

	public void CheckImageLoaded()
	{
		// Loads only when no sprite is held yet and caches the result in unitImage; MakeImage
		// performs the same lookup but returns the sprite without caching it.
		if (unitImage == null)
		{
			AssetBundle 				bundle = null;
			string						bundleName;
			bundleName = imageBundle;
			if (bundleName == string.Empty || bundleName == null)
			{
				// BASIC and any unlisted set use the "cards" bundle.
				switch(cardSet)
				{
					case cardSets.BASIC:
					default:
						bundleName = "cards";
						break;
					case cardSets.DRAGONS:
						bundleName = "dragoncards";
						break;
					case cardSets.CREW:
						bundleName = "crewrewards";
						break;
				}
			}
			else
			{
				MyUtils.Log("bundleName Not Empty - length = " + bundleName.Length);
			}
			bundle = BundleLoader.instance.GetBundle(bundleName);
			// A bundle that is not available leaves unitImage null.
			if (bundle)
			{
				unitImage = bundle.LoadAsset(unitImageName) as Sprite;
			}
		}
	}

	public Sprite MakeImage()
	{
		AssetBundle 				bundle = null;
		string						bundleName;
		bundleName = imageBundle;
		if (bundleName == string.Empty || bundleName == null)
		{
			switch(cardSet)
			{
				case cardSets.BASIC:
				default:
					bundleName = "cards";
					break;
				case cardSets.DRAGONS:
					bundleName = "dragoncards";
					break;
				case cardSets.CREW:
					bundleName = "crewrewards";
					break;
			}
		}
		else
		{
			MyUtils.Log("bundleName Not Empty - length = " + bundleName.Length);
		}
		bundle = BundleLoader.instance.GetBundle(bundleName);
		if (bundle)
		{
			return bundle.LoadAsset(unitImageName) as Sprite;
		}
		// Null tells the caller the bundle was not available.
		return null;
	}

	public void CleanUp()
	{
		// Each asset is unloaded only if present, and its field is then nulled, so a later
		// CheckImageLoaded loads the sprite again.
		if (unitImage != null)
		{
			Resources.UnloadAsset(unitImage);
		}
		unitImage = null;

		if (entrySound != null)
		{
			Resources.UnloadAsset(entrySound);
		}
		entrySound = null;

		if (deathSound != null)
		{
			Resources.UnloadAsset(deathSound);
		}
		deathSound = null;
	}
}
