/*
 * Describes one shop offer: what is bought (purchaseType), the currency it costs (costType, an
 * enum separate from types), its prices and display text, and an optional pack prefab or items. It
 * holds no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchaseData : MonoBehaviour 
{
	public enum types
	{
		GEMS,
		CASH,
		CARD,
		SINGLECARD,
        ITEMS,
	}
	public enum costTypes
	{
		CASH,
		GOLD,
		GEMS,
	}
	public string shopTitle;
	public string description;
	public string bigDescription;
	public types purchaseType;
	public float purchaseCost; //in dollars
	public int kredsCost;
	public string itemName; //name for either card or gems
	public string androidProductName;
	public costTypes costType;
    public List<InventoryItem> inventoryItems;
    public List<int> rewardCounts;
	public int amountRecieved;
	public string purchaseDescription;
	public Pack packPrefab;
	public Sprite productImage;
	public GameObject objectModel;
	public Sprite packSprite;
	public bool setPackReminderThreshhold;
	public Color titleColor = Color.white;
    public int levelLock = 0;
}
