/*
 * Draws one inventory entry: Configure copies name, count and icon from itemToDisplay and switches
 * the highlight and new marker to match selected and notifyNew, while Select hands this entry to
 * the treasure panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TreasureItem : MonoBehaviour
{
    public InventoryItem itemToDisplay;

    /// <summary>
    /// Only read by Configure, so a change shows once Configure runs again.
    /// </summary>
    public bool selected = false;

    public TextMeshProUGUI itemName;
    public Image itemIcon;
    public TextMeshProUGUI itemCount;
    public GameObject highlight;
    public GameObject newMarker;

    public void Configure()
    {
        // An empty display name falls back to the internal item name.
        if(itemToDisplay.displayName == string.Empty)
        {
            itemName.text = itemToDisplay.itemName;
        }
        else
        {
            itemName.text = itemToDisplay.displayName;
        }

        itemCount.text = itemToDisplay.itemCount.ToString();
        itemIcon.sprite = itemToDisplay.icon;

        if(selected)
        {
            highlight.SetActive(true);
        }
        else
        {
            highlight.SetActive(false);
        }

        if(itemToDisplay.notifyNew)
        {
            newMarker.SetActive(true);
        }
        else
        {
            newMarker.SetActive(false);
        }
    }

    public void Select()
    {
        TreasurePanel.instance.SelectItem(this, true);
    }
}
