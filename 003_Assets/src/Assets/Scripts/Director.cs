using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriveLio;
using PriveLio.Analytics;
using PriveLio.Config;
using PriveLio.Context;
using PriveLio.Diagnostics;
using PriveLio.Extensions;
using Facebook.Unity;
using PriveLio.Promotion;
using PriveLio.Scene;
using PriveLio.Store;
using PriveLio.Math;
using PriveLio.Support;
using Data;
using PriveLio.Facebook;
using Firebase.Analytics;
using Firebase;
using JsonFx.Json;
using PriveLio.Overlay;
using BMCommon;
using AdUnionExtend;

public class Director : SingletonMonoBehaviour<Director>
{	
	#region public properties            
    public static int TORAL_ADREWARD = 3;
    public static int SESSION_ADREWARD = 2;
    public static int TORAL_REVIEW = 2;
    public static int TOTAL_DATASYNC_COUNT = 1;
    public static PriveLio.Promotion.Banner adMobBanner = null;
    public static bool isShowReviewPopup = false;
    public static List<ControlCenter.Msg> pushMessages = new List<ControlCenter.Msg>();
    
    static bool isLoadPromotionPlanner = false;
    
    #endregion

    #region public event handler

    bool hadShownVideo = false;
		
	#endregion

    bool sendTokenToAppsFlyer = false;

    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, 1, 1), string.Empty);
    }
    
	protected override void Awake()
	{
        Debugger.Assert(!PlayerPrefs.HasKey(SAVE_ASSERT_KEY), PlayerPrefs.GetString(SAVE_ASSERT_KEY));
        SingletonMonoBehaviour<LevelSetRoot>.Instance.SetDataset();
        
        PriveLio.Platform.Init();
  
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }

        bool isRich = false;

        isRich = global::PriveLio.Store.UncleBill.IsRich;

        if (!isRich)
        {
            PriveLio.Context.AdManager.Run(273);
            string adMobId = string.Empty;
#if UNITY_ANDROID
            adMobId = "YOUR_ADMOB_BANNER_ID";
#elif UNITY_IOS
        adMobId = "YOUR_ADMOB_BANNER_ID";
#endif

            if (global::PriveLio.Context.BMPlatform.isFirstRun)
            {
                // 최조실행인경우 앱실행 직후 광고 노출 제한
                PriveLio.Context.AdManager.SkipInterstitial(180f);
            }
        }

        base.Awake();

        #region compile option

        if (this.IsValid() == false)
        {
            return;
        }

        #endregion

        string devID = "_private";
        string domain = "http://stats.example:3000/";

        Playtomic.Initialize(PriveLio.Context.BMPlatform.appID, PriveLio.Context.BMPlatform.appID + devID, domain);
        
        
	}

    private void Update()
    {
        OverlayQue.Process();
    }

    void OnEnable()
    {
        FirebaseEvent.OnLogEvent += OnLogEventToFirebase;
    }

    void OnLogEventToFirebase(string eventName)
    {
        StartCoroutine(CoWaitFireBaseInit(() => {
            FirebaseAnalytics.LogEvent(eventName);
        }));
    }

    IEnumerator CoWaitFireBaseInit( Action func ) {

        int checkCount = 10;

        while ( checkCount > 0 ) {

            checkCount--;
            yield return new WaitForSeconds(1f);

            if ( !global::PriveLio.Platform.FinishedCheckFirebase ) {

                Debugger.Log("Trying to check Firebasere...");
                
            } else {
                break;
            }
        }

        if( !global::PriveLio.Platform.CheckAndFixedFirebase ) {

            Debugger.Log("Can not use Firebasere at CoLogEventToFirebase...");
            yield break;
        }

        func();
    }

    void Start()
	{
        Handheld.StopActivityIndicator();

        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;

        Scene.EnableAndroidEscapeEvent = true;

        string adMobId = string.Empty;

#if UNITY_ANDROID
        adMobId = "YOUR_ADMOB_APP_ID";
#elif UNITY_IOS
        adMobId = "YOUR_ADMOB_APP_ID";
#endif

        Scene.ChangeTo("IntroScene");
        bgmName = "bg_title";

        ThemeSetting();
        BGMSetting();
        SFXSetting();
        ConserveBatterySetting();

        DWATTLight.logEvent("LoadCompleteTime", new object[] {Time.realtimeSinceStartup.ToString(), "OUT" });

        // Wallet
        global::PriveLio.Wallet.itemChangedCallback += OnChangedItem;

        ControlCenter.OnMessageArrived += OnPushMessageArrived;

        // 프로모션 플래너 로드
        LoadPromotion((bool isSuccess) => { });

        PriveLio.Context.AdManager.OnClosed += ClosedInterstital;
          
        DataMigration.QuestMigration();

        StartCoroutine(CoCheckFirebaseInit( () => {

            // 파이어베이스 userID 셋업
            string bhpUserID = "bhp.logid." + global::PriveLio.Profile.ADID;
            FirebaseAnalytics.SetUserId(bhpUserID);
            FirebaseAnalytics.SetUserProperty("push_off", "0");
            
            SingletonMonoBehaviour<FirebaseSync>.Instance.InitDB();
            
            if (FB.IsLoggedIn) {

                string tokenString = AccessToken.CurrentAccessToken.TokenString;
                Debug.Log( "dev director datasync_firebase key exists: "+ ( PlayerPrefs.GetString(DATASYNC_FIREBASE, string.Empty) == string.Empty ) );

                SingletonMonoBehaviour<FirebaseSync>.Instance.LoginWithFBToken(tokenString, (bool success)=>{

                    if (success) 
                        StartCoroutine( CoLoadData() );

                });

            }
        }) );

        if ( !string.IsNullOrEmpty(adMobId) )
        {
            AdsVolume.Initialize(adMobId);
            AdsVolume.SetAdsMuted(!DataContainer<Data.Root>.Data.options.record.bgm);
        }

        BannerAnchorBridge.CheckChangingAnchor(this, 2.5f);
        
        SingletonMonoBehaviour<MainThreadKeeper>.Instance.Initialize();
        RegisterExceptionHandler();

		PriveLio.Context.AdManager.OnClosed += OnCloseAd;
		PriveLio.Context.AdManager.OnPrevShow += OnPrevShowAd;
    }

	private void OnPrevShowAd(AdManager.AdType type)
	{
		if (type == AdManager.AdType.VIDEO)
		{
			shownVideoAd = true;
		}
	}

	private void OnCloseAd(AdManager.AdType type)
	{
		bool isVideo = AdManager.AdType.VIDEO == type;
		bool isInterstitial = AdManager.AdType.INTERSTITIAL == type;
		
		if (isVideo)
		{
			shownVideoAd = false;
		}

		if (isInterstitial || isVideo)
		{
			PriveLio.Context.AdManager.BannerReload();
		}
	}

    void OnPushMessageArrived(PriveLio.ControlCenter.Msg msg)
    {
        pushMessages.Add(msg);
    }

    void ABTest()
    {
        string KEY_ABTEST = "1.3.10_ABTest";

        if (PlayerPrefs.HasKey("lastPlayed"))
        {
            dataPostfix = "A";
            PlayerPrefs.SetString(KEY_ABTEST, dataPostfix);
        }
        else
        {
            if (!PlayerPrefs.HasKey(KEY_ABTEST))
            {
                int index = BMTool.GetUniqueIndex(10);
                if (index < 5)
                    dataPostfix = "B";
                else
                    dataPostfix = "A";
               
                PlayerPrefs.SetString(KEY_ABTEST, dataPostfix);
            }
            else
            {
                dataPostfix = PlayerPrefs.GetString(KEY_ABTEST, "A");
            }
        }

        DWATTHelper.Prefix = "." + dataPostfix;
    }

    
    public static void LoadPromotion(Action<bool> callback)
    {
        if (isLoadPromotionPlanner)
        {
            callback(true);
        }
        else
        {
            PromotionPlanner.LoadSchedules((success) =>
            {
                if (success)
                {
                    isLoadPromotionPlanner = true;
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });
        }
    }

    [HideInInspector]
    public string bgmName = "bg_title";
    public const string THEME_NAME_KEY = "THEME_NAME";
    /// <summary>
    /// default : "A"
    /// </summary>
    public string dataPostfix;
    public int levelClearCount = 0;

    public const string SAVE_ASSERT_KEY = "save_assert_key";
    public const string DATASYNC_FIREBASE = "FIREBASE_IMMIGRATION";
    public GameObject[] themeAnimationItems;
    [HideInInspector]
    public int rotateUnlockCount = 560;
    [HideInInspector]
    public int dailyUnlockCount = 20;
    [HideInInspector]
    public int dailyNormalUnlockCount = 240;
    [HideInInspector]
    public int dailyHardUnlockCount = 320;
    [HideInInspector]
    public int timeattackUnlockCount = 400;
    [HideInInspector]
    public float volumeRate = 0;
    int showAdRewardCount = 0;
    bool shownVideoAd = false;
    public static string currentMode;
    public static string zoneName;
    
    public static System.Action onChangeTheme;


    public void BGMSetting(bool setAdVolume = false)
    {
        if (DataContainer<Data.Root>.Data.options.record.bgm)
        {
            string themedBgmName = string.Format("{0}_{1}", this.bgmName, BMThemeHelper.ThemeName);
            BMSoundHelper.PlayBGM(themedBgmName);
        }
        else
        {
            BMSoundHelper.StopBGM();
        }

        if ( setAdVolume ) {

            AdsVolume.SetAdsMuted(!DataContainer<Data.Root>.Data.options.record.bgm);
        }
    }

    public void SFXSetting()
    {
        volumeRate = DataContainer<Data.Root>.Data.options.record.sfx ? 1 : 0;
    }

    public void ThemeSetting()
    {
        BMThemeHelper.ThemeName = PlayerPrefs.GetString(THEME_NAME_KEY, "classic");
    }

    public void ConserveBatterySetting()
    {
        if (DataContainer<Data.Root>.Data.options.record.conserveBattery)
        {
            Application.targetFrameRate = 30;
            ActiveThemeAnimationItem(false);
        }
        else
        {
            Application.targetFrameRate = -1;
            ActiveThemeAnimationItem(true);
        }
    }

    public void ActiveThemeAnimationItem(bool isActive) {

        GameObject activeObj = null;

        if ( BMThemeHelper.ThemeName == "classic" ) {

            activeObj = themeAnimationItems[0];
        } else if ( BMThemeHelper.ThemeName == "christmas" ) {

            activeObj = themeAnimationItems[1];
        } else {

            activeObj = themeAnimationItems[2];
        }

        activeObj.SetActive( isActive );
    }

    void SetLevelNumber()
    {
        for (int packageIndex = 0; packageIndex < DataContainer<Data.Root>.Data.packages.Length; packageIndex++)
        {
            for (int levelIndex = 0; levelIndex < DataContainer<Data.Root>.Data.packages[packageIndex].levels.Length; levelIndex++)
                DataContainer<Data.Root>.Data.packages[packageIndex].levels[levelIndex].num = levelIndex;
        }
    }
    
    void OnChangedItem(InventoryItem item, int count)
    {
		bool isRich = false;

		isRich = global::PriveLio.Store.UncleBill.IsRich;

		if (isRich)
		{
			BannerDestroy();

			if (BannerAnchor.BannerActive)
				BannerAnchor.BannerActive = false;
		}
		else
		{
			if (!BannerAnchor.BannerActive)
				BannerAnchor.BannerActive = true;
		}

        FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_PURCHASE);
        FacebookSync.RequestMessage(SYNC_KIND.SYNC_SAVE_PURCHASE);
    }
    
    public static void BannerCreate()
    {
		PriveLio.Context.AdManager.Run(273);
    }

    public static void BannerDestroy()
    {
		PriveLio.Context.AdManager.Stop();
    }

    void ClosedInterstital(AdManager.AdType adType)
    {
		MainThreadKeeper.AddQueue(() =>
		{
			if (adType == AdManager.AdType.INTERSTITIAL)
			{
				if (IsAdInterstitialReward() && !Scene.IsPopupOpen("GiveHintPopup"))
				{
					Scene.ShowPopup("GiveHintPopup", GiveHintPopupHandler.KIND.AD);
				}
				else
				{
					LogInDevelop("Interstital Ad is end.");
				}
			}
			else
			{
				LogInDevelop("Banner or Video Ad is end.");
			}
		});
    }

    void LogInDevelop(string log)
    {
        Debug.Log(log);
    }

    bool IsAdInterstitialReward()
    {
        return false;
    }

    public static bool IsValidReviewPopup()
    {
        bool isValid = false;

        string time = PlayerPrefs.GetString("REVIEW_TIME", "NONE");
        int count = PlayerPrefs.GetInt("REVIEW_COUNT", 0);

        if (time.Equals("NONE"))
        {
            PlayerPrefs.SetString("REVIEW_TIME", DateTime.Now.ToString("yyyy/MM/dd"));
            PlayerPrefs.SetInt("REVIEW_COUNT", 1);
            PlayerPrefs.Save();
            isValid = true;
        }
        else
        {
            if ((DateTime.Now - DateTime.Parse(time)).Days > 0)
            {
                PlayerPrefs.SetString("REVIEW_TIME", DateTime.Now.ToString("yyyy/MM/dd"));
                PlayerPrefs.SetInt("REVIEW_COUNT", 1);
                PlayerPrefs.Save();
                isValid = true;
            }
            else
            {
                if (count < TORAL_REVIEW)
                {
                    PlayerPrefs.SetInt("REVIEW_COUNT", ++count);
                    PlayerPrefs.Save();
                    isValid = true;
                }
            }
        }

        return isValid;
    }

    public static bool IsValidDataSyncPopup()
    {
        bool isValid = false;

        string time = PlayerPrefs.GetString("DATASYNC_POPUP_TIME", "NONE");
        int count = PlayerPrefs.GetInt("DATASYNC_POPUP_COUNT", 0);

        if (time.Equals("NONE"))
        {
            PlayerPrefs.SetString("DATASYNC_POPUP_TIME", DateTime.Now.ToString("yyyy/MM/dd"));
            PlayerPrefs.SetInt("DATASYNC_POPUP_COUNT", 1);
            PlayerPrefs.Save();
            isValid = true;
        }
        else
        {
            if ((DateTime.Now - DateTime.Parse(time)).Days > 0)
            {
                PlayerPrefs.SetString("DATASYNC_POPUP_TIME", DateTime.Now.ToString("yyyy/MM/dd"));
                PlayerPrefs.SetInt("DATASYNC_POPUP_COUNT", 1);
                PlayerPrefs.Save();
                isValid = true;
            }
            else
            {
                if (count < TOTAL_DATASYNC_COUNT)
                {
                    PlayerPrefs.SetInt("DATASYNC_POPUP_COUNT", ++count);
                    PlayerPrefs.Save();
                    isValid = true;
                }
            }
        }

        return isValid;
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            BlockAlarm.RegisterAlarm();
            global::PriveLio.Context.AdManager.BannerReload();
        }
    }

    void OnApplicationQuit()
    {
		if (shownVideoAd)
		{
			DWATTHelper.logEvent("CRM_DETECTOR", new object[] { "AD_HANG", zoneName + "_" + currentMode, Scene.IsLocked });
		}
		else
		{
			DWATTHelper.logEvent("CRM_DETECTOR", new object[] { "LOCK_USER_LEAVE", zoneName + "_" + currentMode, Scene.IsLocked });
		}

		float yPos = BlockBannerAnchor.GetBannerPositionY();
        bool rich = global::PriveLio.Store.UncleBill.IsRich;
		if (PriveLio.Context.AdManager.Running && yPos == 0f && !rich)
		{
			DWATTHelper.logEvent("CRM_DETECTOR", new object[] { "AD_HEIGHT_ZERO_BUT_ADSHOW", yPos });
		}

		if (PriveLio.Context.AdManager.Running && PlayerPrefs.GetInt("adfree") > 0)
		{
			DWATTHelper.logEvent("CRM_DETECTOR", new object[] { "ADFREE_USER_WATCH_ADS", rich });
		}

		BlockAlarm.RegisterAlarm();
    }

    public void RegisterExceptionHandler()
    {
        // for android. need improvement for ios
        AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionEventHandler;
    }

    IEnumerator CoCheckFirebaseInit(Action onDone) {

        do
        {
            yield return new WaitForSeconds(1f);

        } while (!global::PriveLio.Platform.FinishedCheckFirebase);

        if (!global::PriveLio.Platform.CheckAndFixedFirebase) yield break;
        if (onDone != null) onDone();
    }

    public void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs args)
    {
        object exceptionObj = args.ExceptionObject;
        Type type = exceptionObj.GetType();

        string sendMsg = string.Empty;

        if ( global::PriveLio.Platform.FinishedCheckFirebase &&
            (type == typeof(Firebase.InitializationException)) ) {

            Firebase.InitializationException exceptObj =
                (Firebase.InitializationException)exceptionObj;

            sendMsg = "Firebase.InitializationException : " + exceptObj.ToString() + "\n" + exceptObj.Message; 
        }

        if (string.IsNullOrEmpty(sendMsg))
        {
            return;
        }

        Debugger.LogError(sendMsg);
    }

    IEnumerator CoLoadData()
    {
        SYNC_MESSAGE? purchaseMsg = null;
        SYNC_MESSAGE? questMsg = null;
        SYNC_MESSAGE? packageMsg = null;
        FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_PURCHASE, (result) => { purchaseMsg = result; });
        FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_QUESTALL, (result) => { questMsg = result; });
        FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_PACKAGEALL, (result) => { packageMsg = result; });
        FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_HINTCOUNT);

        while (purchaseMsg == null || questMsg == null || packageMsg == null)
        {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("dev director load end");
        if (purchaseMsg == SYNC_MESSAGE.SYNC_MESSAGE_FAIL || questMsg == SYNC_MESSAGE.SYNC_MESSAGE_FAIL || packageMsg == SYNC_MESSAGE.SYNC_MESSAGE_FAIL)
        {
            Debug.Log("dev director load end fail");
            yield break;
        }

        if (purchaseMsg == SYNC_MESSAGE.SYNC_MESSAGE_COMPLETE && questMsg == SYNC_MESSAGE.SYNC_MESSAGE_COMPLETE && packageMsg == SYNC_MESSAGE.SYNC_MESSAGE_COMPLETE)
        {
            Debug.Log("dev director load all success");
            yield break;
        }

        yield return new WaitForEndOfFrame();

        Debug.Log("dev director save all start");
        FacebookSync.SaveAllData();
    }
}
