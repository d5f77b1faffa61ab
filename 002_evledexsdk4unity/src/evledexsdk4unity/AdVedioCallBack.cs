/*
 * Passes video and full-screen ad results to a registered reward action, in a singleton
 * MonoBehaviour kept across scene loads. Delayed full-screen requests run as coroutines that call
 * Evledex4Unity.AndroidFullAd after a fixed wait. While the pause timer is on, Update requests one
 * full-screen ad after five seconds of real time without a touch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdVedioCallBack : MonoBehaviour
{
    private static AdVedioCallBack mInstance;

    private const float normalDelay = 2f;
    private const float overDelay = 0.2f;

    public static AdVedioCallBack Instance { get { return mInstance; } }

    private bool isPause = false;
    private float timeAtPauseStart;

    private void Awake()
    {
        Debug.Log("+++AdVedioCallBack Awake: ");
        mInstance = this;
        DontDestroyOnLoad(gameObject);
    }
    private Action<bool> callback;
    public void handleResult(string result)
    {
        Debug.Log("+++AdVedioCallBack handleResult: " + result);
        if (!string.IsNullOrEmpty(result))
        {
            // int.Parse throws on a non-numeric result, so only a plain "1" reaches the reward
            // action, which is then cleared so it fires once.
            int res = int.Parse(result); // handleResult: 1
            if (res == 1)
            {
                Debug.Log("+++AdVedioCallBack");
                if (callback != null)
                {
                    callback(true);
                    callback = null;
                }
            }
        }
    }


    IEnumerator delayNomal(string index)
    {
        Debug.Log("+++ Ready To Show Nomal Delay");
        yield return new WaitForSeconds(normalDelay);
        Evledex4Unity.Instance.AndroidFullAd(index);
    }

    IEnumerator delayOver()
    {
        Debug.Log("+++ Ready To Show Over Delay");
        yield return new WaitForSeconds(overDelay);
        Evledex4Unity.Instance.AndroidFullAd("12");
    }




    public void showDelayFull(string index)
    {
        // Starting by string name means the name must match the coroutine method exactly, and the
        // index is passed as its single argument.
        StartCoroutine("delayNomal", index);
    }

    public void showDelayOver()
    {
        StartCoroutine("delayOver");
    }


    public void stratPauseTimer()
    {
        Debug.Log("+++ PauseAd Timer Started!");
        // Real time is used so the wait keeps counting while Time.timeScale is zero during a
        // pause.
        timeAtPauseStart = Time.realtimeSinceStartup;
        isPause = true;
    }

    public void stopPauseTimer()
    {
        Debug.Log("+++ PauseAd Timer Stoped!");
        isPause = false;
    }




    void Update()
    {
        if (isPause)
        {
            // The timer is checked before touches, so once it fires isPause is false and the touch
            // reset below is skipped in that frame.
            if (Time.realtimeSinceStartup - timeAtPauseStart > 5) // 大于5秒 弹出全屏广告
            {
                isPause = false;
                Evledex4Unity.Instance.AndroidFullAd("11");
            }
        }

        if (isPause && Input.touchCount > 0)
        {
            Debug.Log("+++ PauseAd Timer Restarted!");
            timeAtPauseStart = Time.realtimeSinceStartup;
        }

        Evledex4Unity.Instance.CheckInVideoIconArea();
    }

    public void extraVideoCallback()
    {

    }

    Action onClose;

    public void SetCallback(Action<bool> action)
    {
        this.callback = action;

        // In debug the action runs at once with true and stays registered.
        if (Evledex4Unity.Instance.isDebug)
        {
            Debug.Log("+++ [Debug]VideoAd callback");
            callback(true);
        }
    }

    public void fullhandleResult(string result)
    {
        Debug.Log("+++AdVedioCallBack fullhandleResult: " + result);
        if (!string.IsNullOrEmpty(result))
        {
            // Expects "type_status", and "2_10" runs the reward action once. onClose runs
            // afterwards in every case, even on an empty result.
            string[] res = result.Split('_');
            int type = int.Parse(res[0]);
            int status = int.Parse(res[1]);
            if (type == 2 && status == 10)
            {
                if (callback != null)
                {
                    callback(true);
                    callback = null;
                }
            }
        }
        if (onClose != null)
            onClose();
    }
    public void SetOnClose(Action callback)
    {
        onClose = callback;
    }
}
