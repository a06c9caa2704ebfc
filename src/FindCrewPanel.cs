/*
 * Shows a list of crews. Show stores the given list and calls Refresh, which clears the item list
 * and adds one activated, configured crew item per entry, in list order.
 */
using System.Collections.Generic;
using Lean.Touch;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FindCrewPanel : MonoBehaviour
{

	public CrewItem crewItemPrefab;

	public List<CrewData> myCrews;

	public ItemListManager itemList;

	public void Show (List<CrewData> crews) {
		myCrews = crews;
		Refresh();
	}

	public void Refresh () {
		itemList.ClearItems();
		MyUtils.Log("showing " + myCrews.Count + " crews", false);
		for (int i=0;i<myCrews.Count;i++) {
			var crewItem = Instantiate(crewItemPrefab) as CrewItem;
			crewItem.gameObject.SetActive(true);
			crewItem.Configure(myCrews[i]);
			itemList.AddItem(crewItem.gameObject, 0, 0);

		}

	}

	public void NewCrewButton () {

	}

	
}
