using System;
using UnityEngine;

/// <summary>
/// A condition watched for an observer: HandleOnUpdate works out whether its action may run (IsExecutable)
/// and whether it is over (IsEndable).
/// </summary>
public abstract class ReactiveConditionBase
{
    public class ReactiveConditionParameter
    {
        public float unityEngineTime;
    }

    protected bool __isExecutable;
    protected bool __isEndable;

    protected ReactiveConditionBase(GameObject observer, Action action)
    {
    }

    public abstract void Start(ReactiveConditionParameter parameter);

    public abstract void HandleOnUpdate(ReactiveConditionParameter parameter);

    public virtual bool IsExecutable()
    {
        return __isExecutable;
    }

    public virtual bool IsEndable()
    {
        return __isEndable;
    }
}
