/*
 * Builds the list of crew reward items once at start, sorted by skull requirement. On each enable
 * it shows a lock over the rewards until a set number of seconds has passed since the player
 * joined their crew. The time left is shown in days and hours, or in hours and minutes when it is
 * under a day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;

public class CrewRewardsPanel : MonoBehaviour {
	public static CrewRewardsPanel instance;
	public GameObject joinedLock;
	public TextMeshProUGUI lockText;
	public List<CardData> rewardCards; 
	public ItemListManager itemList;
	public CrewRewardItem rewardItemPrefab;

	void Start () {
		instance = this;

		// Ascending order, so the lowest skull requirements come first in the list.
		rewardCards = rewardCards.OrderBy (o => o.skullRequirement).ToList ();
		for (int i = 0; i < rewardCards.Count; i++) {
			CrewRewardItem rewardItem = Instantiate (rewardItemPrefab) as CrewRewardItem;
			itemList.AddItem (rewardItem.gameObject);
			rewardItem.Configure (rewardCards [i]);
		}
	} // end Start

	void OnEnable () {
		TimeSpan timeSince = SystemTime.DeltaSpan(Player.instance.crewJoinedTimestamp);
		// For example, with a lock of 86400 seconds and 90000 seconds since joining, the lock is
		// hidden.
		if (timeSince.TotalSeconds > ((double) @global.crewJoinedLockSeconds)) {
			joinedLock.SetActive (false);
		} else {
			MyUtils.Log("rewards locked");
			joinedLock.SetActive (true);
			lockText.text = "You can purchase crew rewards\nin <color=white>";
			double secsRemaining = ((double) @global.crewJoinedLockSeconds) - timeSince.TotalSeconds;
			MyUtils.Log ("secsRemaining = " + secsRemaining);
			TimeSpan ts = TimeSpan.FromSeconds (secsRemaining);
			// For example, 93784 seconds left gives 1 day and 2 hours, while 5400 seconds gives 0
			// days and is shown as 1 hour and 30 minutes.
			if (ts.Days > 0) {
				lockText.text += ts.Days + " days, " + ts.Hours + " hours.";
			} else {
				lockText.text += ts.Hours + "hours, " + ts.Minutes + " minutes.";
			}
		}
	}
} // end class
