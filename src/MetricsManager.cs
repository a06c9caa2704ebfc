/*
 * Defines the game's stat event types and sends each reported stat to Unity Analytics, to
 * Kongregate.SubmitStat while Kongregate.isConnected, and, for a few stats, to an Android
 * leaderboard. The enum and the statNames array are parallel: a stat's name is the array entry at
 * the enum's ordinal, so both must list entries in the same order. Write is the static entry point
 * called across the game; RefreshKongStats pushes the player's running totals in one batch. Awake
 * must run before Write, because the leaderboard calls go through singleton instances.
 */
using UnityEngine.Analytics;
using UnityEngine;
using System.Collections.Generic;

public class MetricsManager : MonoBehaviour {

	/// <summary>
	/// The ordinals index statNames, so a new value must go before MAX and get a matching name at
	/// the same position.
	/// </summary>
	public enum StatType
	{
		LOADED,
		GAINED_GOLD,
		GAINED_XP,
		GAINED_GEM,
		GAINED_STAR,
		SPENT_GOLD,
		SPENT_GEM,
		GAINED_LEVEL,
		GAINED_CARD,
		PURCHASED_GOLDPACK,
		PURCHASED_GEMPACK,
		OPENED_CHEST,
		CHEATED,
		MISSION_WON,
		MISSION_LOST,
		PVP_WON,
		PVP_LOST,
		GAUNTLET_WON,
		GAUNTLET_LOST,
		MOST_CROWNS,
		MOST_TROPHIES,
		HERO_UNLOCKED,
		PURCHASED_GEM,
		PURCHASED_SPECIAL,
        SACRIFICE_GOLD,
        SACRIFICE_XP,
        SPENT_CASH,
        SPENT_KREDS,
        TOTAL_GEMS_EARNED,
        SERVER_RESPONSE_TIME,
		MAX
	}


    public static MetricsManager instance;

    /// <summary>
    /// With 30 stats plus the final "max" entry the array holds 31 names, which equals
    /// (int)StatType.MAX + 1 and passes the check in Awake.
    /// </summary>
    public static string[] statNames = {

		"loaded",
		"gained_gold",
		"gained_xp",
		"gained_gem",
		"gained_star",
		"spent_gold",
		"spent_gem",
		"gained_level",
		"gained_card",
		"purchased_goldpack",
		"purchased_gempack",
		"opened_chest",
		"cheated",
		"mission_won",
		"mission_lost",
		"pvp_won",
		"pvp_lost",
		"gauntlet_won",
		"gauntlet_lost",
		"most_crowns",
		"most_trophies",
		"hero_unlocked",
		"purchased_gem",
		"purchased_special",
        "sacrifice_gold",
        "sacrifice_xp",
        "spent_cash",
        "spent_kreds",
        "total_gems_earned",
        "server_response_time",
        "max"
	};

	void Awake()
	{
		instance = this;
		// A length mismatch is only logged, so a misordered array still runs but may send the
		// wrong event names.
		if(statNames.Length != (int)StatType.MAX + 1)
		{
			MyUtils.LogError("Stat type and name mismatch in metricsmanager", false);
		}
	}


	/// <summary>
	/// The default value of 1 suits counting stats such as MISSION_WON, while callers like
	/// GiveRewardCards pass a running total instead.
	/// </summary>
	public static void Write(StatType stat, int value = 1)
	{
		string statName = statNames[(int)stat];

		// custom event
		var evt = new Dictionary<string, object>();
		evt.Add("value", value);
		Analytics.CustomEvent(statName, evt);

		// Also tell kong.
		if(Kongregate.isConnected)
		{
			WriteKong(stat, value);
		}

        // The leaderboard score comes from the player's stored totals, not from value, so a call
        // with value 1 still reports the full total.
        switch (stat)
        {
            case StatType.GAINED_GOLD:
                AndroidManager.instance.ReportLeaderboard("top_gold_earners", (int)Player.instance.totalGoldGained);
                break;
            case StatType.TOTAL_GEMS_EARNED:
                AndroidManager.instance.ReportLeaderboard("top_gem_earners", (int)Player.instance.totalGemsEarned);
                break;
            case StatType.MOST_CROWNS:
                // The score is offset from the best rating, so an eloBest of 1250 reports 850.
                AndroidManager.instance.ReportLeaderboard("top_arena_score", Player.instance.eloBest - 400);
                break;
            case StatType.GAINED_CARD:
                AndroidManager.instance.ReportLeaderboard("top_collection_size", (int)Player.instance.cardsGained);
                break;
            default:
                break;
        }
	}

	static void WriteKong(StatType stat, int value)
	{
		Kongregate.SubmitStat(statNames[(int)stat], value);
	}

	static void WriteFB(StatType stat, int value)
	{
	}


	/// <summary>
	/// Sends totals rather than increments, so calling it again resubmits the same values instead
	/// of adding to them.
	/// </summary>
	public void RefreshKongStats()
	{
		WriteKong(StatType.GAINED_GOLD, (int)Player.instance.totalGoldGained);
		WriteKong(StatType.GAINED_GEM, (int)Player.instance.totalGemsGained);
        WriteKong(StatType.GAINED_CARD, (int)Player.instance.cardsGained);
        WriteKong(StatType.MOST_CROWNS, Player.instance.eloBest - 400);
		WriteKong(StatType.SPENT_KREDS, (int)Player.instance.spentKreds);
	
        
        WriteKong(StatType.TOTAL_GEMS_EARNED, (int)Player.instance.totalGemsEarned);
        
    }


}
