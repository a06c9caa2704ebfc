/*
 * Lists upcoming tourneys: Show reveals the panel, empties the list, then builds one
 * TourneyScheduleItem from the prefab for each listed entry and adds it to the shared item list;
 * Close hides the panel and empties the list again.
 */
using System.Collections.Generic;
using UnityEngine;

public class TourneyScheduleDialog : MonoBehaviour
{
    public TourneyScheduleItem itemPrefab;
    public ItemListManager itemList;

    public void Show(List<TourneyData> tournies)
    {
        GetComponent<PanelHideShow>().ShowAll();
        itemList.ClearItems();
        
        MyUtils.Log("tournies = " + tournies, false);

        for(int i = 1; i < tournies.Count; i++)
        {
            TourneyScheduleItem item = GameObject.Instantiate(itemPrefab) as TourneyScheduleItem;
            item.Configure(tournies[i]);
            itemList.AddItem(item.gameObject, 0, 0);
        }
    }

    public void Close()
    {
        GetComponent<PanelHideShow>().HideAll();
        itemList.ClearItems();
    }
}
