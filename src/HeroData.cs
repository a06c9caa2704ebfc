/*
 * Holds a hero's definition and progression: XP gives its level through XPTable, and level gives
 * army size, maximum health and which specials are active. Specials come from three parallel lists
 * sharing one index (prefab, unlock level, remove level), and one is active while unlock level <=
 * level < remove level. ConfigureSpecials turns that set into child instances on Start and after
 * each xp assignment; the text helpers compute the same set without instantiating.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroData : MonoBehaviour
{
	public enum unlockTypes
	{
		STARS,
		CROWNS,
		GEMS,
		SPECIAL
	};

	public string heroName;
	public string displayName;

	public string heroTitle;
	public string heroDescription;
	public CardData.cardColors heroRace;
	public Sprite heroFG;
	public Sprite heroBG;
	public Vector2 projectileOffset;
	public string heroFGName;
	public string heroBGName;
	public string heroBundleName;
	public bool forceClip;
	public int startingHealth;
	public int healthUpgrade;
	public int healthUpgradeLevels;
	public bool refundable;
	public bool refunded;
	public int startingArmy;
	public int armyUpgrade;
	public int armyUpgradeLevels;
	public int startingLevel;
	int m_xp;
	int m_minXP;

	/// <summary>
	/// The minimum is read from XPTable on the first set when startingLevel is above 0; after
	/// clamping, the instantiated specials are rebuilt.
	/// </summary>
	public int xp
	{
		get{ return m_xp; }
		set
		{
			// Allows individual minimums if they were ever to be needed
			if( m_minXP == 0 && startingLevel > 0 )
				m_minXP = XPTable.instance.GetXP( startingLevel );

			m_xp = value;

			if( m_xp < m_minXP )
				m_xp = m_minXP;

			ConfigureSpecials();
		}
	}

	public bool playerHero = true;

	public int level
	{
		get
		{
			return XPTable.instance.GetLevel( xp );
		}
		// Writes m_xp directly, so unlike the xp setter it skips the m_minXP clamp and does not
		// call ConfigureSpecials.
		set
		{
			if( value < startingLevel )
				value = startingLevel;

			m_xp = XPTable.instance.GetXP( value );
		}
	}

	public bool prototype;
	public bool beta;

	public string specialsText;

	public int unlockCost;
	public bool unlocked;
	public unlockTypes unlockType;
	public bool startingHero;

	public List<Special> heroSpecialPrefabs;
	public List<int> unlockLevels;
	public List<int> removeLevels;

	public List<Special> heroSpecials;

	/// <summary>
	/// Adds armyUpgrade once per full armyUpgradeLevels past level 1: startingArmy 10, armyUpgrade
	/// 2, armyUpgradeLevels 3 at level 7 gives 10 + (6/3)*2 = 14; armyUpgradeLevels must not be 0.
	/// </summary>
	public int armySize
	{
		get
		{
			int ret = startingArmy;
			int armyLevel = level-1;
			int armyNum = armyLevel / armyUpgradeLevels;
			ret += armyNum * armyUpgrade;
			return ret;
		}
	}

	/// <summary>
	/// Same stepping as armySize using the health fields; GetHealthAtLevel applies it to any given
	/// level.
	/// </summary>
	public int maxHealth
	{
		get
		{
			int ret = startingHealth;
			int healthLevel = level-1;
			int healthNum = healthLevel / healthUpgradeLevels;				
			ret += healthNum * healthUpgrade;
			return ret;
		}
	}

	void Start()
	{
		ConfigureSpecials();
	}

	/// <summary>
	/// Returns healthUpgrade on levels where maxHealth steps up, i.e. when level-1 is a multiple of
	/// healthUpgradeLevels, level 1 included; otherwise 0.
	/// </summary>
	public int GetHealthBonus()
	{
		int dataLevel = level - 1;
		if( dataLevel % healthUpgradeLevels == 0 )
			return healthUpgrade;
		return 0;
	}

	public int GetArmyBonus()
	{
		int dataLevel = level - 1;
		if( dataLevel % armyUpgradeLevels == 0 )
			return armyUpgrade;
		return 0;
	}

	public string AbilityGained()
	{
		int playerLevel = level;

		for( int i = 0; i < heroSpecialPrefabs.Count; i++ )
		{
			if( unlockLevels[i] == playerLevel )
				return heroSpecialPrefabs[i].specialName;
		}

		return string.Empty;
	}

	/// <summary>
	/// Only specials with showSpecial set are listed, separated by blank lines; a levelOverride
	/// above 0 previews another level.
	/// </summary>
	public string AbilitySpecialsText( int levelOverride = 0 )
	{
		bool haveSpecial = false;

		int playerLevel = level;

		if( levelOverride > 0 )
			playerLevel = levelOverride;

		string nextText = string.Empty;

		for( int i = 0; i < heroSpecialPrefabs.Count; i++ )
		{
			if( heroSpecialPrefabs[i].showSpecial && unlockLevels[i] <= playerLevel && removeLevels[i] > playerLevel )
			{
				if( haveSpecial )
					nextText += "\n\n";

				nextText += "<color=white>" + heroSpecialPrefabs[i].specialName + "</color>: " + heroSpecialPrefabs[i].description;

				haveSpecial = true;
			}
		}

		return nextText;
	}

	public bool HasSpecial( string specialName )
	{
		int playerLevel = level;

		for( int i = 0; i < heroSpecialPrefabs.Count; i++ )
		{
			if( heroSpecialPrefabs[i].specialName == specialName && unlockLevels[i] <= playerLevel && removeLevels[i] > playerLevel )
				return true;
		}

		return false;
	}

	public void ConfigureSpecials()
	{
		// Earlier instances are destroyed first so repeated calls do not pile up specials as
		// children.
		specialsText = string.Empty;

		if( heroSpecials != null )
		{
			foreach( Special spec in heroSpecials )
			{
				if( spec != null )
					Destroy( spec.gameObject );
			}
		}

		heroSpecials = new List<Special>();

		int playerLevel = level;

		bool haveSpecial = false;

		for( int i = 0; i < heroSpecialPrefabs.Count; i++ )
		{
			if( unlockLevels[i] <= playerLevel && removeLevels[i] > playerLevel )
			{
				Special tempSpec = Instantiate( heroSpecialPrefabs[i] );

				if( haveSpecial )
					specialsText += ", ";

				specialsText += tempSpec.specialName; 

				haveSpecial = true;

				tempSpec.transform.SetParent( transform, false );

				heroSpecials.Add( tempSpec );
			}
		}

		specialsText = specialsText.Trim();
	}

	public string GetSpecialsText( int levelOverride = 0 )
	{
		int playerLevel = level;

		if( levelOverride > 0 )
			playerLevel = levelOverride;

		bool haveSpecial = false;

		string tempText = string.Empty;

		for( int i = 0; i < heroSpecialPrefabs.Count; i++ )
		{
			if( unlockLevels[i] <= playerLevel && removeLevels[i] > playerLevel )
			{
				if( haveSpecial )
					tempText += ", ";

				tempText += heroSpecialPrefabs[i].specialName; 

				haveSpecial = true;
			}
		}

		return tempText;
	}

	/// <summary>
	/// Calls a method named by message on each live special; DontRequireReceiver lets specials
	/// without that method ignore it.
	/// </summary>
	public void NotifySpecials( string message )
	{
		for( int i = 0; i < heroSpecials.Count; i++ )
		{
			if( heroSpecials[i] != null )
				heroSpecials[i].SendMessage( message, null, SendMessageOptions.DontRequireReceiver );
		}
	}

	public string GetHeroData()
	{
		string ret = heroName + "," + m_xp;

		return ret;
	}

	/// <summary>
	/// Loads sprites only while heroFG is unset; player heroes and heroes with a background name
	/// default to the heroes bundle, others to cards, and a missing bundle leaves the sprites null.
	/// </summary>
	public void CheckImages()
	{
		string search = heroBundleName;

		//load it if it is not set
		if( heroFG == null )
		{
			if( playerHero || heroBGName != string.Empty )
			{
				if( search == string.Empty )
					search = "heroes";

				AssetBundle heroBundle = BundleLoader.instance.GetBundle( search );
				if( heroBundle )
				{
					heroFG = (Sprite)heroBundle.LoadAsset( heroFGName, typeof( Sprite ) );

					if( heroBGName != string.Empty )
					{
						heroBG = (Sprite)heroBundle.LoadAsset( heroBGName, typeof( Sprite ) );
					}
				}
			}
			else
			{
				if( search == string.Empty || search == null )
					search = "cards";

				AssetBundle enemyBundle = BundleLoader.instance.GetBundle( search );
				if( enemyBundle )
				{
					heroFG = (Sprite)enemyBundle.LoadAsset( heroFGName, typeof( Sprite ) );
				}
			}
		}
	}

	public bool CanEquip( EquipmentData equipment )
	{
		if( equipment != null )
		{
			// Most equipment can be equipped by everyone
			if( equipment.faction == CardData.cardColors.NEUTRAL || heroRace == equipment.faction )
				return true;
		}

		return false;
	}

	public int GetHealthAtLevel( int atLevel )
	{
		int ret = startingHealth;
		int healthLevel = atLevel-1;
		int healthNum = healthLevel / healthUpgradeLevels;				
		ret += healthNum * healthUpgrade;
		return ret;
	}
}
