/// <summary>
/// Holds the string identifiers for achievements and leaderboards as constants, so that callers can
/// refer to each one by a named field instead of typing the string. Because they are const, C#
/// copies each value into calling code at compile time, so changing a value only takes effect once
/// the callers are recompiled.
/// </summary>
public static class GooglePlayConstants {
	
	//achievements
	public const string achievement_enter_the_fray = "ACHIEVEMENT_ENTER_THE_FRAY_ID";
	public const string achievement_training_grounds = "ACHIEVEMENT_TRAINING_GROUNDS_ID";
	public const string achievement_tyrant = "ACHIEVEMENT_TYRANT_ID";
	public const string achievement_path_to_victory = "ACHIEVEMENT_PATH_TO_VICTORY_ID";
	public const string achievement_warlord = "ACHIEVEMENT_WARLORD_ID";
	public const string achievement_master = "ACHIEVEMENT_MASTER_ID";
	public const string achievement_emperor = "ACHIEVEMENT_EMPEROR_ID";
	public const string achievement_conqueror = "ACHIEVEMENT_CONQUEROR_ID";
	
	//leaderboards
	public const string leaderboard_top_gold_earners = "LEADERBOARD_TOP_GOLD_EARNERS_ID";
	/// <summary>
	/// These are plain strings, so a mistyped value still compiles; any mismatch would only show up
	/// at run time.
	/// </summary>
	public const string leaderboard_highest_arena_trophies = "LEADERBOARD_HIGHEST_ARENA_TROPHIES_ID";
	public const string leaderboard_largest_collection_size = "LEADERBOARD_LARGEST_COLLECTION_SIZE_ID";
	public const string leaderboard_top_gem_earners = "LEADERBOARD_TOP_GEM_EARNERS_ID";

	
}
