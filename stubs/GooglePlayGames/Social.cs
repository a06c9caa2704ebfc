// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) as served by Google Play Games
// (platform service, not here): sign-in answers next frame, true only when the host's settings
// (PlayGamesPlatform.userId, userName) give a player; scores and achievements are printed and answer false.
using System;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool underage { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            bool authenticated;

            public string id { get { return authenticated ? PlayGamesPlatform.userId : ""; } }
            public string userName { get { return authenticated ? PlayGamesPlatform.userName ?? "" : ""; } }
            public bool underage { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                Engine.NextFrame(() =>
                {
                    authenticated = PlayGamesPlatform.userId != null;
                    Debug.Log("Social: sign-in " + (authenticated ? "as " + PlayGamesPlatform.userId : "failed, no player"));
                    callback?.Invoke(authenticated);
                });
            }
        }

        static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social: score " + score + " for " + board + " not reported");
            Engine.NextFrame(() => callback?.Invoke(false));
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social: progress " + progress + " for " + achievementID + " not reported");
            Engine.NextFrame(() => callback?.Invoke(false));
        }
    }
}
