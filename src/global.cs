/// <summary>
/// Game-wide settings and session flags. Read and written everywhere as global.X or @global.X.
/// </summary>
public static class global
{
    public enum gameModes
    {
        APP,
        KONGREGATE,
        WEB,
        WEBTEST,
        ANDROID,
        FACEBOOK,
        IOS
    }

    // build and platform
    public static gameModes gameMode = gameModes.APP;   // set by SplashSceneManager.Start from the platform
    public static string gameVersion = "2.47";          // compared as a float with the server's minimum
    public static bool testBuild = false;
    public static bool logsEnabled = false;
    public static bool showServerResponses = false;
    public static string debugPrefix = "";
    public static string serverDebugPrefix = "";
    public static string AndroidAppURL = "https://play.google.com/store/apps/details?id=YOUR_APP_ID";

    // options
    public static int assetQuality = 0;                 // index into BundleLoader.qualityLevels
    public static bool skullDisabled = false;
    public static bool lightningDisabled = false;
    public static bool equipmentEnabled = true;
    public static bool paywallEnabled = false;

    // one-shot flags carried between scenes
    public static bool chestWarningShown = false;
    public static bool giveHonorPoint = false;
    public static bool giveOldColiRewards = false;
    public static bool showDisconnectArenaDialog = false;
    public static bool showDisconnectTourneyDialog = false;
    public static int disconnectEloPenalty = -50;
    public static int numChatsAvailable = 0;

    // elo
    public static int kFactor = 32;
    public static int tourneyKFactor = 32;
    public static int goldOnRankUp = 100;

    // packs: nextPackSeed has maxPackIDs entries, so every Pack.packID must be below it
    public static int maxPackIDs = 10;
    public static int minTimeToEpic = 8;
    public static int maxTimeToEpic = 12;
    public static int minTimeToLegendary = 20;
    public static int maxTimeToLegendary = 30;
    public static int startingMinTimeToEpic = 3;
    public static int startingMaxTimeToEpic = 6;
    public static int startingMinTimeToLegendary = 8;
    public static int startingMaxTimeToLegendary = 12;

    // battles and heroes
    public static int minCardsForArenaBattle = 20;
    public static int minCardsForGauntletBattle = 20;
    public static int minHeroUnlockLevel = 1;

    // crews
    public static int newCrewCost = 10000;
    public static int crewJoinedLockSeconds = 86400;
    public static int crewUncommonGemCost = 20;
    public static int crewUncommonHonorCost = 5;
    public static int crewRareGemCost = 50;
    public static int crewRareHonorCost = 10;
    public static int crewEpicGemCost = 150;
    public static int crewEpicHonorCost = 25;
}
