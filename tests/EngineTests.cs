using UnityEngine;
using Xunit;

/// <summary>The game's own classes that rest on the engine: its clock, hierarchy and tweens.</summary>
public class EngineTests
{
    [Fact]
    public void AnAnimateUpAndDownComponentMovesItsObjectOnTheClock()
    {
        Engine.Reset();
        GameObject go = new GameObject("arrow");
        go.AddComponent<AnimateUpAndDown>();
        Engine.Run(0.3f);
        float up = go.transform.localPosition.y;
        Engine.Run(0.55f);

        Assert.InRange(up, 0.05f, 0.1f);
        Assert.InRange(go.transform.localPosition.y, 0f, 0.05f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AGenericTimerFinishesOnceAfterItsTimeOnTheClock()
    {
        Engine.Reset();
        int finished = 0;
        CBGenericTimer timer = CBGenericTimer.Create(2f);
        timer.SetOnFinished(() => finished++);
        timer.Begin();
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            timer.Update();
        }
        Assert.Equal(CBGenericTimer.TimerStatus.RUNNING, timer.Status);
        Assert.InRange(timer.Progress, 0.45f, 0.55f);

        timer.Pause();
        Engine.Run(5f);
        timer.Update();
        Assert.Equal(0, finished);

        timer.Resume();
        for (int i = 0; i < 90; i++)
        {
            Engine.Step();
            timer.Update();
        }
        Assert.Equal(CBGenericTimer.TimerStatus.FINISH, timer.Status);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void ConvertLocalToWorldPosAddsTheParentsPositionsUpToTheBreak()
    {
        Engine.Reset();
        GameObject root = new GameObject("root");
        root.transform.position = new Vector3(1f, 2f, 0f);
        GameObject middle = new GameObject("middle");
        middle.transform.parent = root.transform;
        middle.transform.position = new Vector3(3f, 3f, 0f);
        GameObject leaf = new GameObject("leaf");
        leaf.transform.parent = middle.transform;
        leaf.transform.localPosition = new Vector3(0.5f, 0f, 0f);

        Assert.Equal(leaf.transform.position + Vector3.one, leaf.transform.ConvertLocalToWorldPos(Vector3.one));
        Assert.Equal(new Vector3(2.5f, 1f, 0f), leaf.transform.ConvertLocalToWorldPos(Vector3.zero, root.transform));
    }

    [Fact]
    public void ATimeConditionIsExecutableOnlyWithinItsDelay()
    {
        TimeCondition condition = new TimeCondition(null, 1f, null);
        condition.Start(new ReactiveConditionBase.ReactiveConditionParameter { unityEngineTime = 10f });

        condition.HandleOnUpdate(new ReactiveConditionBase.ReactiveConditionParameter { unityEngineTime = 10.5f });
        Assert.True(condition.IsExecutable());
        condition.HandleOnUpdate(new ReactiveConditionBase.ReactiveConditionParameter { unityEngineTime = 11.5f });
        Assert.False(condition.IsExecutable());
    }
}
