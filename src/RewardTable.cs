/*
 * Describes one reward chest: its look, opening time, gold range and possible special items. Gold
 * is drawn from a seed the player supplies for this chest, so the same seed gives the same amount.
 */
using UnityEngine;
using System.Collections.Generic;
public class RewardTable : MonoBehaviour 
{
	public enum chestTypes
	{
		WOOD,
		SILVER,
		GOLD,
		EPIC,
		STEEL,
		SPECIAL,
		NONE
	}
	public string chestName;
	public Sprite chestImage;
	public float openSeconds;
	public chestTypes chestType;
	public int minGold;
	public int maxGold;
	public bool alwaysItem;
	public InventoryItem[] specialItems;
	public float[] itemChances;
	
	public int GenerateGold()
	{
		int seed = Player.instance.FindChestSeed(this);

		// This reseeds Unity's global generator, so later Random calls elsewhere follow from this
		// seed. The int Range excludes maxGold, so gold runs from minGold to maxGold minus 1.
		UnityEngine.Random.seed = seed;
		int gold = UnityEngine.Random.Range(minGold, maxGold);
		return gold;
	}
	
	public InventoryItem GenerateItem()
	{
		
		List<InventoryItem> items = new List<InventoryItem>();
		// Each item is rolled on its own against itemChances[i], and one passing item is then
		// picked uniformly. When alwaysItem is set, all items are rolled again until at least one
		// passes.
		do
		{
			for(int i = 0; i< specialItems.Length; i++)
			{
				var random = UnityEngine.Random.value;
				if(random < itemChances[i])
				{
					items.Add(specialItems[i]);
				}
			}
		}
		while(alwaysItem && items.Count < 1);
		
		if(items.Count > 0)
		{
			int itemIndex = UnityEngine.Random.Range(0, items.Count);
			return items[itemIndex];
		}
		return null;
	}
}
