using System;
using System.Collections;
using UnityEngine;

/// <summary>Runs coroutines and delayed actions for code that has no MonoBehaviour of its own.</summary>
public class TaskManager : SingletonMonoBehaviour<TaskManager>
{
    public static new Coroutine StartCoroutine(IEnumerator routine)
    {
        return ((MonoBehaviour)Instance).StartCoroutine(routine);
    }

    public static void DoSecondsAfter(Action action, float seconds)
    {
        StartCoroutine(CoDoSecondsAfter(action, seconds));
    }

    public static void DoNextFrame(Action action, int frames = 1)
    {
        StartCoroutine(CoDoNextFrame(action, frames));
    }

    static IEnumerator CoDoSecondsAfter(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    static IEnumerator CoDoNextFrame(Action action, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        action();
    }
}
