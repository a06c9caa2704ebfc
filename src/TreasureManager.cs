using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inventory item manager.
/// </summary>
public class TreasureManager : MonoBehaviour {
	#region Vars
	/// <summary>
	/// The instance.
	/// </summary>
	public static TreasureManager instance;
	/// <summary>
	/// The m items.
	/// </summary>
	List<InventoryItem> m_items;
	/// <summary>
	/// The items.
	/// </summary>
	public List<InventoryItem> allItems;
	/// <summary>
	/// The item dic.
	/// </summary>
	private Dictionary<string, InventoryItem> itemDic;
	#endregion
	#region Core
	/// <summary>
	/// Gets the items.
	/// </summary>
	/// <value>The items.</value>
	public List<InventoryItem> items {
		get {
			return m_items;
		}
	}
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake() {
		// Last instance to wake wins; other scripts reach the inventory only through this static.
		instance = this;

		itemDic = new Dictionary<string, InventoryItem>();

		for (int i = 0; i < allItems.Count; i++) {
			// Dictionary.Add throws on a repeated itemName, so every catalogue entry in allItems
			// must have a unique name.
			itemDic.Add(allItems[i].itemName, allItems[i]);
		}
		// Starts empty; the stock is rebuilt later through AddNewItem or the AddItem overloads.
		m_items = new List<InventoryItem>();
	}
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear() {
		// Destroys the instantiated copies, not the catalogue prefabs in allItems.
		MyUtils.Log("*** clearing treasures ", false);
		if (m_items != null) {
			for (int i = 0; i < m_items.Count; i++) {
				Destroy(m_items[i].gameObject);
			}
		}

		m_items = new List<InventoryItem>();
	}
	/// <summary>
	/// Adds the item.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="notifyOnNew">If set to <c>true</c> notify on new.</param>
	public void AddItem(InventoryItem item, bool notifyOnNew = false) {
		// Stacks by itemName: an existing entry grows by the incoming itemCount and no new object
		// is made.
		bool foundDupe = false;

		for (int i = 0; i < m_items.Count; i++) {
			if (m_items[i].itemName == item.itemName) {
				m_items[i].itemCount += item.itemCount;
				foundDupe = true;
				break;
			}
		}

		if (!foundDupe) {
			// A fresh copy is stored so that count changes never touch the passed-in template.
			InventoryItem item2 = Instantiate(item) as InventoryItem;
			if (notifyOnNew) {
				item2.notifyNew = true;
			}
			item2.transform.SetParent(this.transform);

			m_items.Add(item2);
		}
	}

	/// <summary>
	/// Adds the item.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="count">Count.</param>
	/// <param name="notifyOnNew">If set to <c>true</c> notify on new.</param>
	public void AddItem(InventoryItem item, int count, bool notifyOnNew = false) {
		// Same stacking rule, but the added amount is the count argument, not item.itemCount.
		bool foundDupe = false;

		for (int i = 0; i < m_items.Count; i++) {
			if (m_items[i].itemName == item.itemName) {
				m_items[i].itemCount += count;
				foundDupe = true;
				break;
			}
		}

		if (!foundDupe) {
			InventoryItem item2 = Instantiate(item) as InventoryItem;
			// A new entry's count is overwritten with count, whatever the template held.
			item2.itemCount = count;

			if (notifyOnNew) {
				item2.notifyNew = true;
			}
			item2.transform.SetParent(this.transform);

			m_items.Add(item2);
		}
	}

	/// <summary>
	/// Adds the single item.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="notifyOnNew">If set to <c>true</c> notify on new.</param>
	public void AddSingleItem(InventoryItem item, bool notifyOnNew = false) {
		// Adds exactly one unit and makes sure the entry has a nonzero nextOpenSeed, so the next
		// open has a seed ready.
		bool foundDupe = false;

		for (int i = 0; i < m_items.Count; i++) {
			if (m_items[i].itemName == item.itemName) {
				m_items[i].itemCount += 1;

				// Zero means no seed yet; an existing seed is kept so the rolled reward stays the
				// same.
				if (m_items[i].nextOpenSeed == 0) {
					m_items[i].nextOpenSeed = MyUtils.GetSeed();
				}
				foundDupe = true;
				break;
			}
		}

		if (!foundDupe) {
			InventoryItem item2 = Instantiate(item) as InventoryItem;

			if (notifyOnNew) {
				item2.notifyNew = true;
			}

			item2.nextOpenSeed = MyUtils.GetSeed();

			item2.transform.SetParent(this.transform);
			m_items.Add(item2);
		}
	}

	/// <summary>
	/// Adds the new item.
	/// </summary>
	/// <param name="itemName">Item name.</param>
	/// <param name="itemCount">Item count.</param>
	/// <param name="nextOpenSeed">Next open seed.</param>
	public void AddNewItem(string itemName, int itemCount, int nextOpenSeed) {
		// Restores an entry by name, for example from saved data. Unlike the other adders, it
		// keeps scanning after a match and overwrites the seed with the given one.
		bool foundDupe = false;

		for (int i = 0; i < m_items.Count; i++) {
			if (m_items[i].itemName == itemName) {
				m_items[i].itemCount += itemCount;
				m_items[i].nextOpenSeed = nextOpenSeed;
				foundDupe = true;
			}
		}

		// Names missing from the catalogue are dropped without error.
		if (!foundDupe && itemDic.ContainsKey(itemName)) {
			InventoryItem newItem = Instantiate(itemDic[itemName]) as InventoryItem;

			// worldPositionStays false keeps the prefab's local transform under this manager.
			newItem.transform.SetParent(this.transform, false);

			newItem.itemCount = itemCount;
			newItem.nextOpenSeed = nextOpenSeed;

			m_items.Add(newItem);
		}
	}
	/// <summary>
	/// Removes the item.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="count">Count.</param>
	public void RemoveItem(InventoryItem item, int count) {
		// Only the first match is changed. The entry leaves the list at zero or below, but its
		// GameObject is not destroyed here.
		for (int i = 0; i < m_items.Count; i++) {
			if (m_items[i].itemName == item.itemName) {
				m_items[i].itemCount -= count;
				if (m_items[i].itemCount <= 0) {
					m_items.Remove(m_items[i]);
				}
				break;
			}
		}
	}
	/// <summary>
	/// Consumes the item.
	/// </summary>
	/// <param name="itemName">Item name.</param>
	public void ConsumeItem(string itemName) {
		// GetItem returns null for an unknown name, so this throws unless the item is held.
		InventoryItem i = GetItem(itemName);

		i.itemCount -= 1;

		if (i.itemCount <= 0) {
			m_items.Remove(i);
		}
	}
	/// <summary>
	/// Gets the count.
	/// </summary>
	/// <returns>The count.</returns>
	/// <param name="itemName">Item name.</param>
	public int GetCount(string itemName) {
		for (int i = 0; i < m_items.Count; i++) {
			if (m_items[i].itemName == itemName) {
				return m_items[i].itemCount;
			}
		}
		// An unheld item counts as zero rather than null.
		return 0;
	}
	/// <summary>
	/// Checks the notify new.
	/// </summary>
	/// <returns><c>true</c>, if notify new was checked, <c>false</c> otherwise.</returns>
	public bool CheckNotifyNew() {
		if (m_items != null) {
			for (int i = 0; i < m_items.Count; i++) {
				if (m_items[i].notifyNew) {
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Clears the notify new.
	/// </summary>
	public void ClearNotifyNew() {
		for (int i = 0; i < m_items.Count; i++) {
			m_items[i].notifyNew = false;
		}
	}
	/// <summary>
	/// Gets the item.
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="itemName">Item name.</param>
	public InventoryItem GetItem(string itemName) {
		for (int i = 0; i < m_items.Count; i++) {
			if (m_items[i].itemName == itemName) {
				return m_items[i];
			}
		}
		return null;
	}
	#endregion

	//store
	/// <summary>
	/// Determines whether this instance is an item the specified itemName.
	/// </summary>
	/// <returns><c>true</c> if this instance is an item the specified itemName; otherwise, <c>false</c>.</returns>
	/// <param name="itemName">Item name.</param>
	public bool IsItem(string itemName) {
		// Checks the catalogue (allItems), not the player's stock.
		for (int i = 0; i < allItems.Count; i++) {
			if (allItems[i].itemName == itemName) {
				return true;
			}
		}
		return false;
	}

	//debug
	/// <summary>
	/// Gives all treasures.
	/// </summary>
	public void GiveAllTreasures() {
		// Replaces the whole stock with 100 of each catalogue item.
		Clear();

		for (int i = 0; i < allItems.Count; i++) {
			InventoryItem item2 = Instantiate(allItems[i]) as InventoryItem;

			item2.transform.SetParent(this.transform, false);

			item2.itemCount = 100;

			m_items.Add(item2);
		}
		// The panel exists only while the treasure scene is loaded.
		if (TreasurePanel.instance) {
			TreasurePanel.instance.Refresh();
		}
	}
}
