/*
 * Receives payment results as text in a singleton MonoBehaviour that survives scene loads.
 * Evledex4Unity creates its GameObject and registers that object's name with the Android pay side.
 * A caller registers a success action and a failure action. handleResult then runs the matching
 * action once and clears it, and a success also marks the game as ad-free.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AdPayCallback : MonoBehaviour
{
    private static AdPayCallback mInstance;


    public static AdPayCallback Instance { get { return mInstance; } }

    private void Awake()
    {
        Debug.Log("+++AdPayCallback Awake: ");
        mInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    private Action<string> callback;
    private Action callbackFailed;
    /// <summary>
    /// The result is split on commas: for "1,7,abc" the success action gets "abc", and any other
    /// first field runs the failure action. The ad-free flag is written only when a success action
    /// was registered.
    /// </summary>
    public void handleResult(string result)
    {
        Debug.Log("+++AdPayCallback handleResult: " + result);
        if (!string.IsNullOrEmpty(result))
        {
            string[] split = result.Split(',');
            if (split[0].Equals("1"))
            {
                Debug.Log("+++AdPayCallback payid : " + split[1]);
                Debug.Log("+++AdPayCallback payStr : " + split[2]);
                if (callback != null)
                {
                    callback(split[2]);
                    callback = null;

                    PlayerPrefs.SetInt("IS_ADS_FREE", 1);
                }
            }
            else
            {
                if (callbackFailed != null)
                {
                    callbackFailed();
                    callbackFailed = null;
                }
            }
        }
    }

    IEnumerator PayCallback()
    {
        yield return null;
        callback(Evledex4Unity.Instance.debugPayStr);
    }

    public void SetCallback(Action<string> action)
    {
        callback = action;

        if(Evledex4Unity.Instance.isDebug)
            StartCoroutine(PayCallback());
    }
    public void SetCallbackFailed(Action action)
    {
        callbackFailed = action;
    }
}
