/*
 * Reports cleared-package achievements, hint-count achievements and two leaderboard scores to the
 * social platform, then calls a completion callback. SyncSocial counts every achievement it will
 * report into achieveCount and fires the reports. Each report's callback bumps a shared
 * registerCount, and when the two counts match, SyncLeader runs. SyncLeader reports the total
 * clear count, then SyncHintLeaderBoard reports HintCount and finally invokes funcEnd. HintCount
 * keeps the larger of the wallet's hint total and a persisted counter.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Linq;
using System.Collections.Generic;

using Data;
using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;

public static class AchievementReporter {

	/// <summary>
	/// Maps each hint achievement id to the minimum HintCount that earns it. Platform ids
	/// containing "hint" but missing here are logged and skipped.
	/// </summary>
	public static readonly Dictionary<string, int> hintDataMapToCheck = new Dictionary<string, int> {
		{ "com.privelio.ap.blockhexapuzzle.achievement.hintgrabber"		, 10 },
		{ "com.privelio.ap.blockhexapuzzle.achievement.hintlover"		, 100 },
		{ "com.privelio.ap.blockhexapuzzle.achievement.hintcollector"	, 300 },
		{ "com.privelio.ap.blockhexapuzzle.achievement.hintmania"		, 500 },
		{ "com.privelio.ap.blockhexapuzzle.achievement.hintspecialist"	, 1000 },
		{ "com.privelio.ap.blockhexapuzzle.achievement.hintchampion"	, 3000 },
		{ "com.privelio.ap.blockhexapuzzle.achievement.hintmaster"		, 5000 },
	};

	/// <summary>
	/// Number of completions SyncSocial waits for. It is reset on each sync and compared with
	/// registerCount in every report callback.
	/// </summary>
	public static int achieveCount = 0;

	static int HintCount {
		get {
			int walletHint = 0;
			walletHint = PriveLio.Wallet.GetItemCount("hint");

			// Seeds the persisted counter at 0 so the read below has a value.
			if(PlayerPrefsHelper.intValue.IsDefault("earn_hint_count")) PlayerPrefsHelper.intValue ["earn_hint_count"] = 0;

			int localCounts = PlayerPrefsHelper.intValue ["earn_hint_count"];

			// The higher of the two values is stored back, so a falling wallet balance does not
			// lower the count here. For example, wallet 40 and stored 55 gives 55.
			int result = Mathf.Max (walletHint, localCounts);

            PlayerPrefsHelper.intValue ["earn_hint_count"] = result;

			return result;
		}
	}

	public static void SyncSocial(Action funcEnd) {
		Debug.LogError ("on sync social");

		// Without a signed-in user nothing is reported and the callback runs at once.
		if (!Social.localUser.authenticated) {
			funcEnd ();
			return;
		}

		achieveCount = 0;

		// This pass only counts the packages that are cleared, not yet registered, and whose key
		// matches a platform achievement regardless of case. The registering pass below applies
		// the same test.
		for (int i = 0; i < Root.Data.packages.Length; i++) {
			if (Root.Data.packages [i].achieveKey != null && 
				!Root.Data.packages [i].record.isAchieveRegist && 
				Root.Data.packages [i].record.isClear) {

				int index = Array.FindIndex(
					SocialPlatformBase.achievements, item => 
					item.id.ToLower().Equals(Root.Data.packages[i].achieveKey.ToLower()));
				
				if (index >= 0) {
					achieveCount += 1;
				}
			}
		}

		int registerCount = 0;

		int hintCount = HintCount;

		for (int ix = 0; ix < SocialPlatformBase.achievements.Length; ix++) {
			var key = SocialPlatformBase.achievements[ix].id.Trim();

			if (!key.Contains("hint")) {
				continue;
			}

			if (!hintDataMapToCheck.ContainsKey(key)) {
				Debug.LogError("no contain : " + key);
				continue;
			}
			
			int count = hintDataMapToCheck[key];
			
			// For example, a hintCount of 350 passes the 10, 100 and 300 thresholds, adding three
			// to achieveCount.
			if (hintCount >= count) {
				achieveCount += 1;
				
				Action hintRegister = () => {
					registerCount += 1;
					if (achieveCount == registerCount){
						SyncLeader(funcEnd);
					}
				};
				
				RegisterHint( key, hintRegister);
			}
		}

		// With nothing to report, control goes straight to the leaderboards.
		if (achieveCount > 0) {
			for (int i = 0; i < Root.Data.packages.Length; i++) {
				if (Root.Data.packages [i].achieveKey != null && 
					!Root.Data.packages [i].record.isAchieveRegist && 
					Root.Data.packages [i].record.isClear) {

					int index = Array.FindIndex(
						SocialPlatformBase.achievements, item => 
						item.id.ToLower().Equals(Root.Data.packages[i].achieveKey.ToLower()));

					if (index >= 0) {
						Action registerAction = () => {
							registerCount += 1;
							if (achieveCount == registerCount){
								SyncLeader(funcEnd);
							}
						};

						Register(Root.Data.packages[i], registerAction);
					}
				}
			}
		} else {
			SyncLeader(funcEnd);
		}
	}

	public static void Register(Package package, Action registerAction) {
		SocialInfoReporter.ReportProgress (100f,
			SocialPlatformBase.GetSocialKey (package.achieveKey),
			(bool success) => {
				if(success){
					// A marker key brackets the save. The assert checks that no earlier save left
					// its marker behind.
					Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
					PlayerPrefs.SetString("save_assert_key", "AchievementReporter.Register");
					PlayerPrefs.Save();

					package.record.isAchieveRegist = true;
					package.SaveContext();

					PlayerPrefs.DeleteKey("save_assert_key");
					PlayerPrefs.Save();
				}
                // This runs whether or not the report succeeded, so registerCount can still reach
                // achieveCount.
                registerAction();
			}
		);
	}

	public static void RegisterHint(string key, Action registerAction) {
		SocialInfoReporter.ReportProgress (100f,
			SocialPlatformBase.GetSocialKey (key),
			(bool success) => {
				if(success){
					Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
					PlayerPrefs.SetString("save_assert_key", "AchievementReporter.RegisterHint");
					PlayerPrefs.Save();

					PlayerPrefs.DeleteKey("save_assert_key");
					PlayerPrefs.Save();
				}
                registerAction();
			}
		);
	}

	public static void SyncLeader(Action funcEnd) {
	
		int totalClearCount = 0; 
		
		foreach (var package in Root.Data.packages) {
			totalClearCount += package.ClearCount (-1);
		}

		SocialInfoReporter.ReportScore (totalClearCount,
			SocialPlatformBase.GetSocialKey ("com.privelio.ap.blockhexapuzzle.leaderboard"),
			(bool success) => {
				SyncHintLeaderBoard(funcEnd);
			}
		);
	}

	static void SyncHintLeaderBoard(Action funcEnd) {
		int totalHintCount = HintCount;
		
		SocialInfoReporter.ReportScore (totalHintCount,
			SocialPlatformBase.GetSocialKey ("com.privelio.ap.blockhexapuzzle.leaderboardhint"),
			(bool success) => {
				 funcEnd();
			}
		);
	}

	/// <summary>
	/// Reports a score to a leaderboard with no completion callback.
	/// </summary>
	public static void MultiPlayLeaderBoard(int _score)
	{
		SocialInfoReporter.ReportScore (_score,
		                                SocialPlatformBase.GetSocialKey ("LEADERBOARD_ID_PLACEHOLDER"),
		                                null
		                                );
	} 
}
