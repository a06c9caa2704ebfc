using UnityEngine;

/// <summary>
/// Treasure scene manager.
/// </summary>
public class TreasureSceneManager : MonoBehaviour {

    /// <summary>
    /// The instance.
    /// </summary>
    public static TreasureSceneManager instance;
    /// <summary>
    /// The treasure panel.
    /// </summary>
    public TreasurePanel treasurePanel;
    /// <summary>
    /// The chests panel.
    /// </summary>
    public ChestsPanel chestsPanel;
    /// <summary>
    /// The equip panel.
    /// </summary>
    public EquipmentDialog equipPanel;
    /// <summary>
    /// The new treasure marker.
    /// </summary>
    public GameObject newTreasureMarker;
    /// <summary>
    /// The new chests marker.
    /// </summary>
    public GameObject newChestsMarker;
    /// <summary>
    /// The new equip marker.
    /// </summary>
    public GameObject newEquipMarker;
	/// <summary>
	/// The treasure opened.
	/// </summary>
	public bool treasureOpened;
	/// <summary>
	/// Start this instance.
	/// </summary>
    void Start()
    {
        // This is set in Start, not Awake, so other scripts' Awake methods see the previous
        // scene's value or null.
        instance = this;
        // If a ShopGuider is present, the scene opens on the treasure tab (tab 1) and the guider
        // is destroyed. Otherwise it opens on chests (tab 0).
        if (ShopGuider.instance != null)
        {
            MyUtils.Log("shop guider found - selecting treasures");
            Destroy(ShopGuider.instance.gameObject);
            SelectTreasure();
            TabGroup.instance.SelectTab(1, false);
        }
        else
        {
            SelectChests();
            TabGroup.instance.SelectTab(0, false);
        }

        // Each marker is set from state read at scene start. SelectTreasure then clears the
        // treasure markers and the flag.
        if (TreasureManager.instance.CheckNotifyNew())
        {
            newTreasureMarker.SetActive(true);
        }
        else
        {
            newTreasureMarker.SetActive(false);
        }

        if (Player.instance.newChestsAdded)
        {
            newChestsMarker.SetActive(true);
        }
        else
        {
            newChestsMarker.SetActive(false);
        }
        // The new-chests flag is consumed once per scene entry, so the marker shows only on the
        // first visit after chests were added.
        Player.instance.newChestsAdded = false;

        if (EquipmentManager.instance.NewCount() > 0)
        {
            newEquipMarker.SetActive(true);
        } else
        {
            newEquipMarker.SetActive(false);
        }

    }

    /// <summary>
    /// Selects the treasure.
    /// </summary>
    public void SelectTreasure()
    {
        newTreasureMarker.SetActive(false);
        newChestsMarker.SetActive(false);
        // Opening the treasure tab counts as seeing all new items.
        TreasureManager.instance.ClearNotifyNew();
        treasurePanel.gameObject.SetActive(true);
        chestsPanel.gameObject.SetActive(false);
        equipPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Selects the chests.
    /// </summary>
    public void SelectChests()
    {
        treasurePanel.gameObject.SetActive(false);
        chestsPanel.gameObject.SetActive(true);
        equipPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Selects the equipment.
    /// </summary>
    public void SelectEquipment()
    {
        newEquipMarker.SetActive(false);
        treasurePanel.gameObject.SetActive(false);
        chestsPanel.gameObject.SetActive(false);
        equipPanel.gameObject.SetActive(true);
        equipPanel.Show(Player.instance.selectedDeck);
    }

    /// <summary>
    /// News the equipment.
    /// </summary>
    public void NewEquipment()
    {
        newEquipMarker.SetActive(true);
    }


    /// <summary>
    /// Refresh this instance.
    /// </summary>
    public void Refresh()
    {
        // Refreshes only the panel in view. The equipment panel is never refreshed here.
        if (treasurePanel.gameObject.activeInHierarchy)
        {
            treasurePanel.Refresh();
        } else
        {
            chestsPanel.Refresh();
        }
    }

    /// <summary>
    /// News the treasure found.
    /// </summary>
    public void NewTreasureFound()
    {
        newTreasureMarker.SetActive(true);
    }

	/// <summary>
	/// The back button listener.
	/// </summary>
	public void BackButtonPressed() {
		// Saves only if an item was used during this visit.
		if (treasureOpened) {
		PlayerSaveManager.instance.SaveAtNextSceneChange();
		}
            LevelManager.instance.LoadLastLevelFade();
    }
}
