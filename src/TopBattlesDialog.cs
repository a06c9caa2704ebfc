/*
 * Rebuilds the top-battles list on Start and on each enable. Rows come from TopBattlesManager, and
 * ranks follow the order of GetCurrentDuels.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopBattlesDialog : MonoBehaviour
{
	public static TopBattlesDialog instance;
	public ItemListManager itemList;
	public TopBattleItem itemPrefab;

	// Use this for initialization
	public void Start()
	{
		instance = this;

		Refresh();
	}

	public void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		MyUtils.Log("Refreshing Top Battles Dialog...");
		itemList.ClearItems();
		rank = 1;
		bool needsDownload = TopBattlesManager.instance.LoadDuels();
		// When LoadDuels reports that a download is needed, the list is left empty by this method.
		if (needsDownload)
		{

		} else
		{
			List<DuelData> currentDuels = TopBattlesManager.instance.GetCurrentDuels();
			for (int i = 0; i < currentDuels.Count; i++)
			{
				AddDuel(currentDuels[i]);
			}
		}
	}

	/// <summary>
	/// Reset to 1 by Refresh. AddDuel is public, so a direct call continues numbering from the last
	/// row.
	/// </summary>
	private int rank = 1;
	public void AddDuel(DuelData duel)
	{
		TopBattleItem item = Instantiate(itemPrefab);
		item.Configure(rank, duel);
		rank++;
		itemList.AddItem(item.gameObject);
	}

}
