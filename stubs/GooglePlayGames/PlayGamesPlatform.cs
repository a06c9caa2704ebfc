// Stand-in for the Google Play Games plugin (platform service, not here): set-up calls that keep nothing; the
// signed-in player is a host setting read by Social.localUser (Social.cs).
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        // Host settings: the Play Games player; a null userId means nobody signs in.
        public static string userId, userName;

        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate() { return instance ?? (instance = new PlayGamesPlatform()); }
    }
}
