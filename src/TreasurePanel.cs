/*
 * Shows the player's owned inventory items as a selectable list, previews the selected one as a
 * spinning 3D object and applies its reward when the use button is pressed. Refresh rebuilds the
 * list from TreasureManager's live item list, and SelectItem and Configure set the text, preview
 * and button state for the current choice. A use runs as a chain of tween callbacks: UseItem
 * starts the spin, UseAnimComplete shrinks the item, and AnimDone grants the reward, takes the
 * used copies out of TreasureManager and sets the button to "Ok". While that chain runs,
 * selectionDisabled and the disabled scene tabs keep the selection from changing; the next press
 * of "Ok" clears the result and rebuilds the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Treasure panel.
/// </summary>
public class TreasurePanel : MonoBehaviour {

	/// <summary>
	/// The instance.
	/// </summary>
	public static TreasurePanel instance;
	/// <summary>
	/// The item list.
	/// </summary>
	public ItemListManager itemList;
	/// <summary>
	/// The item prefab.
	/// </summary>
	public TreasureItem itemPrefab;
	/// <summary>
	/// The name of the item.
	/// </summary>
	public TextMeshProUGUI itemName;
	/// <summary>
	/// The item description.
	/// </summary>
	public TextMeshProUGUI itemDescription;
	/// <summary>
	/// The top text.
	/// </summary>
	public TextMeshProUGUI topText;
	/// <summary>
	/// The center text.
	/// </summary>
	public TextMeshProUGUI centerText;
	/// <summary>
	/// The use button.
	/// </summary>
	public SimpleButton useButton;
	/// <summary>
	/// The item location.
	/// </summary>
	public GameObject itemLocation;
	/// <summary>
	/// The item container.
	/// </summary>
	public GameObject itemContainer;
	/// <summary>
	/// The description box.
	/// </summary>
	public GameObject descriptionBox;
	/// <summary>
	/// The item box.
	/// </summary>
	public GameObject itemBox;
	/// <summary>
	/// The no treasures.
	/// </summary>
	public GameObject noTreasures;
    /// <summary>
    /// The select sound.
    /// </summary>
    public AudioClip selectSound;
    /// <summary>
    /// The select sound volume.
    /// </summary>
    public float selectSoundVolume;
    /// <summary>
    /// The equipment display.
    /// </summary>
    public GameObject equipmentDisplay;
    /// <summary>
    /// The equipment icon.
    /// </summary>
    public Image equipmentIcon;
    /// <summary>
    /// Tabs that are switched off while the use animation plays and switched back on when it ends,
    /// so the scene cannot change mid-use.
    /// </summary>
    public Tab[] sceneTabs;
    /// <summary>
    /// Holds the card built for a CARD reward; it is hidden again on every Configure.
    /// </summary>
    public CardSpot cardSpot;

	/// <summary>
	/// The items.
	/// </summary>
	List<InventoryItem> items;
	/// <summary>
	/// The selected item.
	/// </summary>
	TreasureItem selectedItem;
    /// <summary>
    /// The starting items.
    /// </summary>
    public List<InventoryItem> startingItems;
    /// <summary>
    /// The world object.
    /// </summary>
    Transform worldObject;
    /// <summary>
    /// The use rotate ease.
    /// </summary>
    public Ease useRotateEase;
    /// <summary>
    /// The time of the anim.
    /// </summary>
    public float animTime;
    /// <summary>
    /// The use scale ease.
    /// </summary>
    public Ease useScaleEase;
    /// <summary>
    /// The start particle prefab.
    /// </summary>
    public PlayParticles startParticlePrefab;
    /// <summary>
    /// The end particle prefab.
    /// </summary>
    public PlayParticles endParticlePrefab;
    /// <summary>
    /// The start particle.
    /// </summary>
    PlayParticles startParticle;
    /// <summary>
    /// The end particle.
    /// </summary>
    PlayParticles endParticle;
    /// <summary>
    /// Whether selection is disabled.
    /// </summary>
    bool selectionDisabled;
    /// <summary>
    /// The last selected item.
    /// </summary>
    InventoryItem lastSelected;

	/// <summary>
	/// awake this instance.
	/// </summary>
	void Awake() {
		// Static handle so other code, such as TreasureManager.GiveAllTreasures, can make the
		// panel rebuild itself.
		instance = this;
	}

	/// <summary>
	/// start this instance.
	/// </summary>
	void Start() {
		// Unity calls OnEnable before Start on the first activation, so the first show rebuilds
		// the list twice; later activations rebuild it only through OnEnable.
		Refresh();
	}

    /// <summary>
    /// on enable.
    /// </summary>
    void OnEnable()
    {
        // Rebuilds each time the panel is switched back on, for example when the scene manager
        // swaps tabs, so counts changed elsewhere show up.
        Refresh();
    }

    /// <summary>
    /// Refresh this instance.
    /// </summary>
    public void Refresh() {
		// The displayed entries are recreated from scratch; items points at TreasureManager's own
		// list, not a copy, so counts changed by the manager are what the entries read.
		itemList.ClearItems();
		items = TreasureManager.instance.items;

		// Clearing the selection first keeps SelectItem's same-item guard from skipping the first
		// item after a rebuild.
		selectedItem = null;
        equipmentDisplay.SetActive(false);

		TreasureItem firstItem = null;

		if (items != null) {
			foreach (InventoryItem item in items) {
				TreasureItem item2 = Instantiate(itemPrefab) as TreasureItem;

				// The last used or picked item is reselected only while the button shows a normal
				// action label; after a use the label is "Ok", so a rebuild then falls back to the
				// first item instead.
				if (item == lastSelected) {
					if (useButton.buttonText.text == "Use" || useButton.buttonText.text == "Sell" || useButton.buttonText.text == "Open" || useButton.buttonText.text == "Combine") {
						selectedItem = item2;
						item2.selected = true;
					}
				}

				item2.itemToDisplay = item;
				item2.Configure();
                itemList.AddItem(item2.gameObject);

				if (firstItem == null) {
					firstItem = item2;
				}
			}
		}
        
		// A null list is not treated as empty: it takes the second branch, where SelectItem(null)
		// returns early because null equals the cleared selection.
		if (items != null && items.Count == 0) {
			descriptionBox.SetActive(false);
			itemBox.SetActive(false);
			noTreasures.SetActive(true);
		} else {
			descriptionBox.SetActive(true);
			itemBox.SetActive(true);
			noTreasures.SetActive(false);

			//if no item selected select first one
			if (selectedItem == null) {
				// Selecting without sound, because this runs on every rebuild rather than on a
				// player tap.
				SelectItem(firstItem, false);
			} else {
				Configure();
			}
		}
        
        // The label rules here match those at the end of SelectItem, so a reselected item gets the
        // same label as a freshly tapped one.
        if (selectedItem)
        {
            if (selectedItem.itemToDisplay.rewardType == InventoryItem.rewardTypes.GEM || selectedItem.itemToDisplay.rewardType == InventoryItem.rewardTypes.NONE)
            {
                //check if requires to open
                if (selectedItem.itemToDisplay.requiresToOpen != null)
                {
                    useButton.buttonText.text = "Open";
                }
                else if (selectedItem.itemToDisplay.usedPerReward > 1)
                {
                    useButton.buttonText.text = "Combine";
                }
                else
                {
                    useButton.buttonText.text = "Sell";
                }
            }
            else
            {
                useButton.buttonText.text = "Use";
            }
        }
	}

	/// <summary>
	/// Selects the item.
	/// </summary>
	/// <param name="item">Item.</param>
	public void SelectItem(TreasureItem item, bool playSound = true) {

        equipmentDisplay.SetActive(false);

        // Blocks taps while a use animation runs and ignores taps on the entry that is already
        // selected.
        if (selectionDisabled || item == selectedItem)
        {
            MyUtils.LogWarning("selection disabled or selecting the same item", false);
            return;
        }

        useButton.gameObject.SetActive(true);
        //use button text depends on type of item

		if (selectedItem) {
			// The old entry is reconfigured as unselected before the new one is marked, so only
			// one entry looks highlighted.
			selectedItem.selected = false;
			selectedItem.Configure();
		}
		selectedItem = item;
        // The underlying inventory item is remembered, not the list entry, because Refresh
        // destroys and recreates every entry.
        lastSelected = item.itemToDisplay;
		selectedItem.selected = true;

		selectedItem.Configure();

		Configure();

        if (playSound)
        {
            SoundPlayer.instance.Play(selectSound, selectSoundVolume);
        }

        // GEM and NONE items read "Open" when they need a key item, "Combine" when one use takes
        // more than one copy, and otherwise "Sell"; every other reward type reads "Use". UseItem
        // treats all these labels the same and checks only for "Ok".
        if (selectedItem.itemToDisplay.rewardType == InventoryItem.rewardTypes.GEM || selectedItem.itemToDisplay.rewardType == InventoryItem.rewardTypes.NONE)
        {
            //check if requires to open
            if (selectedItem.itemToDisplay.requiresToOpen != null)
            {
                useButton.buttonText.text = "Open";
            }
            else if (selectedItem.itemToDisplay.usedPerReward > 1)
            {
                useButton.buttonText.text = "Combine";
            }
            else
            {
                useButton.buttonText.text = "Sell";
            }
        }
        else
        {
            useButton.buttonText.text = "Use";
        }
	}

	/// <summary>
	/// Configure this instance.
	/// </summary>
	void Configure() {
		// Resets visibility to the plain item view, undoing what AnimDone showed for the previous
		// reward.
		itemName.gameObject.SetActive(true);
		itemDescription.gameObject.SetActive(true);
		centerText.gameObject.SetActive(false);
        cardSpot.gameObject.SetActive(false);
        topText.gameObject.SetActive(false);

        if (selectedItem == null) {
			itemName.text = string.Empty;
			itemDescription.text = string.Empty;
			centerText.gameObject.SetActive(true);
			useButton.gameObject.SetActive(false);
		} else {
			// An empty display name falls back to the internal item name.
			if (selectedItem.itemToDisplay.displayName == string.Empty) {
				itemName.text = selectedItem.itemToDisplay.itemName;
			} else {
				itemName.text = selectedItem.itemToDisplay.displayName;
			}
			itemDescription.text = selectedItem.itemToDisplay.description;

			// Killing any running fade before restarting it lets a fast second tap restart the
			// fade cleanly from zero.
			itemDescription.DOKill();
			itemDescription.alpha = 0;
			itemDescription.DOFade(1, 0.5f).SetEase(Ease.InQuad);

			// Only one preview object exists at a time; the previous one is destroyed before the
			// new model is created.
			if (worldObject) {
				Destroy(worldObject.gameObject);
			}

			worldObject = Instantiate(selectedItem.itemToDisplay.worldObject) as Transform;
			worldObject.SetParent(itemContainer.transform, false);
			worldObject.gameObject.SetLayerRecursively(8);
			worldObject.DOKill();
			// The preview grows from zero to full size over 0.3 seconds each time an item is
			// selected.
			worldObject.transform.localScale = Vector3.zero;
			worldObject.DOScale(1, 0.3f);

			// The button starts enabled and each check below can only disable it, so any single
			// failing condition is enough to block a use.
			useButton.Enable();
			if (!selectedItem.itemToDisplay.useable) {
				useButton.Disable();
			}

			// An item needing a key stays unusable unless an item with the key's name is in the
			// current list.
			if (selectedItem.itemToDisplay.requiresToOpen) {
				bool hasItem = false;
				for (int i = 0; i < items.Count; i++) {
					if (items[i].itemName == selectedItem.itemToDisplay.requiresToOpen.itemName) {
						hasItem = true;
						break;
					}
				}
				if (!hasItem) {
					useButton.Disable();
				}
			}

			// A timer-clearing item works only if some chest it may clear is still counting down.
			// rewardCount picks the set: 0 allows silver, 1 allows gold and silver, and 2 allows
			// epic, gold and silver.
			if (selectedItem.itemToDisplay.rewardType == InventoryItem.rewardTypes.CLEARTIMER) {
				RewardTable[] chests = Player.instance.currentChests;
				bool hasChest = false;
				List<RewardTable.chestTypes> canUnlock = new List<RewardTable.chestTypes>();
				switch (selectedItem.itemToDisplay.rewardCount) {
				case 0:
					canUnlock.Add(RewardTable.chestTypes.SILVER);
					break;
				case 1:
					canUnlock.Add(RewardTable.chestTypes.GOLD);
					canUnlock.Add(RewardTable.chestTypes.SILVER);
					break;
				case 2:
					canUnlock.Add(RewardTable.chestTypes.EPIC);
					canUnlock.Add(RewardTable.chestTypes.GOLD);
					canUnlock.Add(RewardTable.chestTypes.SILVER);
					break;
				}

				System.DateTime currentTime = SystemTime.Now;

					for (int i = 0; i < chests.Length; i++) {
						if (chests[i]) {
						bool allowed = false;
							for (int j = 0; j < canUnlock.Count; j++) {
								if (canUnlock[j] == chests[i].chestType) {
								MyUtils.Log("canunlock = true");
									allowed = true;
									break;
								}

							}						if (allowed) {
								// chestUnlockTimes lines up by index with currentChests. Example:
								// openSeconds 3600 and 1000 seconds elapsed leave 2600 remaining,
								// so the item is usable.
								System.TimeSpan timePassed = currentTime.Subtract(Player.instance.chestUnlockTimes[i]);

								double timeRemaining = chests[i].openSeconds - timePassed.TotalSeconds;
								if (timeRemaining > 0) {
								MyUtils.Log("hasChest = true");
									hasChest = true;
									break;
								}
							}							
						}
						}
							if (!hasChest) {
							useButton.Disable();
						}
					}
			if (selectedItem.itemToDisplay.rewardType == InventoryItem.rewardTypes.XP) {
				// XP items replace the stored description with text naming the reward amount and
				// the active hero, and are blocked once that hero is at XPTable's max level.
				itemDescription.text = ("Gives " + selectedItem.itemToDisplay.rewardCount + " <sprite=3> to the currently active hero (<color=white>") + Player.instance.selectedHero.displayName + "</color>)";
				if (Player.instance.selectedHero.level >= XPTable.instance.maxLevel) {
					useButton.Disable();
				}
			}

			// Example: with usedPerReward 3 and itemCount 2, one use is not possible, so the
			// button is disabled.
			if (selectedItem.itemToDisplay.usedPerReward > selectedItem.itemToDisplay.itemCount) {
				useButton.Disable();
			}
		}
	}

	/// <summary>
	/// Uses the item.
	/// </summary>
	public void UseItem() {
		// "Ok" is the acknowledgment press after a reward is shown: it restores the label and
		// rebuilds the list instead of starting another use.
		if (useButton.buttonText.text == "Ok") {
			useButton.buttonText.text = "Use";
			centerText.text = string.Empty;
			Refresh();
		} else {
			useButton.Disable();
            //disable tabs
            int i;
            for (i = 0; i < sceneTabs.Length; i++)
            {
                sceneTabs[i].isEnabled = false;
            }

			// The idle spin is paused so the added 5000-degree world-axis turn over animTime is
			// not fought by it; UseAnimComplete turns it back on.
			RotateOverTime rot = itemContainer.GetComponent<RotateOverTime>();
			rot.enabled = false;

			Vector3 rots = Vector3.zero;
			rots.y = 5000;
			rot.transform.DORotate(rots, animTime, RotateMode.WorldAxisAdd).SetEase(useRotateEase).OnComplete(UseAnimComplete);
		
			startParticle = Instantiate(startParticlePrefab) as PlayParticles;
			startParticle.transform.SetParent(itemContainer.transform, false);
			startParticle.Play();

            // Stays true until AnimDone, so SelectItem ignores taps for the whole animation.
            selectionDisabled = true;
		}
	}

    /// <summary>
    /// Uses the anim complete.
    /// </summary>
    void UseAnimComplete()
    {
        // The end particles start when the spin finishes, and the shrink of itemLocation chains
        // into AnimDone.
        endParticle = Instantiate(endParticlePrefab) as PlayParticles;
        endParticle.transform.SetParent(itemContainer.transform, false);
        endParticle.Play();

        itemLocation.transform.DOScale(0, 0.5f).OnComplete(AnimDone);

        RotateOverTime rot = itemContainer.GetComponent<RotateOverTime>();
        rot.enabled = true;
    }

	/// <summary>
	/// Uses the complete callback function.
	/// </summary>
	void AnimDone() {
		// Start particles go at once, while end particles get three seconds to finish playing.
		Destroy(startParticle.gameObject, 0);
		Destroy(endParticle.gameObject, 3);
        Destroy(worldObject.gameObject);

		//reset scale of item location
		itemLocation.transform.localScale = Vector3.one;

		// Deselects the entry visually, but selectedItem stays set, so the reward below and the
		// count check at the end still refer to it.
		selectedItem.selected = false;
		selectedItem.Configure();

        // Together with the enabled button, this puts the panel in the waiting state that the next
        // UseItem press resolves.
        useButton.buttonText.text = "Ok";
        useButton.Enable();

        int i;
        for (i = 0; i < sceneTabs.Length; i++)
        {
            sceneTabs[i].isEnabled = true;
        }

        
        //show center text
		centerText.gameObject.SetActive(true);
        // The description is hidden so the reward text in centerText stands alone; EQUIPMENT
        // rewards turn it back on to show the gear's description.
        itemDescription.gameObject.SetActive(false);
        selectionDisabled = false;

        //do item effect
        InventoryItem item = selectedItem.itemToDisplay;

		switch (item.rewardType) {
		case InventoryItem.rewardTypes.GEM:
			centerText.text = "You received " + item.rewardCount + " <sprite=4>!";
			Player.instance.gems += item.rewardCount;
			Player.instance.gemsFromItems += item.rewardCount;
			Player.instance.totalGemsEarned += item.rewardCount;
			break;
		case InventoryItem.rewardTypes.GOLD:
			centerText.text = "You received " + item.rewardCount + " <sprite=2>!";
			Player.instance.goldFromItems += item.rewardCount;
			Player.instance.gold += item.rewardCount;
			break;
		case InventoryItem.rewardTypes.ENERGY:
			centerText.text = "You received " + item.rewardCount + " <sprite=5>!";
			Player.instance.energy += item.rewardCount;
			break;
		case InventoryItem.rewardTypes.CARD:
            Pack pack = item.packReward;

            //parse openSeed
            if (item.nextOpenSeed == 0)
            {
                item.nextOpenSeed = MyUtils.GetSeed();
            }
            // Seeding UnityEngine.Random with the stored seed ties the pack's draws to that seed.
            // A fresh seed is stored afterwards so the next open differs.
            Random.seed = item.nextOpenSeed;

            Pack pack2 = Instantiate(pack) as Pack;
            List<CardData> cardsReward = pack2.GetCards();
            Destroy(pack2.gameObject);

            //setup nextOpenSeed
            item.nextOpenSeed = MyUtils.GetSeed();

			// Only the first card the pack returns is added to the collection and shown.
			Player.instance.collection.Add(cardsReward[0].cardName);
            Player.instance.cardsGained += 1;
            MetricsManager.Write(MetricsManager.StatType.GAINED_CARD, (int)Player.instance.cardsGained);

            Card c = Factory.MakeCard(cardsReward[0]);
            c.cardConfigurator.displayMode = CardConfigurator.displayModes.DECK;
            c.ConfigureAll();
            cardSpot.gameObject.SetActive(true);
            cardSpot.ClearSpot();
            cardSpot.add(c);
            c.transform.SetParent(cardSpot.transform);
            itemName.gameObject.SetActive(false);
            centerText.gameObject.SetActive(false);
            topText.gameObject.SetActive(true);

            

			break;
		case InventoryItem.rewardTypes.CHEST:

			break;
		case InventoryItem.rewardTypes.EQUIPMENT:
			EquipmentPack equippack = Instantiate(item.equipmentReward) as EquipmentPack;

            //parse openSeed
            if (item.nextOpenSeed == 0)
            {
                item.nextOpenSeed = MyUtils.GetSeed();
            }
            // The next seed is stored before GetEquipment runs, but the global generator has
            // already been seeded with the old value.
            Random.seed = item.nextOpenSeed;

			item.nextOpenSeed = MyUtils.GetSeed();

			EquipmentData reward = equippack.GetEquipment();

                string prefix = "You found ";
                // Plural names get no article; otherwise MyUtils.UseAn picks "an" or "a". The
                // rarity index selects both the color tag and the rarity label.
                if (!reward.nameIsPlural)
                {
                    if (MyUtils.UseAn(reward.displayName))
                    {
                        prefix += "an ";
                         
                    }
                    else
                    {
                        prefix += "a ";
                        
                    }
                }
                prefix += CardData.rarityColors[(int)reward.rarity] + reward.displayName + " (" + CardData.rarityNames[(int)reward.rarity] + ")</color>!";

			topText.text = prefix;
            topText.gameObject.SetActive(true);
            itemName.gameObject.SetActive(false);
            itemDescription.gameObject.SetActive(true);
            equipmentDisplay.SetActive(true);
            centerText.gameObject.SetActive(false);
            equipmentIcon.sprite = reward.icon;
            itemDescription.text = reward.description;
			EquipmentManager.instance.AddEquipment(reward.equipmentName, 1, true);
			PlayerSaveManager.instance.SaveAtNextSceneChange();
			Destroy(equippack.gameObject);

			// Lights the equipment tab's new marker in the scene manager.
			TreasureSceneManager.instance.NewEquipment();
			break;
		case InventoryItem.rewardTypes.CLEARTIMER:
			RewardTable.chestTypes clearType = RewardTable.chestTypes.SILVER;
			// rewardCount uses the same 0, 1 and 2 scale as the check in Configure; any other
			// value keeps the silver default and leaves the text unchanged.
			switch (item.rewardCount) {
			case 0:
				clearType = RewardTable.chestTypes.SILVER;
				centerText.text = "You unlocked all of your <color=white>silver</color> chests!";
				break;
			case 1:
				clearType = RewardTable.chestTypes.GOLD;
				centerText.text = "You unlocked all of your <color=white>gold</color> and <color=white>silver</color> chests!";
				break;
			case 2:
				clearType = RewardTable.chestTypes.EPIC;
				centerText.text = "You unlocked all of your chests!";
				break;
			}

			for (i = 0; i < Player.instance.currentChests.Length; i++) {
				RewardTable selectedChest = Player.instance.currentChests[i];
				if (selectedChest) {
					bool clearChest = false;
					switch (clearType) {
					case RewardTable.chestTypes.EPIC:
						clearChest = true;
						break;
					case RewardTable.chestTypes.GOLD:
						if (selectedChest.chestType == RewardTable.chestTypes.GOLD || selectedChest.chestType == RewardTable.chestTypes.SILVER) {
							clearChest = true;
						}
						break;
					case RewardTable.chestTypes.SILVER:
						if (selectedChest.chestType == RewardTable.chestTypes.SILVER) {
							clearChest = true;
						}
						break;
					}
					if (clearChest) {
						// Each chest that qualifies gets its unlock time reset to a fixed
						// constant, which the elapsed-time checks then measure against.
						Player.instance.chestUnlockTimes[i] = new System.DateTime(2016, 1, 1);
					}
				}
			}
			break;
		case InventoryItem.rewardTypes.XP:
            bool levelChanged = false;

            int amount = (int)item.rewardCount;
            // The level-change test compares the XP before and after, so it has to run before the
            // XP is added.
            if (XPTable.instance.LevelChanged(Player.instance.selectedHero.xp, Player.instance.selectedHero.xp + amount))
            {
                levelChanged = true;
            }

			Player.instance.selectedHero.xp += amount;
			centerText.text = "<color=white>" + Player.instance.selectedHero.displayName + "</color> has recieved <color=white>" + item.rewardCount + "</color><sprite=3>!";
            if (levelChanged)
            {
                MetricsManager.Write(MetricsManager.StatType.GAINED_LEVEL, 1);
                // A level-up also grants two gems and shows the level-up popup after a 0.75-second
                // delay.
                Player.instance.gems += 2;
                Player.instance.gemsFromLevels += 2;
                Player.instance.totalGemsEarned += 2;
                StartCoroutine(ShowLevelUp());
                PlayerSaveManager.instance.SaveAtNextSceneChange();
            }
			break;
		case InventoryItem.rewardTypes.REFRESHSTORE:
			centerText.text = "Single card store has been refreshed!";
			// Resets the store's tick time to a fixed constant.
			Player.instance.storeTickDateTime = new System.DateTime(2016, 1, 1);
			break;
		}

		// Removes usedPerReward copies and, for keyed items, one key by name. The entry shares its
		// InventoryItem with the manager's list, so the count check below sees the reduced count.
		TreasureManager.instance.RemoveItem(item, item.usedPerReward);
		if (item.requiresToOpen) {
			TreasureManager.instance.RemoveItem(item.requiresToOpen, 1);
		}

		// A used-up entry is dropped from the list, while a remaining stack only redraws its
		// count.
		if (selectedItem.itemToDisplay.itemCount <= 0) {
			itemList.RemoveItem(selectedItem.gameObject);
		} else {
			selectedItem.Configure();
		}

		PlayerSaveManager.instance.SaveAtNextSceneChange();
		// Tells the scene manager to save again when its back button is pressed.
		TreasureSceneManager.instance.treasureOpened = true;
	}

    /// <summary>
    /// Backs the button pressed.
    /// </summary>
    public void BackButtonPressed()
    {
        // Leaving clears every new-item flag, so the treasure marker stays off next time.
        TreasureManager.instance.ClearNotifyNew();
        LevelManager.instance.LoadLevelFade("home");
    }

    /// <summary>
    /// Shows the level up.
    /// </summary>
    /// <returns>The level up.</returns>
    IEnumerator ShowLevelUp()
    {
        // The 0.75-second delay lets the reward text show before the level-up popup.
        yield return new WaitForSeconds(0.75f);
        NotifyPopup.instance.ShowLevelUp();
    }

	/// <summary>
	/// Clean up references.
	/// </summary>
	public void CleanUp() {
        // Destroys the preview model, which Configure parents under itemContainer rather than
        // under this panel.
        if (worldObject)
        {
            Destroy(worldObject.gameObject);
        }
		
	}
}
