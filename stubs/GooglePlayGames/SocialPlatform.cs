// Stand-in for PriveLio's social platform wrapper over Google Play Games (PriveLio.Context.SocialPlatformBase,
// SocialInfoReporter): sign-in goes to the Google Play Games stand-in; no achievements are set up on the
// platform; reports are accepted while signed in and kept nowhere; Google's own screens show nothing.
using System;
using GooglePlayGames;

namespace PriveLio.Context
{
    public static class SocialPlatformBase
    {
        public class Achievement
        {
            public string id;
        }

        public static Achievement[] achievements = new Achievement[0];

        public static string GetSocialKey(string key)
        {
            return key;
        }

        public static void Authenticate(Action<bool> callback)
        {
            PlayGamesPlatform.Instance.Authenticate(callback);
        }

        public static void UnAuthenticate()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        public static void ShowAchievementsUI()
        {
        }

        public static void ShowLeaderboardUI()
        {
        }
    }

    public static class SocialInfoReporter
    {
        public static void ReportProgress(double progress, string achievementId, Action<bool> callback)
        {
            Report(callback);
        }

        public static void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            Report(callback);
        }

        static void Report(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(PlayGamesPlatform.Instance.localUser.authenticated);
            }
        }
    }
}
