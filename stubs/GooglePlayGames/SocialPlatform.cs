// Stand-in for PriveLio's social platform wrapper over Google Play Games (PriveLio.Context.SocialPlatformBase,
// SocialInfoReporter): sign-in goes to the Google Play Games stand-in; the achievements set up for the game
// on the platform are the ids that the game names (its hint achievements and its packages' achieveKeys), seen
// once signed in; a progress report unlocks its achievement (in memory) and answers on a later frame, as the
// service answers; score reports are accepted while signed in and kept nowhere; the achievements screen is a
// line in the log; the leaderboard screen shows nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;

namespace PriveLio.Context
{
    public static class SocialPlatformBase
    {
        public class Achievement
        {
            public string id;
        }

        public static Achievement[] achievements
        {
            get
            {
                if (!PlayGamesPlatform.Instance.localUser.authenticated)
                {
                    return new Achievement[0];
                }
                return AchievementReporter.hintDataMapToCheck.Keys
                    .Concat(DataContainer<Data.Root>.Data.packages.Select(p => p.achieveKey).Where(key => key != null))
                    .Select(key => new Achievement { id = key }).ToArray();
            }
        }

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
            Debug.Log("Achievements unlocked: " + string.Join(", ", SocialInfoReporter.unlocked));
        }

        public static void ShowLeaderboardUI()
        {
        }
    }

    public static class SocialInfoReporter
    {
        internal static readonly HashSet<string> unlocked = new HashSet<string>();

        public static void ReportProgress(double progress, string achievementId, Action<bool> callback)
        {
            bool success = PlayGamesPlatform.Instance.localUser.authenticated;
            if (success)
            {
                unlocked.Add(achievementId);
            }
            TaskManager.DoNextFrame(() => Report(callback, success));
        }

        public static void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            Report(callback, PlayGamesPlatform.Instance.localUser.authenticated);
        }

        static void Report(Action<bool> callback, bool success)
        {
            if (callback != null)
            {
                callback(success);
            }
        }
    }
}
