/*
 * Wraps Android ad, payment and game API classes behind one lazily created singleton that Unity
 * code calls. On first access Init gets the Java classes and the current activity and initialises
 * the ad and pay sides. It also creates the AdVedioCallBack and PayCallback GameObjects and
 * registers their names with Android for result messages. Most calls log and then forward to a
 * static Java method only when the matching class handle exists. Once set by SetAdFree or a
 * successful payment, the PlayerPrefs flag IS_ADS_FREE suppresses full-screen ads.
 */
using System;
using UnityEngine;

public class Evledex4Unity
{
    readonly private string AndroidAdClassName;
    readonly private string AndroidGameApiClassName;
    readonly private string UnityPlayerName;
    readonly private string AndroidPayClassName;

    /// <summary>
    /// Debug mode lets payment and video actions succeed locally in the callback components and
    /// reports videos as ready.
    /// </summary>
    internal bool isDebug = false;
    internal string debugPayStr = "";

    // android class
    private AndroidJavaClass mAndroidAdClass;
    private AndroidJavaClass mAndroidPayClass;
    private AndroidJavaObject mActivity;
    private AndroidJavaObject mWindow; // 悬浮窗

    //android addition
    private AndroidJavaClass mAndroidGameApiClass;

    //iconName
    private bool isShowVideoIcon = false;
    public string curIconName = "";


    private static Evledex4Unity mInstance;

    public static Evledex4Unity Instance
    {
        get
        {
            // Init runs on the fresh instance before any caller can set isDebug, so its non-debug
            // branch always runs on first access.
            if (mInstance == null)
            {
                mInstance = new Evledex4Unity();
                mInstance.Init();
            }
            return mInstance;
        }
    }

    public Evledex4Unity()
    {
        AndroidAdClassName = "apart.culottes.Fatty";
        AndroidGameApiClassName = "com.page.biz.GameApi";
        UnityPlayerName = "com.unity3d.player.UnityPlayer";
        AndroidPayClassName = "apart.culottes.Embryo";
    }

    void Init()
    {
        if (!isDebug)
        {
            if (mAndroidGameApiClass == null)
                mAndroidGameApiClass = new AndroidJavaClass(AndroidGameApiClassName);
        }

        if (!isDebug)
        {
            if (mAndroidAdClass == null)
                mAndroidAdClass = new AndroidJavaClass(AndroidAdClassName);
            if (mAndroidPayClass == null)
                mAndroidPayClass = new AndroidJavaClass(AndroidPayClassName);
            if (mActivity == null)
            {
                // The temporary UnityPlayer class handle is disposed by the using block once
                // currentActivity has been read.
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass(UnityPlayerName))
                {
                    mActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                }
            }

            if (mAndroidAdClass != null && mActivity != null)
                mAndroidAdClass.CallStatic("init", mActivity);

            if (mAndroidPayClass != null && mActivity != null)
                mAndroidPayClass.CallStatic("onCreate", mActivity);
            // 悬浮窗
            if (mWindow == null && mActivity != null)
                mWindow = mActivity.Call<AndroidJavaObject>("getWindow");
        }






        // The video object is named and registered with Android before the component is added.
        // AddComponent runs Awake at once, so both callback singletons are set when Init returns.
        GameObject adVedio = new GameObject();
        adVedio.name = "AdVedioCallBack";
        // SetHandleName does not check mAndroidAdClass for null, so it relies on the handle
        // created above.
        SetHandleName(adVedio.name);
        adVedio.AddComponent<AdVedioCallBack>();

        GameObject payCallback = new GameObject();
        payCallback.name = "PayCallback";
        if (mAndroidPayClass != null)
            mAndroidPayClass.CallStatic("setHandleName", payCallback.name);
        payCallback.AddComponent<AdPayCallback>();
    }

    void SetHandleName(string name)
    {
        if (!isDebug)
            mAndroidAdClass.CallStatic("setHandleName", mActivity, name);
    }

    public void ShowBanner(string position)
    {
        Debug.Log("+++ ShowBanner: " + position);
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("showAd", mActivity, position);
    }

    public void CloseBanner()
    {
        Debug.Log("+++ CloseBanner");
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("closeBannerAd", mActivity);
    }

    public void FbShare()
    {
        Debug.Log("+++ Share To Fb");
        if (!isDebug)
            mAndroidAdClass.CallStatic("shareFb", mActivity);
    }

    public void SetAdFree()
    {
        Debug.Log("+++ Ads is free now");

        PlayerPrefs.SetInt("IS_ADS_FREE", 1);

    }

    /// <summary>
    /// 全屏广告
    /// </summary>
    public void AndroidFullAd(string type)
    {


        // Returns before calling Android when the flag is 1, and the default 0 covers a flag that
        // was never written.
        if (PlayerPrefs.GetInt("IS_ADS_FREE", 0) == 1)
        {
            Debug.Log("+++ FullAd: " + type + " is Free");
            return;
        }
        Debug.Log("+++ ShowFullScreenAd: " + type);

        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("showFullAd", mActivity, type);
    }

    public void ShowFullScreenAd(string type)
    {
        // Goes through AdVedioCallBack, which waits two seconds before calling AndroidFullAd, so
        // the ad-free check happens when the delay ends.
        AdVedioCallBack.Instance.showDelayFull(type);

    }

    public void ShowVideoAd(string type)
    {
        Debug.Log("+++ ShowVideoAd: " + type);
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("showVideo", mActivity, type);
    }

    public void ExitGame()
    {
        Debug.Log("+++ ExitGame: ");

        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("showExitDialog", mActivity, "Are you sure exit game?");
    }

    public void Pay(int payid)
    {
        Debug.Log("+++ pay id: " + payid);

        if (mAndroidPayClass != null)
            mAndroidPayClass.CallStatic("doCharge", payid);
    }

    public void Pay(int payid, string payStr)
    {
        Debug.Log("+++ pay id: " + payid + "   payStr: " + payStr);

        // The stored string is what AdPayCallback's debug coroutine hands to its success action.
        debugPayStr = payStr;
        if (mAndroidPayClass != null)
            mAndroidPayClass.CallStatic("doCharge", payid, payStr);
    }

    /// <summary>
    /// 仅显示文本
    /// </summary>
    public void ShowToast(string s)
    {
        Debug.Log("+++Show Tosat：" + s);

        if (mAndroidPayClass != null)
            mAndroidAdClass.CallStatic("toast", s);
    }

    public long getFakeServerTime()
    {
        // Counts whole seconds since the Unix epoch in UTC, and integer division drops the
        // fraction, so a span of 12.9 seconds returns 12.
        var start = new System.DateTime(1970, 1, 1);
        var current = DateTime.UtcNow;
        TimeSpan span = current - start;
        //返回时间戳

        return span.Ticks / TimeSpan.TicksPerSecond;

    }

    /// <summary>
    /// 弹窗提示
    /// </summary>
    public void Toast(string msg)
    {
        Debug.Log("+++ Show Toast:" + msg);
        if (mAndroidPayClass != null)
            mAndroidAdClass.CallStatic("showAlertDialog", msg);
    }

    public void ShowVideoRewardDlg(int gold)
    {
        // With gold 50 the dialog text ends in "Gold: 50".
        string msg = string.Format("Congratulations! Get a double rewards, Gold: {0}", gold);
        Toast(msg);
    }

    /*
     *     ShowVideoIcon 显示视频图标
     * 参数: imgName  图片名
     * 参数: position 显示位置
     *               LEFT_TOP
     *               LEFT_BOTTOM
     *               RIGHT_TOP
     *               RIGHT_BOTTOM
     *              xy 相对位置偏移
     *              wh 宽高
     *              animation 呼吸有效
     */
    public void ShowVideoIcon(string imgName, string position, int x, int y, int w, int h, bool animation)
    {
        // The visibility flag and the name are kept locally so CheckInVideoIconArea and callers
        // can tell whether an icon is showing. HiddenVideoIcon resets both.
        isShowVideoIcon = true;
        curIconName = imgName;

        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("showVideoIcon", imgName, position, x, y, w, h, animation);
    }

    public void HiddenVideoIcon()
    {
        isShowVideoIcon = false;
        curIconName = "";

        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("hiddenVideoIcon");
    }

    public bool CheckInVideoIconArea()
    {
        if (!isShowVideoIcon)
            return false;

        if (Input.touchCount > 0)
        {
            TouchPhase phase = Input.GetTouch(0).phase;
        }
        return false;
    }


    // 检查视频是否准备就绪
    public bool IsVideoReadyPlay()
    {
        // Reports ready in debug or when no ad class handle exists, so callers go ahead without an
        // Android side.
        if (!isDebug && mAndroidAdClass != null)
            return mAndroidAdClass.CallStatic<bool>("checkVideoIsReadyToPlay");
        return true;
    }

    // 关闭悬浮窗
    public void CloseWindow()
    {
        Debug.Log("+++ CloseWindow");
        if (mAndroidGameApiClass != null)
            mAndroidGameApiClass.CallStatic("removePage");
    }

    // 获取banner高度
    public float GetBannerHeight()
    {
        if (mAndroidAdClass != null)
        {
            // The Java method's return is read as a float, and without an ad class handle the
            // method returns 0.
            return mAndroidAdClass.CallStatic<float>("getBannerHeight");
        }
        return 0.0f;
    }

    public void LogEvent(string name, string param)
    {
        Debug.Log("+++ LogEvent: " + name + "..." + param);
        if(mAndroidAdClass != null)
        {
            // The name and param are passed to the Java side unchanged as two strings.
            mAndroidAdClass.CallStatic("commonLog", name, param);
        }
    }

}
