/*
 * Rolls one random equipment item. It sorts every item registered in EquipmentManager into rarity
 * buckets, picks a rarity by weighted chance, then picks uniformly within that bucket.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentPack : MonoBehaviour
{
	public float legendaryChance;
	public float epicChance;
	public float rareChance;
	public float uncommonChance;
	public float commonChance;

	public List<EquipmentData> possibleEq;

	List<EquipmentData> commonEq;
	List<EquipmentData> uncommonEq;
	List<EquipmentData> rareEq;
	List<EquipmentData> epicEq;
	List<EquipmentData> legendaryEq;

	public EquipmentData GetEquipment()
	{

		// Buckets are rebuilt on every call from the manager's current contents.
		commonEq = new List<EquipmentData>();
		uncommonEq = new List<EquipmentData>();
		rareEq = new List<EquipmentData>();
		epicEq = new List<EquipmentData>();
		legendaryEq = new List<EquipmentData>();

		// Fill our lists of types
		foreach( KeyValuePair<string, EquipmentData> pair in EquipmentManager.instance.allEquipment )
		{
			switch( pair.Value.rarity )
			{
			case CardData.cardRarities.COMMON:
				commonEq.Add( pair.Value );
				break;
			case CardData.cardRarities.UNCOMMON:
				uncommonEq.Add( pair.Value );
				break;
			case CardData.cardRarities.RARE:
				rareEq.Add( pair.Value );
				break;
			case CardData.cardRarities.ULTRARARE:
				epicEq.Add( pair.Value );
				break;
			case CardData.cardRarities.LEGENDARY:
				legendaryEq.Add( pair.Value );
				break;
			}
		}

		// Do our random check to see which rarity
		float total = commonChance;
		float uncommonCheck = total + uncommonChance;
		float rareCheck = uncommonCheck + rareChance;
		float epicCheck = rareCheck + epicChance;
		float legendaryCheck = epicCheck + legendaryChance;

		// The float overload of Random.Range can return its maximum, so a roll exactly at the top
		// falls through to legendary.
		float rarityCheck = UnityEngine.Random.Range( 0, legendaryCheck );

		EquipmentData temp;

		// The chosen bucket must be non-empty: Random.Range(0, 0) returns 0 and indexing an empty
		// list throws.
		if( rarityCheck < commonChance )
		{
			temp = commonEq[UnityEngine.Random.Range( 0, commonEq.Count )];
		}else if( rarityCheck < uncommonCheck )
		{
			temp= uncommonEq[UnityEngine.Random.Range( 0, uncommonEq.Count )];
		}else if( rarityCheck < rareCheck )
		{
			temp = rareEq[UnityEngine.Random.Range( 0, rareEq.Count )];
		}else if( rarityCheck < epicCheck )
		{
			temp = epicEq[UnityEngine.Random.Range( 0, epicEq.Count )];
		}else{
			temp = legendaryEq[UnityEngine.Random.Range( 0, legendaryEq.Count )];
		}

		return temp;
	}

}
