using System;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>Daily puzzles and time attack, from the title screen's daily button.</summary>
public class DailyTests
{
    static Data.Root Data
    {
        get { return DataContainer<Data.Root>.Data; }
    }

    /// <summary>A long-time player's saves: the first <paramref name="stars"/> levels cleared; the game restarted on them.</summary>
    static void Veteran(int stars)
    {
        Game.ToTitle();
        foreach (Data.Level level in Data.packages.Where(p => !p.isDaily).SelectMany(p => p.levels).Take(stars))
        {
            level.record.isClear = true;
            level.SaveContext();
        }
        PlayerPrefs.Save();
        Game.ToTitle(restart: true);
    }

    static void OpenDaily()
    {
        Game.Do("tap IntroScene OnClickDaily");
        Game.Wait(1);
    }

    static string Today
    {
        get { return DateTime.Now.ToString("yyyy-MM-dd"); }
    }

    static DailyAssertPopupHandler Assertion
    {
        get { return Game.Find<DailyAssertPopupHandler>("DailyAssertPopup"); }
    }

    [Fact]
    public void TheDailyPuzzlesOpenAsTheStarsAreEarned()
    {
        Game.ToTitle();
        OpenDaily();
        Assert.Equal("DailyUnLockPackagePopup", Game.CurrentPopup);
        Assert.Contains("starCount text \"20\"", Game.Show());
        Game.Do("tap DailyUnLockPackagePopup OnClickOK");
        Game.Wait(1);
        Assert.Null(Game.CurrentPopup);

        Veteran(SingletonMonoBehaviour<Director>.Instance.dailyUnlockCount);
        OpenDaily();
        Assert.Equal("DailyPuzzlePopup", Game.CurrentPopup);
        Assert.False(Data.userdata.record.isDailyLocked);
        foreach (var (button, message) in new[]
        {
            ("OnClickDaily2", "Collect 320 stars"), ("OnClickDaily3", "Unlock Rotate mode"),
            ("OnClickDaily4", "Collect 240 stars"), ("HandleOnClickTimeAttackMode", "Collect 400 stars"),
        })
        {
            Game.Do("tap DailyPuzzlePopup " + button);
            Game.Wait(1);
            Assert.Equal("DailyAssertPopup", Game.CurrentPopup);
            Assert.Equal("Locked!", Assertion.title.text);
            Assert.Contains(message, Assertion.massage.text);
            Game.Do("tap DailyAssertPopup OnClickOk");
            Game.Wait(1);
            Assert.Equal("DailyPuzzlePopup", Game.CurrentPopup);
        }
        Game.Do("tap DailyPuzzlePopup OnClickDaily1");
        Game.Wait(2);
        Assert.Equal("PlayScene", Game.CurrentScene);
        Assert.Equal("Daily1", Data.currentPackage.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ADailyPuzzleClearedIsMarkedSolvedForTodayThenRefusedASecondTime()
    {
        Veteran(20);
        Data.userdata.record.dailyClearCount = 9;
        Data.userdata.SaveContext();
        int hints = Wallet.GetItemCount("hint");
        OpenDaily();
        Game.Do("tap DailyPuzzlePopup OnClickDaily1");
        Game.Wait(2);
        Game.Solve();
        Game.Wait(2);
        Assert.Equal("DailyClearPopup", Game.CurrentPopup);

        Game.Do("tap DailyClearPopup OnClickBox2");
        Game.Wait(6);
        DailyClearPopupHandler clear = Game.Find<DailyClearPopupHandler>("DailyClearPopup");
        int gained = Wallet.GetItemCount("hint") - hints;
        Assert.InRange(gained, 1, 3);
        Assert.Equal(gained.ToString(), clear.hintcounts[1].text);
        Assert.Equal(new[] { "1", "2", "3" }, clear.hintcounts.Select(t => t.text).OrderBy(t => t));
        Assert.StartsWith(gained + " NEW HINT", clear.message2.text);
        Assert.Equal(Today, PlayerPrefs.GetString("Daily1"));
        Assert.Equal(10, Data.userdata.record.dailyClearCount);
        Assert.True(Data.quests.Single(q => q.successmethod == "daliyclear").record.isClear);
        Assert.Equal(20, Data.StarCount());

        Game.Do("tap DailyClearPopup OnClickOK");
        Game.Wait(2);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Equal("DailyPuzzlePopup", Game.CurrentPopup);
        Assert.Contains("clearTexts[0] text \"1/1\"", Game.Show());
        Game.Do("tap DailyPuzzlePopup OnClickDaily1");
        Game.Wait(1);
        Assert.Equal("DailyAssertPopup", Game.CurrentPopup);
        Assert.Equal("Solved!", Assertion.title.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ADailyPuzzleSolvedYesterdayIsOpenAgainTodayOnTheDaysLevel()
    {
        Veteran(20);
        PlayerPrefs.SetString("Daily1", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        OpenDaily();
        Assert.Contains("clearTexts[0] text \"0/1\"", Game.Show());
        Game.Do("tap DailyPuzzlePopup OnClickDaily1");
        Game.Wait(2);
        Data.Level first = Data.currentLevel;
        Game.Do("tap PlayScene OnClick_Form_Top_back");
        Game.Wait(2);

        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Equal("DailyPuzzlePopup", Game.CurrentPopup);
        Game.Do("tap DailyPuzzlePopup OnClickDaily1");
        Game.Wait(2);
        Assert.Equal("PlayScene", Game.CurrentScene);
        Assert.Same(first, Data.currentLevel);
        Assert.All(Data.packages.Where(p => p.isDaily), p => Assert.Equal(366, p.levels.Length));
        Assert.Empty(Engine.Errors);
    }

    #region Time attack
    static PlaySceneHandler StartTimeAttack(bool tutorial = true)
    {
        OpenDaily();
        Game.Do("tap DailyPuzzlePopup HandleOnClickTimeAttackMode");
        Game.Wait(2);
        Assert.Equal("PlayScene", Game.CurrentScene);
        if (tutorial)
        {
            Assert.Equal("TimeAttackTutorialPopup", Game.CurrentPopup);
            Game.Do("tap TimeAttackTutorialPopup HandleOnClickCloseButton");
            Game.Wait(1);
        }
        return Game.Find<PlaySceneHandler>("PlayScene");
    }

    static int Bars(PlaySceneHandler play)
    {
        return play.sprGaugeForegroundArray.Count(s => s.gameObject.activeSelf);
    }

    [Fact]
    public void ATimeAttackThatRunsOutOfTimeOpensTheRetryPopup()
    {
        Veteran(400);
        PlaySceneHandler play = StartTimeAttack();
        Assert.Equal("multiround1", Data.currentPackage.name);
        Assert.Equal(10, Bars(play));
        Game.Wait(90);
        Assert.Equal(5, Bars(play));
        Game.Wait(88);
        Assert.Null(Game.CurrentPopup);
        Game.Wait(2);

        Assert.Equal("TimeAttackRetryPopup", Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTimeAttackClockWaitsForTheTutorialRestartsOnRetryAndEndsTheDayOnClose()
    {
        Veteran(400);
        OpenDaily();
        Game.Do("tap DailyPuzzlePopup HandleOnClickTimeAttackMode");
        Game.Wait(200);
        Assert.Equal("TimeAttackTutorialPopup", Game.CurrentPopup);
        Assert.False(Data.tutorialdata.record.isFirstTimeAttack);
        Game.Do("tap TimeAttackTutorialPopup HandleOnClickCloseButton");
        Game.Wait(181);
        Assert.Equal("TimeAttackRetryPopup", Game.CurrentPopup);

        Game.Do("tap TimeAttackRetryPopup HandleOnClickOKButton");
        Game.Wait(178);
        Assert.Equal("PlayScene", Game.CurrentScene);
        Assert.Null(Game.CurrentPopup);
        Game.Wait(3);
        Assert.Equal("TimeAttackRetryPopup", Game.CurrentPopup);

        Game.Do("tap TimeAttackRetryPopup HandleOnClickCloseButton");
        Game.Wait(2);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Equal("DailyPuzzlePopup", Game.CurrentPopup);
        Assert.Equal(Today, PlayerPrefs.GetString("Daily5"));
        Game.Do("tap DailyPuzzlePopup HandleOnClickTimeAttackMode");
        Game.Wait(1);
        Assert.Equal("Solved!", Assertion.title.text);

        // The next day: no tutorial, the clock runs at once; back before a clear leaves at once.
        PlayerPrefs.SetString("Daily5", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        Game.ToTitle(restart: true);
        StartTimeAttack(tutorial: false);
        Assert.Null(Game.CurrentPopup);
        Game.Do("back");
        Game.Wait(2);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Equal("DailyPuzzlePopup", Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AClearedTimeAttackGrantsItsHints()
    {
        Veteran(400);
        int hints = Wallet.GetItemCount("hint");
        StartTimeAttack();
        foreach (string title in new[] { "Easy", "Normal", "Hard" })
        {
            Assert.Contains("title text \"" + title + "\"", Game.Show());
            Game.Solve();
        }
        Game.Wait(3);
        Assert.Equal("DailyClearPopup", Game.CurrentPopup);
        Assert.Equal(hints + 3, Wallet.GetItemCount("hint"));
        Assert.Equal("3 NEW HINTS!", Game.Find<DailyClearPopupHandler>("DailyClearPopup").message2_timeAttack.text);

        Game.Do("tap DailyClearPopup OnClickOK");
        Game.Wait(2);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Equal("DailyPuzzlePopup", Game.CurrentPopup);
        Assert.Equal(Today, PlayerPrefs.GetString("Daily5"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LeavingATimeAttackAfterClearsAsksFirstAndRewardsTheClearsSoFar()
    {
        Veteran(400);
        int hints = Wallet.GetItemCount("hint");
        StartTimeAttack();
        Game.Solve();
        Game.Solve();
        Game.Do("back");
        Game.Wait(200);
        Assert.Equal("TimeAttackExitPopup", Game.CurrentPopup);
        Game.Do("tap TimeAttackExitPopup OnClickClose");
        Game.Wait(1);
        Assert.Null(Game.CurrentPopup);
        Game.Do("tap PlayScene OnClick_Form_Top_back");
        Game.Wait(1);
        Game.Do("tap TimeAttackExitPopup OnClickOk");
        Game.Wait(3);
        Assert.Equal("DailyClearPopup", Game.CurrentPopup);
        Assert.Equal(hints + 2, Wallet.GetItemCount("hint"));

        // Out of time after a clear: the clears so far are rewarded, no retry.
        PlayerPrefs.SetString("Daily5", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        Game.ToTitle(restart: true);
        hints = Wallet.GetItemCount("hint");
        StartTimeAttack(tutorial: false);
        Game.Solve();
        Game.Wait(180);
        Assert.Equal("DailyClearPopup", Game.CurrentPopup);
        Assert.Equal(hints + 1, Wallet.GetItemCount("hint"));
        Assert.Empty(Engine.Errors);
    }
    #endregion
}
