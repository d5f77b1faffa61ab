using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using PriveLio.MultiPlayer;
using PriveLio.MultiPlayer.GPGS;
using UnityEngine;
using Xunit;

/// <summary>
/// The two-player match: the title's multi play button opens a match over the Google Play Games stand-in,
/// whose room holds one peer that sends back what you send (an opponent who plays exactly as you do).
/// </summary>
public class MultiTests
{
    public MultiTests()
    {
        // The match state is a static of the game's: each test starts, as the app does, without it (its listeners
        // are dropped by Game.Start with every other static event).
        typeof(MyMatchImplBase).GetField("state", BindingFlags.Static | BindingFlags.NonPublic)
            .SetValue(null, MyMatchImplBase.STATE.NONE);
    }

    #region Helpers

    static MultiPlaySceneHandler Handler
    {
        get { return Game.Find<MultiPlaySceneHandler>("MultiPlayScene"); }
    }

    static Data.UserData.Record Record
    {
        get { return DataContainer<Data.Root>.Data.userdata.record; }
    }

    static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>From the title into a match, past the ready popup.</summary>
    static void StartMatch()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickMultiPlay");
        Game.Wait(4);
        Assert.Equal("MultiPlayScene", Game.CurrentScene);
        Assert.Null(Game.CurrentPopup);
    }

    /// <summary>The match's room listener (set by the title scene), to which the room hands its events.</summary>
    static MyMultiGPGS101 Match
    {
        get { return (MyMultiGPGS101)typeof(MyMatch).GetField("impl", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
    }

    /// <summary>A message of the opponent's, as the room hands it to the game.</summary>
    static void FromOpponent(PACKET cmd, object msg)
    {
        Match.OnRealTimeMessageReceived(true, "p_2", MyMatchImplBase.ObjectToByteArray((byte)cmd, msg));
    }

    /// <summary>The opponent (not the room's master) clears its three rounds first and asks the master to finish.</summary>
    static void OpponentWins()
    {
        for (int round = 0; round < 3; round++)
        {
            FromOpponent(PACKET.PLAY, new MultiPlaySceneHandler.ClearPacket { success = true, currentLevelCount = round });
        }
        FromOpponent(PACKET.REQFIN, true);
        Game.Wait(1.5f);
    }

    static string[] MiniMap()
    {
        var miniMap = Get<MiniMapCtrl>(Handler, "miniMapCtrl");
        return Get<List<BoardWidgetHandler>>(miniMap, "boardWidgets").Select(w => w.sprite.spriteName).ToArray();
    }

    #endregion

    [Fact]
    public void AMatchIsPlayedToItsResultWithTheWinSavedAndARematchStartsANewGame()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickMultiPlay");
        Game.Wait(1.5f);
        Assert.Equal("MultiPlayScene", Game.CurrentScene);
        Assert.Equal("MultiPlayReadyPopup", Game.CurrentPopup);
        Assert.Contains("oppName text \"" + PlayGamesPlatform.Instance.RealTime.GetSelf().DisplayName + "\"", Game.Show());
        Game.Wait(2.5f);
        Assert.Null(Game.CurrentPopup);

        var levels = Get<Data.Level[]>(Handler, "levelDatas");
        var puzzle = Get<PuzzleCtrl>(Handler, "puzzleCtrl");
        string log = Game.Log(() =>
        {
            for (int round = 0; round < 3; round++)
            {
                Assert.Contains(levels[round], DataContainer<Data.Root>.Data.multipackages[round].levels);
                Assert.Same(levels[round], Get<Data.Level>(puzzle, "currentlevel"));
                Game.Solve();
            }

            // The opponent finishes each round with you: a draw, which the one who finishes counts as a win.
            Game.Wait(1);
        });
        Assert.DoesNotContain("Assertion failed", log);
        Assert.Equal("MultiPlayResultPopup", Game.CurrentPopup);
        var result = Game.Find<MultiPlayResultPopupHandler>("MultiPlayResultPopup");
        Assert.True(Get<GameObject>(result, "win").activeSelf);
        Assert.True(Get<GameObject>(result, "reMatchBtn").activeSelf);
        Assert.Contains("myWinCount text \"1\"", Game.Show());
        Assert.Equal(1, Record.multiPlayWinCount);
        Assert.Equal(0, Record.multiPlayLoseCount);

        Game.Do("tap MultiPlayResultPopup OnClickReMatch");
        Game.Wait(0.5f);
        Assert.Equal("MultiPlayReadyPopup", Game.CurrentPopup);
        Assert.Equal(MyMatchImplBase.STATE.PLAY, MyMatchImplBase.State);
        Assert.Contains("scoreCtrl/myTrophy[0] sprite icn_trophy_play", Game.Show());
        Assert.Same(Get<Data.Level[]>(Handler, "levelDatas")[0], Get<Data.Level>(puzzle, "currentlevel"));
        Assert.Empty(Engine.Errors);

        DataContainer<Data.Root>.Reload();
        Assert.Equal(1, Record.multiPlayWinCount);
    }

    [Fact]
    public void ARoomThatReportsItsSetupProgressTwiceStillConnects()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickMultiPlay");
        Match.OnRoomSetupProgress(50f);
        Game.Wait(4);
        Assert.Equal("MultiPlayScene", Game.CurrentScene);
        Assert.Equal(MyMatchImplBase.STATE.PLAY, MyMatchImplBase.State);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APieceDroppedOnTheBoardIsSentAndDrawnOnTheOpponentsMiniMap()
    {
        StartMatch();
        var puzzle = Get<PuzzleCtrl>(Handler, "puzzleCtrl");
        Assert.DoesNotContain("block_grey", MiniMap());

        Game.Solve(1);

        Assert.Contains(puzzle.BoardInfos, b => b.index >= 0);
        Assert.Equal(puzzle.BoardInfos.Select(b => b.index >= 0 ? "block_grey" : "bg_block-in"), MiniMap());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnOpponentWhoFinishesFirstWinsAndTheLossIsSaved()
    {
        StartMatch();
        var levels = Get<Data.Level[]>(Handler, "levelDatas");
        var miniMap = Get<MiniMapCtrl>(Handler, "miniMapCtrl");

        FromOpponent(PACKET.PLAY, new MultiPlaySceneHandler.ClearPacket { success = true, currentLevelCount = 0 });
        Assert.Same(levels[1], Get<Data.Level>(miniMap, "currentlevel"));
        Assert.Contains("scoreCtrl/oppTrophy[0] sprite icn_trophy_win", Game.Show());
        Assert.Contains("scoreCtrl/myTrophy[0] sprite icn_trophy_play", Game.Show());

        OpponentWins();

        Assert.Equal("MultiPlayResultPopup", Game.CurrentPopup);
        Assert.True(Get<GameObject>(Game.Find<MultiPlayResultPopupHandler>("MultiPlayResultPopup"), "lose").activeSelf);
        Assert.Equal(MyMatchImplBase.STATE.FIN, MyMatchImplBase.State);
        Assert.Equal(0, Record.multiPlayWinCount);
        Assert.Equal(1, Record.multiPlayLoseCount);
        Assert.Empty(Engine.Errors);
        DataContainer<Data.Root>.Reload();
        Assert.Equal(1, Record.multiPlayLoseCount);
    }

    [Fact]
    public void AnOpponentWhoLeavesBeforeAnsweringTheRematchEndsInTheRematchFailPopup()
    {
        StartMatch();
        OpponentWins();

        // The rematch is asked; the opponent leaves the room before its answer comes.
        GameObject.Find("MultiPlayResultPopup").SendMessage("OnClickReMatch");
        Match.OnPeersDisconnected(new[] { "p_2" });
        Game.Wait(0.5f);

        Assert.Equal("MultiPlayRematchFailPopup", Game.CurrentPopup);
        Assert.Equal(MyMatchImplBase.STATE.NONE, MyMatchImplBase.State);
        Assert.False(PlayGamesPlatform.Instance.RealTime.IsRoomConnected());
        Game.Do("tap MultiPlayRematchFailPopup OnClickClose");
        Game.Wait(1.5f);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PausingTheAppMidMatchLosesItByLostConnectionAndCloseGoesToTheTitle()
    {
        StartMatch();

        Game.Do("tap MultiPlayScene OnApplicationPause true");
        Assert.Equal("MultiPlayResultPopup", Game.CurrentPopup);
        Assert.Equal(MyMatchImplBase.STATE.NONE, MyMatchImplBase.State);
        var result = Game.Find<MultiPlayResultPopupHandler>("MultiPlayResultPopup");
        Assert.True(Get<GameObject>(result, "lose").activeSelf);
        Assert.True(Get<GameObject>(result, "newMatchBtn").activeSelf);
        Assert.False(Get<GameObject>(result, "reMatchBtn").activeSelf);
        Assert.Contains("label text \"You have lost connection.\"", Game.Show());
        Assert.Equal(1, Record.multiPlayLoseCount);

        Game.Do("tap MultiPlayScene OnApplicationPause false", "tap MultiPlayResultPopup OnClickClose");
        Game.Wait(1.5f);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Equal(1, Record.multiPlayLoseCount);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBackKeyAsksBeforeLeavingAndLeavingClosesTheMatchSoANewOneOpens()
    {
        StartMatch();

        Game.Do("back");
        Assert.Equal("MultiPlayExitPopup", Game.CurrentPopup);
        Game.Do("tap MultiPlayExitPopup OnClickStay");
        Game.Wait(0.5f);
        Assert.Equal("MultiPlayScene", Game.CurrentScene);
        Assert.Equal(MyMatchImplBase.STATE.PLAY, MyMatchImplBase.State);

        Game.Do("back", "tap MultiPlayExitPopup OnClickQuit");
        Game.Wait(1.5f);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Equal(MyMatchImplBase.STATE.NONE, MyMatchImplBase.State);
        Assert.False(PlayGamesPlatform.Instance.RealTime.IsRoomConnected());

        Game.Do("tap IntroScene OnClickMultiPlay");
        Game.Wait(4);
        Assert.Equal("MultiPlayScene", Game.CurrentScene);
        Assert.Equal(MyMatchImplBase.STATE.PLAY, MyMatchImplBase.State);
        Assert.Empty(Engine.Errors);
    }
}
