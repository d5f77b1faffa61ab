using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start: EmptyScene, Loading, play with Director, then the title screen and its start-up popups.</summary>
public class StartTests
{
    [Fact]
    public void TheGameGoesFromTheFirstSceneToTheTitleWithTheTutorialOnAFirstStart()
    {
        Game.Start();
        Game.Wait(4);

        Assert.Equal("play", Application.loadedLevelName);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Equal("TutorialPopup", Game.CurrentPopup);
        Assert.Contains("[IntroScene] OnClickQuick, OnClickPlay", Game.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASecondStartContinuesWithoutTheTutorial()
    {
        Game.ToTitle();
        Game.Start(restart: true);
        Game.Wait(4);

        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.NotEqual("TutorialPopup", Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }
}
