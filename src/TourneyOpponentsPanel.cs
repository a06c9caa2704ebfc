/*
 * Lists tourney opponents that have not yet been challenged as BountyWindow items and shows a
 * notifier when none are left.
 */
using UnityEngine;
using System.Collections.Generic;

public class TourneyOpponentsPanel : MonoBehaviour
{
	public ItemListManager itemList;
	public BountyWindow opponentItem;
	public static TourneyOpponentsPanel instance;
	public GameObject noOpponentsNotifier;

	void Awake()
	{
		instance = this;
	}

	public void ShowOpponents(List<MissionData> opponents)
	{
		itemList.ClearItems();
		for (int i = 0; i < opponents.Count; i++)
		{
			// Already-challenged opponents are left out, so the empty notifier can show even when
			// the input list is not empty.
			if (TourneyManager.instance.WasChallenged(opponents[i]) == false)
			{
				BountyWindow newOpponent = Instantiate(opponentItem);
				newOpponent.opponentData = opponents[i];
				newOpponent.gameType = BountyWindow.gameTypes.TOURNEY;
				itemList.AddItem(newOpponent.gameObject);
			}
		}
		if (itemList.items.Count == 0)
		{
			noOpponentsNotifier.gameObject.SetActive(true);
		}  else
		{
			noOpponentsNotifier.gameObject.SetActive(false);
		}
	}

	public void Clear()
	{
		itemList.ClearItems();
	}

}
