/*
 * Requests player, crew and tournament leaderboards from the server-side managers and fills
 * LeaderboardTable components as the results arrive. Each Refresh method sets entry caps on its
 * tables, clears its got flags, then sends its requests. The success callbacks fill a table, set
 * its flag, and raise a ready flag once both the top and local halves have arrived. Failures are
 * only logged.
 */
using UnityEngine;
using TMPro;

public class LeaderboardManager : MonoBehaviour
{

	public static LeaderboardManager instance;

	public LeaderboardTable topBoard;
	public LeaderboardTable localBoard;
	public LeaderboardTable topCrews;
	public LeaderboardTable localCrews;
	public LeaderboardTable tournies;

	public bool scoresReady;//top and local, set to false when refresh called
	public bool crewScoresReady;//top and local, set to false when refresh called
	public bool tourneyScoresReady;//set to false when refresh called

	public bool gotTop;
	public bool gotLocal;
	public bool gotTopCrews;
	public bool gotLocalCrews;
	public bool gotTournies;

	public int topBoardMaxEntries = 50;
	public int localBoardMaxEntries = 50;
	public int topCrewsMaxEntries = 50;
	public int localCrewsMaxEntries = 50;
	public int tourniesMaxEntries = 50;

	void Awake()
	{
		instance = this;
	}

	public void Refresh()
	{
		MyUtils.Log("leaderboards refreshing");
		topBoard.maxEntries = topBoardMaxEntries;
		localBoard.maxEntries = localBoardMaxEntries;

		// Both flags are cleared so scoresReady waits for two new responses. The second
		// GetLeaderboard argument is 1 for top and 0 for local, as the inline comments say.
		gotTop = false;
		gotLocal = false;

		ServerManager.instance.GetLeaderboard(50, 1); //get top
		ServerManager.instance.GetLeaderboard(50, 0); //get local
	}

	public void RefreshCrews()
	{
		MyUtils.Log("crew leaderboards refreshing");
		topCrews.maxEntries = topCrewsMaxEntries;
		localCrews.maxEntries = localCrewsMaxEntries;

		gotTopCrews = false;
		gotLocalCrews = false;
		
		string myCrewName = string.Empty;
		// Without a crew, an empty name is sent, so both crew requests still go out.
		if (CrewSceneManager.instance.myCrew)
		{
			myCrewName = CrewSceneManager.instance.myCrew.crew_name;
		}

		CrewManager.instance.GetLeaderboard(50, 1, myCrewName); //get top
		CrewManager.instance.GetLeaderboard(50, 0, myCrewName); //get local
	}

	public void RefreshTournies()
	{
		MyUtils.Log("tourny leaderboard refreshing");
		tournies.maxEntries = tourniesMaxEntries;

		gotTournies = false;

		TourneyManager.instance.GetTourneyLeaderboard(50, 0);
	}



	/// <summary>
	/// Called once per response, with isTop choosing the top or local table. Responses may arrive
	/// in either order, and scoresReady becomes true only after both have come in since the last
	/// Refresh.
	/// </summary>
	public void GetLeaderboardSuccess(bool isTop, JSONObject ranking)
	{
		if (isTop)
		{
			topBoard.PopulateFromJSONList(ranking);
			gotTop = true;
		}
		else
		{
			localBoard.PopulateFromJSONList(ranking);
			gotLocal = true;
		}

		if (gotTop && gotLocal)
		{
			scoresReady = true;
		}
	}

	public void GetLeaderboardFailed(string errorMsg)
	{
		MyUtils.LogError("Failed to get leaderboard! Error: " + errorMsg);
	}

	public void GetCrewLeaderboardSuccess(bool isTop, JSONObject ranking)
	{
		MyUtils.Log("GetCrewLeaderboardSuccess, isTop = " + isTop);
		if (isTop)
		{
			topCrews.PopulateFromJSONList(ranking);
			gotTopCrews = true;
		}
		else
		{
			localCrews.PopulateFromJSONList(ranking);
			gotLocalCrews = true;
		}

		if (gotTopCrews && gotLocalCrews)
		{
			crewScoresReady = true;
		}
	}

	public void GetCrewLeaderboardFailed(string errorMsg)
	{
		MyUtils.LogError("Failed to get leaderboard! Error: " + errorMsg);
	}


	/// <summary>
	/// isTop is only logged. Every result goes to the single tournies table and marks tournament
	/// scores ready at once.
	/// </summary>
	public void GetTourneyLeaderboardSuccess(bool isTop, JSONObject ranking)
	{
		MyUtils.Log("Got tourney leaderboard success, isTop = " + isTop);

		tournies.PopulateFromJSONList(ranking);

		gotTournies = true;
		tourneyScoresReady = true;
	}

	public void GetTourneyLeaderboardFailed(string errorMsg)
	{
		MyUtils.LogError("Failed to get leaderboard! Error: " + errorMsg);
	}

}
