using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Playing a level (issue 7) and the play screen's other jobs (issue 8), driven with the Player's commands.</summary>
public class PlayTests
{
    static Data.Root Data => DataContainer<Data.Root>.Data;
    static Data.Package Novice => Data.packages[0];
    static PuzzleCtrl Ctrl => Object.FindObjectsOfType<PuzzleCtrl>().Last();

    // From the title: Play, the package, the level.
    static void Open(int package, int level)
    {
        Game.Do("tap IntroScene OnClickPlay");
        Game.Wait(2);
        Game.Do(string.Format("tap {0:000}.PackageWidget OnClick_Self", package));
        Game.Wait(2);
        Game.Do(string.Format("tap {0:000}.LevelWidget OnClick_Self", level));
        Game.Wait(3);
    }

    // Progress as saved from earlier play: the first count levels of the package cleared, the next one open.
    static void Cleared(Data.Package package, int count)
    {
        for (int i = 0; i < package.levels.Length; i++)
        {
            package.levels[i].record.isClear = i < count;
            package.levels[i].record.locked = i > count;
            package.levels[i].SaveContext();
        }
    }

    static List<BoxRootWidgetHandler> Pieces(string list = "boxRootWidgets")
    {
        return (List<BoxRootWidgetHandler>)typeof(PuzzleCtrl).GetField(list, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Ctrl);
    }

    static int FilledCells => Ctrl.BoardInfos.Count(cell => cell.index >= 0);

    static bool InTray(int piece)
    {
        return (Pieces()[piece].transform.localPosition - Pieces("boxInitRootWidgets")[piece].transform.localPosition).magnitude < 0.001f;
    }

    #region Issue 7: playing a level
    [Fact]
    public void PlayingALevelByDraggingClearsItAndOpensTheNext()
    {
        Game.ToTitle();
        Open(0, 0);
        Assert.Equal("PlayScene", Game.CurrentScene);
        int pieces = Novice.levels[0].blockcount;

        Game.Solve();
        Game.Wait(2);

        Assert.Equal("ClearPopup", Game.CurrentPopup);
        Data.Level.Record record = Novice.levels[0].record;
        Assert.True(record.isClear);
        Assert.Equal(pieces, record.moveCount);
        Assert.InRange(record.playTime, 0.1f, 30f);
        Assert.False(Novice.levels[1].record.locked);

        Game.Do("tap ClearPopup OnClickNext");
        Game.Wait(1);
        Assert.Same(Novice.levels[1], Data.currentLevel);
        Assert.Equal("Level - 2", Game.Find<PlaySceneHandler>("PlayScene").title.text);
        Assert.Equal(0, FilledCells);
        Game.Solve();
        Game.Wait(2);
        Assert.Equal("ClearPopup", Game.CurrentPopup);

        Game.ToTitle(restart: true);
        Open(0, 0);
        Game.Do("tap PlayScene OnClick_Form_Top_back");
        Game.Wait(2);
        Assert.Equal("LevelScene", Game.CurrentScene);
        Assert.Equal(new[] { "btn_level_clear", "btn_level_clear", "btn_level_play_basic", "btn_level_locked" },
            Enumerable.Range(0, 4).Select(i => Game.Find<LevelWidgetHandler>(string.Format("{0:000}.LevelWidget", i)).sprite.spriteName));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APieceDroppedOffTheBoardGoesBackToTheTrayFreesItsCellsAndCanBePlayedAgain()
    {
        Game.ToTitle();
        Open(0, 0);
        // A press on the piece while it flies back takes nothing, and a later press beside every piece takes nothing either.
        Game.Do(Off(1));
        Game.Do(Press(1));
        Game.Wait(1);
        Game.Do("drag 40 1240 360 640");
        Assert.True(InTray(1));
        Assert.Equal(0, FilledCells);

        Game.Solve(1);
        Assert.Equal(Pieces()[0].points.Count, FilledCells);
        Game.Do(Off(0));
        Game.Wait(1);
        Assert.True(InTray(0));
        Assert.Equal(0, FilledCells);
        Assert.Null(Game.CurrentPopup);

        Game.Solve();
        Game.Wait(2);
        Assert.Equal("ClearPopup", Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    // A drag of the piece to the screen's top left corner, away from the board.
    static string Off(int piece)
    {
        Vector3 at = Ctrl.viewCamera.WorldToScreenPoint(Pieces()[piece].boxWidgets[0].transform.position);
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} 40 1240", at.x, at.y);
    }

    // A press and release on the piece where it stands.
    static string Press(int piece)
    {
        Vector3 at = Ctrl.viewCamera.WorldToScreenPoint(Pieces()[piece].boxWidgets[0].transform.position);
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {0} {1}", at.x, at.y);
    }

    [Fact]
    public void ReplayFromTheClearPopupReloadsTheLevelAndKeepsTheBestRecord()
    {
        Game.ToTitle();
        Open(0, 0);
        Game.Solve();
        Game.Wait(2);
        Data.Level.Record record = Novice.levels[0].record;
        float time = record.playTime;

        Game.Do("tap ClearPopup OnClickReplay");
        Game.Wait(1);
        Assert.Same(Novice.levels[0], Data.currentLevel);
        Assert.Equal(0, FilledCells);
        Game.Do(Off(0));
        Game.Wait(5);
        Game.Solve();
        Game.Wait(2);

        Assert.Equal("ClearPopup", Game.CurrentPopup);
        Assert.Equal(Novice.levels[0].blockcount, record.moveCount);
        Assert.Equal(time, record.playTime);
        Assert.Equal(Novice.levels[0].blockcount + 1, Ctrl.MoveCount);
    }

    [Fact]
    public void TheLastLevelClearsThePackageAndStarsUnlockAPackage()
    {
        Game.ToTitle();
        Cleared(Novice, 19);
        Cleared(Data.packages[1], 100);
        Cleared(Data.packages[2], 100);
        Cleared(Data.packages.First(p => p.name == "Daily1"), 80);
        Data.Package premium = Data.packages.First(p => p.name == "Premium");
        Assert.True(premium.record.isLocked);
        Open(0, 19);

        Game.Solve();
        Game.Wait(2);

        Assert.Equal(300, Data.StarCount());
        Assert.True(Novice.record.isClear);
        Assert.False(premium.record.isLocked);
        Assert.True(premium.record.isNewUnlock);
        Assert.Equal("PackageClearPopup", Game.CurrentPopup);
        Assert.Equal("Premium", Game.Find<PackageClearPopupHandler>("PackageClearPopup").unlockMessage.text);
        Assert.Equal("Premium", Game.Find<QuestNoticeOverlayHandler>("QuestNoticeOverlay").unLockTitle.text);

        Game.Do("tap PackageClearPopup OnClick_ok");
        Game.Wait(2);
        Assert.Equal("PackageScene", Game.CurrentScene);
        Assert.Equal("btn_package_premium", Game.Find<PackageWidgetHandler>("006.PackageWidget").sprite.spriteName);
        Assert.Equal("btn_quest_completed", Game.Find<PackageWidgetHandler>("000.PackageWidget").sprite.spriteName);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AClearUnlocksThePackagesWhoseTargetPackageIsCleared()
    {
        Game.ToTitle();
        Data.Package easy = Data.packages.First(p => p.name == "Easy");
        Data.packages[1].record.isClear = true;
        Assert.True(easy.record.isLocked);
        Open(0, 0);

        Game.Solve();
        Game.Wait(2);

        Assert.False(easy.record.isLocked);
        Assert.True(Data.packages.First(p => p.name == "Normal").record.isLocked);
    }

    [Fact]
    public void QuickPlayOpensTheLastLevelPlayed()
    {
        Game.ToTitle();
        Cleared(Novice, 3);
        Open(0, 3);
        Game.Do("back");
        Game.Do("tap PlayExitPopup OnClickOk");
        Game.Wait(2);
        Assert.Equal("IntroScene", Game.CurrentScene);

        Game.Do("tap IntroScene OnClickQuick");
        Game.Wait(2);

        Assert.Equal("PlayScene", Game.CurrentScene);
        Assert.Same(Novice.levels[3], Data.currentLevel);
        Assert.Equal("Level - 4", Game.Find<PlaySceneHandler>("PlayScene").title.text);
    }

    [Fact]
    public void BackGoesFromTheLevelToTheLevelsToThePackages()
    {
        Game.ToTitle();
        Open(0, 0);

        Game.Do("tap PlayScene OnClick_Form_Top_back");
        Game.Wait(2);
        Assert.Equal("LevelScene", Game.CurrentScene);
        Game.Do("back");
        Game.Wait(2);
        Assert.Equal("PackageScene", Game.CurrentScene);
        Game.Do("tap 000.PackageWidget OnClick_Self");
        Game.Wait(2);
        Game.Do("tap LevelScene OnClick_Form_back");
        Game.Wait(2);
        Assert.Equal("PackageScene", Game.CurrentScene);
    }

    [Fact]
    public void AClearedLevelOpensSolvedAndAPackageResetReplaysIt()
    {
        Game.ToTitle();
        Cleared(Novice, 20);
        Novice.record.isClear = true;
        Open(0, 0);
        Assert.Equal(Ctrl.BoardInfos.Count, FilledCells);
        Game.Solve();
        Game.Wait(2);
        Assert.Null(Game.CurrentPopup);

        Game.Do("tap PlayScene OnClick_Form_Top_back");
        Game.Wait(2);
        Assert.True(Game.Find<LevelSceneHandler>("LevelScene").objReplayButton.activeSelf);
        Game.Do("tap LevelScene HandleOnClickReplayButton", "tap PackageResetPopup HandleOnClickOk");
        Game.Wait(1);
        Game.Do("tap PackageResetConfirmPopup HandleOnClickOk");
        Game.Wait(1);
        Assert.All(Novice.levels, level => Assert.True(level.record.isReplaying));
        Assert.False(Game.Find<LevelSceneHandler>("LevelScene").objReplayButton.activeSelf);

        Game.Do("tap 000.LevelWidget OnClick_Self");
        Game.Wait(3);
        Assert.Equal(0, FilledCells);
        Game.Solve();
        Game.Wait(2);
        Assert.Equal("ClearPopup", Game.CurrentPopup);
        Assert.False(Novice.levels[0].record.isReplaying);
        Assert.True(Novice.levels[0].record.isClear);
        Assert.Empty(Engine.Errors);
    }
    #endregion

    #region Issue 8: in a level
    static int Hints => PriveLio.Wallet.GetItemCount("hint");

    [Fact]
    public void AHintShowsTheFirstPieceNotInPlaceAndUsesOneFromTheWallet()
    {
        Game.ToTitle();
        PriveLio.Wallet.Gain("hint", 1, "test");
        int hints = Hints;
        Open(0, 0);
        Game.Solve(1);

        Game.Do("tap PlayScene OnClickHint");
        Game.Wait(1);

        Assert.False(Pieces("boxHintRootWidgets")[0].gameObject.activeSelf);
        Assert.True(Pieces("boxHintRootWidgets")[1].gameObject.activeSelf);
        Assert.Equal(hints - 1, Hints);
        Assert.Equal((hints - 1).ToString(), Game.Find<PlaySceneHandler>("PlayScene").hintCountText.text);

        Game.Do("tap PlayScene OnClickHint");
        Game.Wait(1);
        Assert.Equal(hints - 1, Hints);

        Game.ToTitle(restart: true);
        Assert.Equal(hints - 1, Hints);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WithoutHintsAHintOpensTheStoreAndNoVideoOffersAfterIt()
    {
        Game.ToTitle();
        PriveLio.Wallet.Use("hint", Hints);
        Open(0, 0);
        Assert.Equal("+", Game.Find<PlaySceneHandler>("PlayScene").hintCountText.text);

        Game.Do("tap PlayScene OnClickHint");
        Game.Wait(1);
        Assert.Equal("StorePopup", Game.CurrentPopup);
        Assert.All(Pieces("boxHintRootWidgets"), hint => Assert.False(hint.gameObject.activeSelf));

        Game.Do("tap StorePopup OnClickClose");
        Game.Wait(1);
        Assert.Null(Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ResetReturnsThePiecesAndMakesASolvedLevelPlayable()
    {
        Game.ToTitle();
        Open(0, 0);
        Game.Solve(1);
        Game.Do("tap PlayScene OnClickReply");
        Game.Wait(1);
        Assert.Equal(0, FilledCells);
        Assert.True(Enumerable.Range(0, Pieces().Count).All(InTray));

        Game.Solve();
        Game.Wait(2);
        Game.Do("tap ClearPopup OnClickNext", "tap PlayScene OnClick_Form_Top_back");
        Game.Wait(2);
        Game.Do("tap 000.LevelWidget OnClick_Self");
        Game.Wait(3);
        Assert.Equal(Ctrl.BoardInfos.Count, FilledCells);
        Game.Do("tap PlayScene OnClickReply");
        Game.Wait(1);
        Assert.Equal(0, FilledCells);
        Game.Solve();
        Game.Wait(2);
        Assert.Equal("ClearPopup", Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RotateModeUnlocksByStarsAndATapTurnsAPieceBy60Degrees()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickRotatePlay");
        Game.Wait(1);
        Assert.Equal("RotateUnLockPackagePopup", Game.CurrentPopup);
        Assert.Equal("560", Game.Find<RotateUnLockPackagePopupHandler>("RotateUnLockPackagePopup").starCount.text);
        Cleared(Data.packages[1], 100);
        Cleared(Data.packages[2], 100);
        Cleared(Data.packages[3], 120);
        Cleared(Data.packages[4], 120);
        Cleared(Data.packages[5], 120);
        Game.Do("tap RotateUnLockPackagePopup OnClick_close");
        Game.Wait(1);
        Assert.False(Data.userdata.record.isRotateLocked);

        Game.Do("tap IntroScene OnClickRotatePlay");
        Game.Wait(2);
        Assert.Equal("PackageScene", Game.CurrentScene);
        Game.Do("tap 007.PackageWidget OnClick_Self");
        Game.Wait(2);
        Game.Do("tap 000.LevelWidget OnClick_Self");
        Game.Wait(3);
        Assert.Equal("RotateTutorialPopup", Game.CurrentPopup);
        Assert.False(Data.tutorialdata.record.isFirstRotate);
        Game.Do("back");

        BoxRootWidgetHandler piece = Pieces()[0];
        Vector3 pivot = piece.rotateRoot.transform.position;
        Vector3[] before = piece.boxWidgets.Select(box => box.transform.position - pivot).ToArray();
        Point[] points = piece.points.ToArray();
        Vector3 at = Ctrl.viewCamera.WorldToScreenPoint(piece.rotateRoot.transform.position);
        Game.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {0} {1}", at.x, at.y));
        Game.Wait(0.5f);

        for (int i = 0; i < before.Length; i++)
        {
            Assert.True((Quaternion.Euler(0f, 0f, 60f) * before[i] - (piece.boxWidgets[i].transform.position - piece.rotateRoot.transform.position)).magnitude < 0.01f);
        }
        Assert.NotEqual(points, piece.points);
        Assert.Equal(0, FilledCells);

        Game.Do("tap PlayScene OnClickReply");
        Game.Wait(1);
        Assert.Equal(points, Pieces()[0].points);

        Game.Solve();
        Game.Wait(2);
        Assert.Equal("ClearPopup", Game.CurrentPopup);
        Game.Do("tap ClearPopup OnClickNext");
        Game.Wait(2);
        Assert.Null(Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTutorialFromTheSettingsGuidesWithTheFingerAndLeavesTheFakePieceOut()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickSetting");
        Game.Wait(1);
        Game.Do("tap SettingPopup OnClickTutorial");
        Game.Wait(2);
        Assert.Equal("TutorialPopup", Game.CurrentPopup);
        GameObject finger = Ctrl.finger;
        Assert.True(finger.activeSelf);
        float nearest = float.MaxValue;
        for (int frame = 0; frame < 110; frame++)
        {
            Engine.Step();
            nearest = Mathf.Min(nearest, Vector2.Distance(finger.transform.position, Pieces("boxHintRootWidgets")[0].transform.position));
        }
        Assert.True(nearest < 0.05f);

        Game.Solve();
        Game.Wait(2);
        Assert.Equal(3, Pieces().Count);
        // The second level's board is laid out on its own 3x3 grid: its cell (2, 2) stands where a 3x3 board has it.
        List<BoardWidgetHandler> board = (List<BoardWidgetHandler>)typeof(PuzzleCtrl).GetField("boardWidgets", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Ctrl);
        Assert.Contains(board, cell => (cell.transform.localPosition - BlockCoordinate.coordinate.PuzzleToWorld(2, 2, 3, 3)).magnitude < 0.001f);
        Game.Solve();
        Assert.False(Pieces()[2].isSet);
        Game.Wait(2);
        Assert.Equal("TutorialClearPopup", Game.CurrentPopup);
        Game.Do("tap TutorialClearPopup OnClickReplay");
        Game.Wait(2);
        Assert.False(Scene.IsPopupOpen("TutorialPopup"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackInALevelAsksBeforeLeavingForTheTitle()
    {
        Game.ToTitle();
        Open(0, 0);
        Game.Do("back");
        Assert.Equal("PlayExitPopup", Game.CurrentPopup);
        Game.Do("tap PlayExitPopup OnClickClose");
        Game.Wait(1);
        Assert.Equal("PlayScene", Game.CurrentScene);
        Game.Solve(1);
        Assert.True(FilledCells > 0);

        Game.Do("back", "tap PlayExitPopup OnClickOk");
        Game.Wait(2);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Empty(Engine.Errors);
    }
    #endregion
}
