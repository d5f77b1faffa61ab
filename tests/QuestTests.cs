using System;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>Quests (QuestReporter, QuestPopup and its claim popups), their migration, Google Play's
/// achievements and leaderboards, and the daily attendance reward.</summary>
public class QuestTests
{
    public QuestTests()
    {
        // What outlives Engine.Reset: the alarm.
        BlockAlarm.AllUnRegister();
    }

    static int Hints
    {
        get { return PriveLio.Wallet.GetItemCount("hint"); }
    }

    static Data.Quest Quest(string method)
    {
        return Root.Data.quests[Array.FindIndex(Root.Data.quests, q => q.successmethod == method)];
    }

    // A quest's widget in QuestPopup, e.g. "013.QuestCompleteWidget".
    static string Listed(string method, string kind)
    {
        return string.Format("{0:D3}.Quest{1}Widget", Quest(method).num, kind);
    }

    static void Restart()
    {
        Game.Start(restart: true);
        Game.Wait(4);
    }

    #region Quests

    [Fact]
    public void ALevelClearedCompletesItsClearQuestAndClaimingItPaysOnce()
    {
        Game.ToTitle();
        Data.Quest clear = Quest("clear");
        string[] target = clear.cleartarget.Split(',');
        Data.Package package = Array.Find(Root.Data.packages, p => p.name == target[0]);
        int number = int.Parse(target[1]);
        // The levels before it were played earlier.
        for (int i = 0; i < number; i++)
        {
            package.levels[i].record.locked = false;
            package.levels[i].record.isClear = i < number - 1;
            package.levels[i].SaveContext();
        }
        int hints = Hints;

        Game.Do("tap IntroScene OnClickPlay", "wait 3", "tap 000.PackageWidget OnClick_Self", "wait 3",
            string.Format("tap {0:D3}.LevelWidget OnClick_Self", number - 1), "wait 3");
        Assert.Equal("PlayScene", Game.CurrentScene);
        Game.Solve();
        Game.Wait(2);
        Assert.True(clear.record.isClear);
        Assert.Contains("questTitle text \"" + clear.title + "\"", Game.Show());

        Game.Do("tap QuestNoticeOverlay GotoQuest", "wait 2");
        Assert.Contains(Listed("clear", "Complete"), Game.Show());
        Game.Do("tap " + Listed("clear", "Complete") + " OnClick_Self", "wait 4", "tap QuestCompletePopup OnClickOk", "wait 1");
        Assert.Equal(hints + clear.rewardCount, Hints);
        Assert.True(clear.record.isRecive);
        Assert.DoesNotContain(Listed("clear", "Complete"), Game.Show());
        Assert.Contains(Listed("clear", "Finish") + "/title text \"" + clear.title + "\"", Game.Show());

        // The next level's hint count shows it; the quest is not paid again after a restart.
        Game.Do("tap QuestPopup OnClick_Form_back", "wait 2", "tap ClearPopup OnClickNext", "wait 3");
        Assert.Contains("title text \"Level - " + (number + 1) + "\"", Game.Show());
        Assert.Contains("hintCountText text \"" + (hints + clear.rewardCount) + "\"", Game.Show());
        Assert.Empty(Engine.Errors);
        Restart();
        Assert.True(Quest("clear").record.isRecive);
        Assert.Equal(hints + clear.rewardCount, Hints);
    }

    [Fact]
    public void TheTutorialPlayedThroughCompletesTheTutorialQuest()
    {
        Game.Start();
        Game.Wait(4);
        Game.Do("tap TutorialPopup OnClickPlay", "wait 2");
        Game.Solve();
        Game.Wait(3);
        Game.Solve();
        Game.Wait(3);
        Assert.Equal("TutorialClearPopup", Game.CurrentPopup);
        Assert.False(Quest("tutorial").record.isClear);

        Game.Do("tap TutorialClearPopup OnClickNext", "wait 2");
        Assert.True(Quest("tutorial").record.isClear);
        Assert.Contains("questTitle text \"" + Quest("tutorial").title + "\"", Game.Show());
        Assert.Equal("AttendPopup", Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AMoveQuestCompletesAtItsCount()
    {
        Game.ToTitle();
        int target = Convert.ToInt32(Quest("move").cleartarget);
        Root.Data.userdata.record.allMoveCount = target - 2;
        Game.Do("tap IntroScene OnClickPlay", "wait 3", "tap 000.PackageWidget OnClick_Self", "wait 3", "tap 000.LevelWidget OnClick_Self", "wait 3");

        Game.Solve(1);
        Assert.Equal(target - 1, Root.Data.userdata.record.allMoveCount);
        Assert.False(Quest("move").record.isClear);
        Game.Solve();
        Assert.True(Quest("move").record.isClear);
        Game.Wait(2);
        Assert.Contains("questTitle text \"" + Quest("move").title + "\"", Game.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GetAllPaysEveryQuestDoneAtOnceAndThenHasNothingToPay()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickReview", "wait 0.5");
        Assert.True(Quest("fivestar").record.isClear);
        Assert.Contains("questTitle text \"Five Stars\"", Game.Show());
        Game.Do("tap QuestNoticeOverlay GotoQuest", "wait 2");
        Assert.Equal("QuestPopup", Game.CurrentPopup);
        Assert.True(Quest("touchquest").record.isClear);
        Assert.Contains(Listed("touchquest", "Complete"), Game.Show());
        int paid = Hints + Quest("fivestar").rewardCount + Quest("touchquest").rewardCount;

        Game.Do("tap QuestPopup OnClickGetAll", "wait 4");
        Assert.Contains("message1 text \"Completed the 2 Quests\"", Game.Show());
        Assert.Equal(paid, Hints);
        Assert.True(Quest("fivestar").record.isRecive && Quest("touchquest").record.isRecive);

        Game.Do("tap QuestCompletePopup OnClickOk", "wait 1", "tap QuestPopup OnClickGetAll", "wait 2");
        Assert.Equal("QuestPopup", Game.CurrentPopup);
        Assert.Equal(paid, Hints);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheQuestIconOpensTheBoardAndFlagsAQuestDoneButNotClaimed()
    {
        Game.ToTitle();
        QuestIconWidgetHandler icon = Widget.Create<QuestIconWidgetHandler>();
        Game.Wait(1.1f);
        Assert.False(icon.noti.activeSelf);

        icon.gameObject.name = "QuestIcon";
        Game.Do("tap QuestIcon OnClickQuest", "wait 2");
        Assert.Equal("QuestPopup", Game.CurrentPopup);
        Assert.True(icon.noti.activeSelf);

        Game.Do("tap QuestPopup OnClickGetAll", "wait 4", "tap QuestCompletePopup OnClickOk", "wait 1", "tap QuestPopup OnClick_Form_back", "wait 2");
        Assert.Null(Game.CurrentPopup);
        Assert.False(icon.noti.activeSelf);
        Assert.False(Scene.IsLocked);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GoNowRunsTheQuestsActionFromTheLevelScenesQuestBoard()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickPlay", "wait 3", "tap 000.PackageWidget OnClick_Self", "wait 3");
        Assert.Equal("LevelScene", Game.CurrentScene);

        // Scene,LevelScene,Beginner: that package's levels.
        Game.Do("tap LevelScene OnClickQuest", "wait 2", "tap " + Listed("turn", "NonComplete") + " OnClick_Self", "wait 1");
        Assert.Contains("description text \"Clear level 5 of Beginner in 4 moves and get 2 hints!\"", Game.Show());
        Game.Do("tap QuestNonCompletePopup OnClickGoNow", "wait 3");
        Assert.Equal("LevelScene", Game.CurrentScene);
        Assert.Null(Game.CurrentPopup);
        Assert.Equal("Beginner", Root.Data.currentPackage.name);

        // Popup,TutorialPopup: the tutorial over the board.
        Game.Do("tap LevelScene OnClickQuest", "wait 2", "tap " + Listed("tutorial", "NonComplete") + " OnClick_Self", "wait 1",
            "tap QuestNonCompletePopup OnClickGoNow", "wait 2");
        Assert.Equal("TutorialPopup", Game.CurrentPopup);
        Game.Do("tap TutorialPopup OnClickSkip", "wait 2");
        Assert.Equal("QuestPopup", Game.CurrentPopup);

        // Popup,DailyPuzzlePopup: that popup over the board.
        Game.Do("tap " + Listed("firstdaily", "NonComplete") + " OnClick_Self", "wait 1", "tap QuestNonCompletePopup OnClickGoNow", "wait 1");
        Assert.Equal("DailyPuzzlePopup", Game.CurrentPopup);
        Game.Do("back", "wait 1");
        Assert.Equal("QuestPopup", Game.CurrentPopup);

        // GooglePlay: back to the title with Google Play's popup.
        Game.Do("tap " + Listed("signinplatform", "NonComplete") + " OnClick_Self", "wait 1", "tap QuestNonCompletePopup OnClickGoNow", "wait 3");
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Equal("GooglePlayPopup", Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void QuestNonCompletePopupOffersGoNowOnlyWhereTheQuestCanBeDone()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickReview", "wait 0.5", "tap QuestNoticeOverlay GotoQuest", "wait 2");

        // The rotate mode is still locked: GoNow is shown disabled.
        Game.Do("tap " + Listed("firstrotate", "NonComplete") + " OnClick_Self", "wait 1");
        QuestNonCompletePopupHandler popup = Game.Find<QuestNonCompletePopupHandler>("QuestNonCompletePopup");
        Assert.True(popup.btnDisableGoNow.activeSelf);
        Assert.False(popup.btnGoNow.activeSelf);

        // A quest with no action has only OK.
        Game.Do("tap QuestNonCompletePopup OnClickClose", "wait 1", "tap " + Listed("move", "NonComplete") + " OnClick_Self", "wait 1");
        popup = Game.Find<QuestNonCompletePopupHandler>("QuestNonCompletePopup");
        Assert.True(popup.btnOk.activeSelf);
        Assert.False(popup.btnGoNow.activeSelf || popup.btnDisableGoNow.activeSelf);

        // An action whose package name has spaces around it still finds the package, as the quest board does.
        Quest("packageclear").action = "Scene,LevelScene, Novice ";
        Game.Do("tap QuestNonCompletePopup OnClickClose", "wait 1", "tap " + Listed("packageclear", "NonComplete") + " OnClick_Self", "wait 1");
        popup = Game.Find<QuestNonCompletePopupHandler>("QuestNonCompletePopup");
        Assert.True(popup.btnGoNow.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void QuestReporterCompletesAQuestOnlyForItsOwnTarget()
    {
        Game.ToTitle();
        Data.Root data = Root.Data;
        Data.Package beginner = Array.Find(data.packages, p => p.name == "Beginner");

        // clear: "Beginner,20" is level 20 of Beginner, not 19, nor level 20 of another package.
        data.currentPackage = data.packages[0];
        data.currentLevel = data.currentPackage.levels[19];
        QuestReporter.Clear();
        data.currentPackage = beginner;
        data.currentLevel = beginner.levels[18];
        QuestReporter.Clear();
        Assert.False(Array.Find(data.quests, q => q.cleartarget == "Beginner,20").record.isClear);
        data.currentLevel = beginner.levels[19];
        QuestReporter.Clear();
        Assert.True(Array.Find(data.quests, q => q.cleartarget == "Beginner,20").record.isClear);

        // turn: level 5 of Beginner in at most 4 moves.
        data.currentLevel = beginner.levels[4];
        data.currentLevel.record.moveCount = 5;
        QuestReporter.Turn();
        Assert.False(Quest("turn").record.isClear);
        data.currentLevel.record.moveCount = 4;
        QuestReporter.Turn();
        Assert.True(Quest("turn").record.isClear);

        // time: the first 10 levels cleared in a row, each within 30 seconds; a gap stops the count.
        for (int i = 0; i < 10; i++)
        {
            beginner.levels[i].record.isClear = i != 5;
            beginner.levels[i].record.playTime = 20;
        }
        QuestReporter.Time();
        Assert.False(Quest("time").record.isClear);
        beginner.levels[5].record.isClear = true;
        beginner.levels[5].record.playTime = 31;
        QuestReporter.Time();
        Assert.False(Quest("time").record.isClear);
        beginner.levels[5].record.playTime = 30;
        QuestReporter.Time();
        Assert.True(Quest("time").record.isClear);

        // A quest of a later update is not open yet.
        Quest("fivestar").updateNumber = PlannerBuild.Instance.updateNumber + 1;
        QuestReporter.FiveStar();
        Assert.False(Quest("fivestar").record.isClear);

        // Saved as they complete.
        DataContainer<Data.Root>.Reload();
        Assert.True(Quest("turn").record.isClear && Quest("time").record.isClear);
        Assert.Equal(3, Root.Data.QuestClearCount());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheQuestQuestCompletesWhenEnoughOthersAreDone()
    {
        Game.ToTitle();
        int count = Convert.ToInt32(Quest("quest").cleartarget);
        for (int i = 0; Root.Data.QuestClearCount() < count - 1; i++)
        {
            if (Root.Data.quests[i].successmethod != "quest")
            {
                Root.Data.quests[i].record.isClear = true;
            }
        }
        QuestReporter.Quest();
        Assert.False(Quest("quest").record.isClear);

        QuestReporter.FiveStar();
        Assert.True(Quest("quest").record.isClear);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APurchaseQuestCompletesAtTheTitleFromWhatTheWalletHolds()
    {
        Game.ToTitle();
        PriveLio.Wallet.Gain("adfree", 1, "test");
        PriveLio.Wallet.Save();
        Assert.False(Array.Find(Root.Data.quests, q => q.cleartarget == "adfree").record.isClear);

        Restart();
        Assert.True(Array.Find(Root.Data.quests, q => q.cleartarget == "adfree").record.isClear);
        Assert.False(Array.Find(Root.Data.quests, q => q.cleartarget == "hint").record.isClear);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DirectorsMigrationMarksTheQuestsThatTheSaveHasAlreadyDoneOnce()
    {
        Game.ToTitle();
        Data.Quest clear = Quest("clear");
        string[] target = clear.cleartarget.Split(',');
        Data.Level level = Array.Find(Root.Data.packages, p => p.name == target[0]).levels[int.Parse(target[1]) - 1];
        level.record.isClear = true;
        level.SaveContext();
        Root.Data.userdata.record.allMoveCount = Convert.ToInt32(Quest("move").cleartarget);
        Root.Data.userdata.SaveContext();
        PlayerPrefs.DeleteKey("QuestMigration1.0.5");
        PlayerPrefs.Save();

        Restart();
        Assert.True(Quest("clear").record.isClear);
        Assert.True(Quest("move").record.isClear);
        Assert.False(Quest("fivestar").record.isClear);
        Assert.True(PlayerPrefs.HasKey("QuestMigration1.0.5"));

        // Once only.
        Quest("move").record.isClear = false;
        Quest("move").SaveContext();
        Restart();
        Assert.False(Quest("move").record.isClear);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DirectorsMigrationKeepsTheQuestsItUnmarks()
    {
        Game.ToTitle();
        string[] methods = { "clear", "packageclear", "fivestar", "move" };
        foreach (string method in methods)
        {
            Quest(method).record.isClear = true;
            Quest(method).SaveContext();
        }
        PlayerPrefs.DeleteKey("QuestMigration1.0.5");
        PlayerPrefs.Save();

        Restart();
        Restart();
        Assert.All(methods, method => Assert.False(Quest(method).record.isClear));
        Assert.Empty(Engine.Errors);
    }

    #endregion

    #region Google Play

    [Fact]
    public void GooglePlayPopupSyncsAchievementsAndLeaderboardsAndSignsOutAndIn()
    {
        Game.ToTitle();
        try
        {
            Game.Do("tap IntroScene OnClickGooglePlay", "wait 1", "tap GooglePlayPopup OnClick_Form_btn_Leaderboard", "wait 1");
            Assert.True(Quest("signinplatform").record.isClear);
            Assert.True(Quest("leaderboardorachievement").record.isClear);
            Assert.False(Scene.IsLocked);

            Game.Do("tap GooglePlayPopup OnClick_Form_btn_SignOut", "tap GooglePlayPopup OnClick_Form_btn_Close", "wait 1",
                "tap IntroScene OnClickGooglePlay", "wait 1");
            GooglePlayPopupHandler popup = Game.Find<GooglePlayPopupHandler>("GooglePlayPopup");
            Assert.False(Social.localUser.authenticated);
            Assert.True(popup.achievementOff.activeSelf && popup.leaderboardOff.activeSelf);
            Assert.False(popup.signOut.activeSelf);

            // Signed out, the achievements button signs in first.
            Game.Do("tap GooglePlayPopup OnClick_Form_btn_Achievement", "wait 1");
            Assert.True(Social.localUser.authenticated);
            Assert.False(Scene.IsLocked);
            Game.Do("tap GooglePlayPopup OnClick_Form_btn_SignOut", "tap GooglePlayPopup OnClick_Form_btn_SignIn");
            Assert.True(popup.signOut.activeSelf && popup.achievement.activeSelf);
            Assert.Empty(Engine.Errors);
        }
        finally
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(success => { });
        }
    }

    [Fact]
    public void TheGameCenterReportsTheHintAndClearedPackageAchievements()
    {
        Game.ToTitle();
        // A player who gained 12 hints and cleared Novice earlier.
        PriveLio.Wallet.Gain("hint", 12, "gift");
        Data.Package novice = Root.Data.packages[0];
        novice.record.isClear = true;
        novice.SaveContext();

        string log = Game.Log(() => Game.Do("tap IntroScene OnClickGameCenter", "wait 1", "tap IntroScene OnClickGooglePlay", "wait 1",
            "tap GooglePlayPopup OnClick_Form_btn_Achievement", "wait 1"));
        Assert.Contains("Achievements unlocked: ", log);
        Assert.Contains("achievement.hintgrabber", log);
        Assert.Contains("achievement.novice", log);
        Assert.DoesNotContain("Assertion failed", log);
        Assert.False(Scene.IsLocked);
        Assert.Empty(Engine.Errors);

        Restart();
        Assert.True(Root.Data.packages[0].record.isAchieveRegist);
    }

    #endregion

    #region Attendance

    // A day passing, as the machine's date would: the saved days move back.
    static void DaysPass(int days)
    {
        foreach (string key in new[] { "REWARD_START", "REWARD_TIME" })
        {
            PlayerPrefs.SetString(key, DateTime.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture).AddDays(-days).ToString(CultureInfo.InvariantCulture));
        }
        PlayerPrefs.Save();
    }

    [Fact]
    public void AttendanceGivesDayOnesHintOnAFirstStartAndClosingSetsTheAlarm()
    {
        Game.Start();
        Game.Wait(4);
        Game.Do("tap TutorialPopup OnClickSkip", "wait 2");

        Assert.Equal("AttendPopup", Game.CurrentPopup);
        Assert.Equal(1, Hints);
        Assert.Equal("REWARD", PlayerPrefs.GetString("REWARD_0"));

        Game.Do("wait 5", "tap AttendPopup OnClosePopup", "wait 1");
        Assert.Null(Game.CurrentPopup);
        Assert.True(BlockAlarm.IsRegistered);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AttendanceGivesDayTwoOnTheNextDayOnceAndStartsOverAfterAMissedDay()
    {
        Game.ToTitle();
        Assert.Equal(1, Hints);

        Restart();
        Assert.NotEqual("AttendPopup", Game.CurrentPopup);

        DaysPass(1);
        Restart();
        Assert.Equal("AttendPopup", Game.CurrentPopup);
        Assert.Equal(2, Hints);
        Assert.Equal("REWARD", PlayerPrefs.GetString("REWARD_1"));

        DaysPass(2);
        Restart();
        Assert.Equal("AttendPopup", Game.CurrentPopup);
        Assert.Equal(3, Hints);
        Assert.Equal("REWARD", PlayerPrefs.GetString("REWARD_0"));
        Assert.Equal("NONE", PlayerPrefs.GetString("REWARD_1"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AttendanceCountsTheDaysRightAfterThePhonesLanguageChanges()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Game.ToTitle();
            DaysPass(1);
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Restart();
            Assert.Equal("AttendPopup", Game.CurrentPopup);
            Assert.Equal("REWARD", PlayerPrefs.GetString("REWARD_1"));
            Assert.Empty(Engine.Errors);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TheSeventhDayGivesThreeHintsAndTheWeekThenStartsOver()
    {
        Game.ToTitle();
        for (int day = 1; day < 7; day++)
        {
            DaysPass(1);
            Restart();
            Assert.Equal("AttendPopup", Game.CurrentPopup);
        }
        Assert.Equal(6 + 3, Hints);
        Assert.Equal("REWARD", PlayerPrefs.GetString("REWARD_6"));

        DaysPass(1);
        Restart();
        Assert.Equal(6 + 3 + 1, Hints);
        Assert.Equal("NONE", PlayerPrefs.GetString("REWARD_6"));
        Assert.Empty(Engine.Errors);
    }

    #endregion
}
