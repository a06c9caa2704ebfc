/*
 * Defines an inventory item: display data, stack count, what it needs to open and what reward it
 * yields, with counts and seed kept in anti-cheat ObscuredInt values instead of plain ints.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class InventoryItem : MonoBehaviour
{
	public enum rewardTypes
	{	
		GOLD,
		CARD,
		ENERGY,
		CHEST,
		GEM,
		XP,
		CLEARTIMER,
		REFRESHSTORE,
		EQUIPMENT,
		NONE
	};

	public string itemName;
	public string displayName;
	public string description;
	public Transform worldObject;
	public Sprite icon;
	public ObscuredInt itemCount = 1;
	public bool useable = true;
	public InventoryItem requiresToOpen;
	public ObscuredInt usedPerReward = 1;
	public rewardTypes rewardType;
	public RewardTable chestReward;
	public Pack packReward;
	public EquipmentPack equipmentReward;
	public ObscuredInt rewardCount = 1;
	public ObscuredInt nextOpenSeed = 0;
	public bool notifyNew;
}
