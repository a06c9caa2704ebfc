/*
 * Shows a leaderboard table through an ItemListManager. While the dialog is enabled, a coroutine
 * asks LeaderboardManager to refresh the data for the current mode every boardRefreshSeconds and
 * clears dialogPopuplated. Update polls the manager's ready flag for that mode and rebuilds the
 * list once the data is ready. Refresh clears the list, then picks the table and the player's own
 * score by mode. It creates one LeaderboardItem per rank with its rewards and highlight, and
 * finally scrolls to the highlighted row or to the top.
 */
using UnityEngine;
using System.Collections;

public class LeaderboardDialog : MonoBehaviour {
	public enum modes {LOCAL,GLOBAL,LOCALCREWS,TOPCREWS,TOURNEY};
	public modes mode;
	public ItemListManager itemList; 
	public LeaderboardItem itemPrefab;
	private bool dialogPopuplated;
	public GameObject trophyIcon;
	public GameObject crownIcon;
	public float boardRefreshSeconds = 30;

	public void OnEnable() {
		StartCoroutine (RefreshScores ());
	}
	public void OnDisable() {
		// Ends the refresh loop; OnEnable starts a new one, so only one loop runs per enabled
		// period.
		StopAllCoroutines ();
	}
	IEnumerator RefreshScores() {
		switch (mode) {
		case modes.LOCAL:
		case modes.GLOBAL:
		case modes.TOURNEY:
			LeaderboardManager.instance.Refresh ();
			LeaderboardManager.instance.RefreshTournies ();
			break;
		case modes.LOCALCREWS:
		case modes.TOPCREWS:
			MyUtils.Log ("refreshing top crews...",false);
			LeaderboardManager.instance.RefreshCrews ();
			break;
		}
		dialogPopuplated = false;
		yield return new WaitForSeconds (boardRefreshSeconds);
		// Each pass starts a fresh coroutine after the wait, which keeps the loop going until the
		// object is disabled.
		StartCoroutine (RefreshScores ());
	}
	void Update() {
		// dialogPopuplated limits the rebuild to once per refresh cycle; it stays true until
		// RefreshScores clears it again.
		if (gameObject.activeInHierarchy && !dialogPopuplated) {
			bool doRefresh = false;
			switch (mode) {
			case modes.LOCAL:
			case modes.GLOBAL:
				if (LeaderboardManager.instance.scoresReady)
					doRefresh = true;
				break;
			case modes.LOCALCREWS:
			case modes.TOPCREWS:
				if (LeaderboardManager.instance.crewScoresReady)
					doRefresh = true;
				break;
			case modes.TOURNEY:
				if (LeaderboardManager.instance.tourneyScoresReady)
					doRefresh = true;
				break;
			}
			if (doRefresh) {
				MyUtils.Log ("Refreshing leaderboard dialog",false);
				Refresh ();
				dialogPopuplated = true;
			}
		}
	}
	public void ChangeModes(int modeID) {
		MyUtils.Log ("changing mode to " + (modes)modeID,false);
		// Ids for LOCAL and GLOBAL are swapped, so LOCAL shows the global board and GLOBAL the
		// local one; every other id is used as given.
		mode = (modes)modeID;
		switch (mode) {
		case modes.LOCAL:
			mode = modes.GLOBAL;
			break;
		case modes.GLOBAL:
			mode = modes.LOCAL;
			break;
		default:
			mode = (modes)modeID;
			break;
		}
		Refresh ();
	}

	void Refresh() {
		MyUtils.Log ("refreshing - mode = " + mode,false);
		itemList.ClearItems ();
		// The player's own score, used to pick their row. For LOCAL and GLOBAL it is eloScore
		// minus 400, so an Elo of 1200 matches 800; negative values are clamped to 0 in the loop.
		int mood = 0;
		LeaderboardTable table = null;
		if (trophyIcon)
			trophyIcon.gameObject.SetActive (false);
		if (crownIcon)
			crownIcon.gameObject.SetActive (false);
		switch (mode) {
		case modes.LOCAL:
			table = LeaderboardManager.instance.localBoard;
			mood = (int)Player.instance.eloScore - 400;
			crownIcon.gameObject.SetActive (true);
			break;
		case modes.GLOBAL:
			table = LeaderboardManager.instance.topBoard;
			mood = (int)Player.instance.eloScore - 400;
			crownIcon.gameObject.SetActive (true);
			break;
		case modes.LOCALCREWS:
			table = LeaderboardManager.instance.localCrews;
			if (CrewSceneManager.instance.myCrew)
				mood = CrewSceneManager.instance.myCrew.elo;
			else
				mood = 0;
			break;
		case modes.TOPCREWS:
			table = LeaderboardManager.instance.topCrews;
			if (CrewSceneManager.instance.myCrew)
				mood = CrewSceneManager.instance.myCrew.elo;
			else
				mood = 0;
			break;
		case modes.TOURNEY:
			table = LeaderboardManager.instance.tournies;
			mood = (int)Player.instance.tourneyElo;
			trophyIcon.gameObject.SetActive (true);
			break;
		}
		if (table) {
			int playerIndex = -1;
			MyUtils.Log ("Refreshing leaderboard - viewmode = " + mode + " table count = " + table.ranks.Count,false);
			string crewName = string.Empty;
			if (CrewSceneManager.instance && CrewSceneManager.instance.myCrew)
				crewName = CrewSceneManager.instance.myCrew.crew_name;
			// names and scores are read with the same index as ranks, so they need at least
			// ranks.Count entries.
			for (int i = 0; i < table.ranks.Count; i++) {
				LeaderboardItem item = Instantiate (itemPrefab) as LeaderboardItem;
				itemList.AddItem (item.gameObject);
				item.rank = table.ranks [i];

				item.playerName = table.names [i];
				item.score = table.scores [i];
				if (mood < 0)
					mood = 0;
				switch (mode) {
				case modes.LOCAL:
				case modes.GLOBAL:
					item.gemReward = QuickbattleManager.instance.GetGemReward (item.rank);
					// A player row needs both the name and the score to match. Crew rows match on
					// crew name only, and tourney rows on player name only.
					if (table.names [i] == Player.instance.displayName && table.scores [i] == mood) {
						item.highlight = true;
						playerIndex = i;
					}
					break;
				case modes.LOCALCREWS:
				case modes.TOPCREWS:
					item.gemReward = CrewSceneManager.instance.GetCrewGemReward (item.rank);
					item.skullReward = CrewSceneManager.instance.GetCrewSkullReward (item.rank);
					item.honorReward = CrewSceneManager.instance.GetCrewHonorReward (item.rank);
					if (table.names [i] == crewName) {
						item.highlight = true;
						playerIndex = i;
					}
					break;
				case modes.TOURNEY:
					// Gem tourneys show a gem count per rank; other tourneys show equipment text
					// chosen by score.
					if (TourneyManager.instance.tourneyMode == TourneyManager.tourneyModes.GEM) {
						item.gemReward = TourneyManager.instance.GetGemReward (item.rank);
					} else {
						item.rewardType = LeaderboardItem.rewardTypes.TEXT;
						item.text = TourneyManager.instance.GetEquipReward (item.score);
					}
					if (table.names [i] == Player.instance.displayName) {
						item.highlight = true;
						playerIndex = i;
					}
					break;
				}
				item.Configure ();
				FadeInOnEnable fade = item.GetComponent<FadeInOnEnable>();
				fade.fadeInTime = 0.35f;
				// Staggers the fade-in: row i starts after i*0.02s, so row 10 starts after 0.2s.
				// The prefab must carry a FadeInOnEnable.
				fade.startDelay = i * 0.02f;
			}
			// With no highlighted row, the list scrolls to the first item.
			if (playerIndex != -1)
				itemList.ScrollToItem (playerIndex);
			else
				itemList.ScrollToItem (0);
		} else {
			itemList.ClearItems ();
		}
	}

}
