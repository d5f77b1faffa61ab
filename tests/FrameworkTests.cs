using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The game's framework as the game joins it: scenes, popups, the back key and the wallet; its utilities.</summary>
public class FrameworkTests
{
    [Fact]
    public void ASceneChangeLeavesTheOldSceneAndEntersTheNewOne()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickPlay", "wait 1");

        Assert.Equal("PackageScene", Game.CurrentScene);
        Assert.Null(GameObject.Find("IntroScene"));
        Assert.Contains("000.PackageWidget/nameText text \"Novice\"", Game.Show());

        Game.Do("tap PackageScene OnClick_Form_back", "wait 1");
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Null(GameObject.Find("PackageScene"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AQueuedPopupOpensWhenTheOneBeforeClosesAndEachOnCloseGetsItsResult()
    {
        Game.ToTitle();
        List<object> results = new List<object>();
        Scene.QueuePopup("CPPopup", null, r => results.Add(r));
        Scene.QueuePopup("MultiPlayExitPopup", null, r => results.Add(r));
        Assert.Equal("CPPopup", Game.CurrentPopup);

        Game.Do("back");
        Assert.Equal("MultiPlayExitPopup", Game.CurrentPopup);
        Game.Do("tap MultiPlayExitPopup OnClickQuit");

        Assert.Equal(new object[] { false, true }, results);
        Assert.False(Scene.IsPopupOpen());
    }

    [Fact]
    public void TheWalletGainsAndUsesHintsAndKeepsThemAcrossARestart()
    {
        Game.ToTitle();
        int start = PriveLio.Wallet.GetItemCount("hint");
        PriveLio.Wallet.Gain("hint", 3, "test");
        Assert.True(PriveLio.Wallet.Use("hint", 1));
        Assert.False(PriveLio.Wallet.Use("hint", start + 3));
        PriveLio.Wallet.Save();

        Game.Start(restart: true);
        Assert.Equal(start + 2, PriveLio.Wallet.GetItemCount("hint"));
    }

    [Fact]
    public void ARealtimeTimerDoesNotCountTheTimeItWasPaused()
    {
        CBRealtimeTimer timer = CBRealtimeTimer.Create(0.5f);
        timer.Begin();
        timer.Pause();
        Thread.Sleep(700);
        timer.Resume();
        timer.Update();
        Assert.Equal(CBRealtimeTimer.TimerStatus.RUNNING, timer.Status);
        Assert.True(timer.Progress < 1f);
    }

    [Fact]
    public void EveryLineOfALinePainterGetsAShader()
    {
        LinePainter painter = new GameObject("lines").AddComponent<LinePainter>();
        for (int i = 0; i < 4; i++)
        {
            painter.DrawHorizontalLine(Vector3.zero, Vector3.one, 0.1f);
        }
        Assert.All(painter.GetComponentsInChildren<LineRenderer>(), line => Assert.NotEmpty(line.material.shader.name));
    }
}
