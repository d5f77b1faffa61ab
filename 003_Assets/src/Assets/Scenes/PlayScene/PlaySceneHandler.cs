/*
 * Runs the puzzle play screen. On entry it reads a PlaySceneParameter to choose normal, daily or
 * daily time-attack play, builds a mode key, loads the current level into the puzzle controller
 * and refreshes the reward-video button. A cleared level takes one of two paths: it either saves
 * progression records and unlocks, then queues clear or package popups, or, in time attack, moves
 * to the next entry in a fixed list of package/level pairs while a countdown timer fills a
 * ten-step gauge. Popups and ads pause the shared timer, and their callbacks resume it. The
 * play-scene video reward is throttled by PlayerPrefs timestamps, and time attack allows one video
 * per run. Each data-container save is bracketed by a PlayerPrefs marker key.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;
using System.IO;
using DefaultCompany.BM_BlockPuzzle;
using Firebase.Analytics;
using Holoville.HOTween;
using BMCommon;
using DataContainer = DataContainer<Data.Root>;

/// <summary>
/// OnEnterScene casts its object argument straight to PlaySceneParameter, so the caller must pass a
/// boxed value of that struct or the cast throws.
/// </summary>
public class PlaySceneHandler : MonoBehaviour, IGameScene
{
    /// <summary>
    /// The enum name becomes the PlayerPrefs key prefix, for example "PLAY_VIDEOAD_REWARD_TIME".
    /// PLAY is throttled by elapsed minutes and STORE by the player's hint count.
    /// </summary>
    public enum VIDEO_REWARD_TYPE
    {
        PLAY,
        STORE,
    }


    // Inspector

    [SerializeField]
    private tk2dCamera cam;

    [SerializeField]
    private GameObject curtain;

    /// <summary>
    /// This flag is true between DwattStart and DwattEnd. Because it is static, it outlives a
    /// single handler instance, so the next DwattStart can close a stage that was never ended.
    /// </summary>
    static bool isProgressLevel = false;

    public tk2dTextMesh title;
    public GameObject topDown;
    public GameObject bottom;
    public GameObject bottomUp;
    public GameObject bottomDown;
    public GameObject btnBottom;
    public PuzzleCtrl puzzleCtrl;
    public tk2dTextMesh hintCountText;
    public GameObject particle;
    public GameObject particleRoot;
    public ParticleSystem crossParticle;

    public GameObject getHintRoot;
    public GameObject getItem;
    public GameObject getBox;
    public GameObject getHint;
    public GameObject getBg;
    public tk2dTextMesh getBgText;
    public tk2dTextMesh getBgText2;
    public tk2dTextMesh getHintCount;

    public GameObject hintPosition;
    public tk2dSlicedSprite hintCountBg;
    public tk2dSprite btnVideoAds;

    /// <summary>
    /// Shown only while the current package is in rotate mode, and hidden otherwise on every scene
    /// entry.
    /// </summary>
    public GameObject btnRotateTutorial;

    /// <summary>
    /// StartTimeAttack activates this root only in time-attack mode, so the gauge and clock are
    /// hidden in normal and daily play.
    /// </summary>
    [SerializeField, Header("top.timeattack")]
    public GameObject objTimeAttackRoot;

    /// <summary>
    /// These are the gauge segments, indexed against the progress step from 0 to 10. Segments
    /// before the current step are hidden, segments after it stay visible, and the segment at the
    /// step blinks.
    /// </summary>
    [SerializeField]
    public tk2dSprite[] sprGaugeForegroundArray;


    /// <summary>
    /// limitTime becomes the countdown length. levelList is the ordered time-attack run: index 0 is
    /// reloaded on retry, and index clearTimeAttackPuzzleCount is loaded after each clear.
    /// </summary>
    public struct PlaySceneParameter
    {
        public bool isDaily;
        public bool isTimeAttack;
        public float limitTime;
        public List<System.Tuple<Data.Package, Data.Level>> levelList;
    }

    /// <summary>
    /// Captured once, on the first scene entry, before any bounce starts. KillBounceAnimation
    /// restores it so that a tween cut off mid-bounce cannot leave the button displaced.
    /// </summary>
    System.Nullable<Vector3> posBeforeBounce;

    /// <summary>
    /// Set after a successful time-attack video and reset on scene entry, which limits each run to
    /// one reward video.
    /// </summary>
    bool videoWasShownInTimeAttack = false;

    bool isVideoAdsQuit = false;

    bool isCoShowVideoBtnChecking = false;

    PriveLio.Promotion.Order videoAd;

    bool isDailyPuzzle = false;

    /// <summary>
    /// Assigned on every entry, including non-time-attack entries. Only the time-attack paths index
    /// into it.
    /// </summary>
    List<System.Tuple<Data.Package, Data.Level>> timeAttackLevelList;

    /// <summary>
    /// Static and public, so other code can read the current mode. OnEnterScene overwrites it each
    /// time.
    /// </summary>
    public static bool isTimeAttackMode = false;

    /// <summary>
    /// Counts the puzzles cleared in the current run. The same value is the index of the next list
    /// entry, picks the Easy/Normal/Hard title and picks the reward popup zone.
    /// </summary>
    int clearTimeAttackPuzzleCount = 0;

    Tweener clockBounceTween;

    /// <summary>
    /// Starts at -1 so that the first update, at step 0, still counts as a change and sets up the
    /// gauge.
    /// </summary>
    int prevProgress = -1;

    /// <summary>
    /// Holds the infinitely looping blink sequences. They must be completed and removed before a
    /// new step starts one, or several segments would blink at once.
    /// </summary>
    List<Sequence> tweenGaugeList = new List<Sequence>();

    /// <summary>
    /// The 180 seconds here is only the initial length. OnEnterScene replaces it with the
    /// parameter's limitTime before any run begins.
    /// </summary>
    CBGenericTimer timer = CBGenericTimer.Create(180.0f);

    /// <summary>
    /// 게이지 업데이트
    /// </summary>
    private void Update()
    {
        // Called every frame, but it returns at once unless time-attack mode is active.
        UpdateProgressInTimeAttackMode();
    }

    /// <summary>
    /// 타임어택 모드에서의 게이지 진행도를 업데이트합니다.
    /// </summary>
    private void UpdateProgressInTimeAttackMode()
    {
        if (isTimeAttackMode == false)
        {
            return;
        }

        // The timer only advances through this call, so it advances only while time attack is
        // active.
        this.timer.Update();

        float progressRate = this.timer.Progress;

        // Converts progress into one of ten steps. For example, a progress of 0.37 gives
        // FloorToInt(3.7) = 3.
        int progressValue = Mathf.FloorToInt(progressRate * (float)10);
        // Only a rise in the step triggers a redraw, so a paused timer leaves the gauge as it is.
        // StartTimeAttack resets prevProgress so that a restarted run redraws from step 0.
        if (progressValue > this.prevProgress)
        {
            this.HandleOnChangedProgressValue(progressValue);

            this.prevProgress = progressValue;
        }
    }

    /// <summary>
    /// 이전 시퀀스들을 제거합니다.
    /// </summary>
    private void RemovePrevSequences()
    {
        // Walks backwards so that RemoveAt never shifts an item that has not been visited yet.
        // Each sequence is completed through HOTween before the list drops it.
        for (int iter = this.tweenGaugeList.Count - 1; iter >= 0; --iter)
        {
            HOTween.Complete(this.tweenGaugeList[iter]);
            this.tweenGaugeList.RemoveAt(iter);
        }
    }

    /// <summary>
    /// 진행도 값이 변경됐을 때의 처리를 수행합니다.
    /// </summary>
    private void HandleOnChangedProgressValue(int value)
    {
        this.RemovePrevSequences();

        for (int iter = 0, max = this.sprGaugeForegroundArray.Length; iter < max; ++iter)
        {
            // Example with value 3: segments 0 to 2 are hidden, segment 3 blinks, and segments 4
            // and up stay visible.
            if (iter > value)
            {
                this.sprGaugeForegroundArray[iter].gameObject.SetActive(true);
            }
            else if (iter < value)
            {
                this.sprGaugeForegroundArray[iter].gameObject.SetActive(false);
            }
            else
            {
                // Loops(-1) repeats without end. The sequence fades to transparent over 0.5 s and
                // back to white over the next 0.5 s, a one-second blink.
                var tweenSeq = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));

                tweenSeq.Insert
                (
                    0.0f,
                    HOTween.To
                    (
                        this.sprGaugeForegroundArray[iter], 
                        0.5f, 
                        new TweenParms().Prop("color", new Color(1, 1, 1, 0))
                    )
                );

                tweenSeq.Insert
                (
                    0.5f, 
                    HOTween.To
                    (
                        this.sprGaugeForegroundArray[iter],
                        0.5f,
                        new TweenParms().Prop("color", Color.white)
                    )
                );

                tweenSeq.Play();

                this.tweenGaugeList.Add(tweenSeq);
            }
        }

        // From step 7 onward, each step change also bounces the clock.
        if (value > 6)
        {
            this.objClock.Bounce(0.3f, 10, 1.0f);
        }
    }

    public GameObject objClock;

    /// <summary>
    /// In time attack the button is forced off once a video has been shown in the run, and no
    /// analytics are sent. In other modes each show or hide is logged to Firebase once its check
    /// has finished.
    /// </summary>
    void EnableAdsButton(bool enable)
    {
        if (isTimeAttackMode == true)
        {
            if (enable && this.videoWasShownInTimeAttack)
            {
                enable = false;
            }

            this.btnVideoAds.EnableButtonColor(enable);
        }
        else
        {
            if (enable == true)
            {
                this.btnVideoAds.EnableButtonColor(true);

                if (PriveLio.Platform.FinishedCheckFirebase)
                {
                    FirebaseAnalytics.LogEvent("ShowRewardButton"
                        , new Parameter("zone", "PlayScene"));
                }
            }
            else
            {
                this.btnVideoAds.EnableButtonColor(false);

                if (PriveLio.Platform.FinishedCheckFirebase)
                {
                    FirebaseAnalytics.LogEvent("HideRewardButton"
                        , new Parameter("zone", "PlayScene"));
                }
            }
        }
    }

    /// <summary>
    /// 광고 버튼 상태를 delay 이후에 반영
    /// </summary>
    /// <param name="delay"></param>
    public void CheckAdsAfterDelay(float delay = -1.0f)
    {
        // The button is disabled and its bounce stopped before anything else, so it stays off
        // during the delay.
        EnableAdsButton(false);
        KillBounceAnimation();

        if (delay < 0.0f)
        {
            CheckAds();
        }
        else
        {
            // Cancelling first means repeated calls leave only the most recent delayed check
            // pending.
            CancelInvoke("CheckAds");
            Invoke("CheckAds", delay);
        }
    }

    /// <summary>
    /// 광고 버튼 상태를 체크하여 반영합니다 TIME ATTACK SPECIFIC
    /// </summary>
    private void CheckAdsInTimeAttack()
    {
        // The button turns on only if an ad can be shown, the network is reachable, no video has
        // been shown this run and at least one puzzle of the run is cleared.
        bool flagOn = this.IsAvailableVideoAd();
        {
            flagOn = flagOn && Application.internetReachability != NetworkReachability.NotReachable;
            flagOn = flagOn && this.videoWasShownInTimeAttack == false;
            // This keeps the video unavailable until the first time-attack puzzle is solved.
            flagOn = flagOn && this.clearTimeAttackPuzzleCount > 0;
        }
        this.EnableAdsButton(flagOn);
        this.StartBounceAnimation(flagOn);
    }

    /// <summary>
    /// 광고 버튼 상태를 체크하여 반영
    /// </summary>
    void CheckAds()
    {
        if (isTimeAttackMode == true)
        {
            this.CheckAdsInTimeAttack();
            return;
        }

        // Play mode requires the three-minute throttle to have passed, an ad to be ready and a
        // network connection.
        bool flagOn = IsAvailableVideoAdTimes(VIDEO_REWARD_TYPE.PLAY);
        flagOn = flagOn && IsAvailableVideoAd();
        flagOn = flagOn && Application.internetReachability != NetworkReachability.NotReachable;

        EnableAdsButton(flagOn);
        StartBounceAnimation(flagOn);
        return;
    }

    /// <summary>
    /// Any mouse press stops the video button's bounce and snaps it back to its stored position.
    /// </summary>
    void OnMouseDown(Vector3 mousePosition)
    {
        KillBounceAnimation();
    }

    /// <summary>
    /// 이벤트 등록
    /// </summary>
    void OnEnable()
    {
        // OnDisable removes every handler added here, so the static Wallet and InputManager events
        // never keep calling a disabled handler.
        Wallet.itemChangedCallback += OnChangedItem;
        puzzleCtrl.onPuzzleClear   += OnClear;
        puzzleCtrl.onMouseCount    += OnMouseCount;
        InputManager.onMouseDown   += OnMouseDown;
    }

    /// <summary>
    /// 이벤트 제거
    /// </summary>
    void OnDisable()
    {
        Wallet.itemChangedCallback -= OnChangedItem;
        puzzleCtrl.onPuzzleClear   -= OnClear;
        puzzleCtrl.onMouseCount    -= OnMouseCount;
        InputManager.onMouseDown   -= OnMouseDown;
    }

    /// <summary>
    /// DataExchange를 진행합니다.
    /// </summary>
    public void DoDataExchange()
    {
    }

    /// <summary>
    /// 씬 진입
    /// </summary>
    public void OnEnterScene(object param)
    {
        // The cast throws if param is null or of another type.
        PlaySceneParameter parm = (PlaySceneParameter)param;

        this.timeAttackLevelList = parm.levelList;

        // Refreshes the hint counter. OnChangedItem ignores both arguments and reads the wallet
        // directly.
        OnChangedItem(null, 0);

        Director.Instance.bgmName = "bg_play";
        Director.Instance.BGMSetting(false);

        isDailyPuzzle = parm.isDaily;

        isTimeAttackMode = parm.isTimeAttack;

        // Key examples: daily plus time attack gives "DAILY_TIMEATTACK", and "_ROT" is appended
        // for rotate packages. A plain rotate level gives "NORMAL_ROT".
        string key = string.Empty;

        if (isDailyPuzzle == true)
        {
            key += "DAILY";
        }

        if (isTimeAttackMode == true)
        {
            if (key != string.Empty)
            {
                key += "_";
            }

            key += "TIMEATTACK";
        }

        if (key == string.Empty)
        {
            key = "NORMAL";
        }

        // The countdown is reset to limitTime in every mode. The run state is cleared here, before
        // the level loads.
        this.timer.ResetAndChangeValue(CBTimerParameter.CreateFloat(parm.limitTime));
        this.videoWasShownInTimeAttack = false;

        this.clearTimeAttackPuzzleCount = 0;

        if (DataContainer.Data.currentPackage.isRotateMode == true)
        {
            key += "_ROT";
            this.btnRotateTutorial.SetActive(true);
        }
        else
        {
            this.btnRotateTutorial.SetActive(false);
        }

        Director.currentMode = key;

        // With the clear count at 0 the title reads "Easy".
        if (isTimeAttackMode)
        {
            this.SetTimeAttackTitle();
            LoadLevel(false);
        }
        else
        {
            if (isDailyPuzzle == true)
            {
                title.text = string.Format("{0}", DataContainer.Data.currentPackage.display);
                title.Commit();
                LoadLevel(false);
            }
            else
            {
                // Level numbers are zero-based, so level num 0 is shown as "Level - 1".
                title.text = string.Format("Level - {0}"
                    , DataContainer.Data.currentLevel.num + 1
                    );
                title.Commit();

                // The clear position is requested only for a level that is already cleared and is
                // not being replayed.
                LoadLevel(DataContainer.Data.currentLevel.record.isClear 
                    && !DataContainer.Data.currentLevel.record.isReplaying
                );
            }
        }

        if (DataContainer.Data.currentPackage.isRotateMode 
            && DataContainer.Data.tutorialdata.record.isFirstRotate == true)
        {
            Scene.QueuePopup("RotateTutorialPopup");
        }

        if (this.posBeforeBounce.HasValue == false)
        {
            this.posBeforeBounce = this.btnVideoAds.transform.localPosition;
        }

        // This is called in every mode. Outside time attack it only hides the time-attack root and
        // resets the timer and gauge, then returns.
        this.StartTimeAttack(true);        
    }

    /// <summary>
    /// Clear counts 0, 1 and 2 map to Easy, Normal and Hard. Any other count keeps the "Time
    /// Attack!" label.
    /// </summary>
    private void SetTimeAttackTitle()
    {
        string label = "Time Attack!";

        switch (this.clearTimeAttackPuzzleCount)
        {
            case 0:
                label = "Easy";
                break;

            case 1:
                label = "Normal";
                break;

            case 2:
                label = "Hard";
                break;
        }

        this.title.text = label;
        this.title.Commit();
    }

    /// <summary>
    /// 타임어택을 시작합니다.
    /// </summary>
    private void StartTimeAttack(bool checkTutorial)
    {
        // The run count is reset again here because the retry path calls this method without going
        // through OnEnterScene.
        this.clearTimeAttackPuzzleCount = 0;

        this.objTimeAttackRoot.SetActive(isTimeAttackMode);

        this.timer.Reset();
        this.prevProgress = -1;
        this.RemovePrevSequences();

        if (isTimeAttackMode == false)
        {
            return;
        }

        // Starting is deferred into this action so that, on a player's first time attack, the
        // timer begins only after the tutorial popup closes.
        System.Action beginAction
            = () =>
            {
                timer.SetOnFinished(HandleOnEndTimeAttack).Begin();
            };

        // The clear count is 0 at this point, so the ad check turns the video button off for the
        // first puzzle.
        this.PrepareNextTimeAttackPuzzle();

        if (checkTutorial == false)
        {
            beginAction();
        }
        else
        {
            if (DataContainer.Data.tutorialdata.record.isFirstTimeAttack == false)
            {
                beginAction();
            }
            else
            {
                Scene.QueuePopup
                (
                    "TimeAttackTutorialPopup",
                    null,
                    (dummy) =>
                    {
                        beginAction();
                    }
                );
            }
        }
    }

    /// <summary>
    /// Reason codes for ProcessClearTimeAttack: 0 means a puzzle was cleared, 1 means the timer ran
    /// out, and 2 means the player chose to exit.
    /// </summary>
    private void HandleOnEndTimeAttack()
    {
        this.ProcessClearTimeAttack(reason: 1);
    }

    public void OnLeaveScene()
    {
        // The marker key pattern: the assert fails if a previous save never reached DeleteKey, and
        // the failure message is that save's label. The marker is saved before the work and
        // deleted only after it completes.
        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "PlayScenehandler.OnLeaveScene");
        PlayerPrefs.Save();

        DataContainer.Data.userdata.SaveContext();

        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        Director.Instance.bgmName = "bg_title";
        Director.Instance.BGMSetting(false);
    }

    /// <summary>
    /// 보상형 광고 보는 제한 리셋
    /// </summary>
    void ResetRewardLimit()
    {
        // 마지막 광고 시청 시간 리셋
        {
            // Setting this to "NONE" makes IsAvailableVideoAdTimes(PLAY) return true, so every
            // level load lifts the three-minute play throttle.
            string prefRewardTime = string.Format("{0}_VIDEOAD_REWARD_TIME"
                , VIDEO_REWARD_TYPE.PLAY.ToString()
                );

            PlayerPrefs.SetString(prefRewardTime, "NONE");
        }

        // 횟수 리셋
        {
            string prefRewardTimeGroup = string.Format("{0}_VIDEOAD_REWARD_TIME_G"
                , VIDEO_REWARD_TYPE.PLAY.ToString()
                );

            // The group key uses the "None" sentinel, and SetVideoAdsInfo writes and compares the
            // same spelling.
            string lastTime = PlayerPrefs.GetString(prefRewardTimeGroup, "None");

            if (lastTime != "None")
            {
                // 시간이 지났으면 횟수 리셋
                DateTime now = DateTime.Now;
                DateTime lastHour = DateTime.Parse(lastTime);

                // Example: a group started at 10:00 and checked at 11:05 gives 1.08 hours, so the
                // group time and PLAYSCENE_VIDEO_COUNT are cleared. DateTime.Parse reads the
                // string that DateTime.Now.ToString() wrote in SetVideoAdsInfo.
                if ((now - lastHour).TotalHours >= 1)
                {
                    PlayerPrefs.SetString(prefRewardTimeGroup, "None");
                    PlayerPrefs.SetInt("PLAYSCENE_VIDEO_COUNT", 0);
                }
            }               
        }
    }

    void InitMapInfo()
    {
        // Cells are 1.78 units wide and 1.78 × 0.866 ≈ 1.541 units tall, and the grid takes its
        // width and height from the current level.
        float cellSize = 1.78f;
        BlockCoordinate.coordinate.sizeX = cellSize;
        BlockCoordinate.coordinate.sizeY = cellSize * 0.866f;
        BlockCoordinate.coordinate.width = DataContainer.Data.currentLevel.width;
        BlockCoordinate.coordinate.height = DataContainer.Data.currentLevel.height;

        // The bottom buttons follow the banner's y position. The bottom panel takes the summed
        // parent and local y of bottomDown.
        float bannerPositionY = BlockBannerAnchor.GetBannerPositionY();
        btnBottom.transform.localPosition = new Vector3(
            btnBottom.transform.localPosition.x
          , bannerPositionY
          , btnBottom.transform.localPosition.z);
        
        bottom.transform.localPosition = new Vector3(
            bottom.transform.localPosition.x
            , bottomDown.transform.parent.localPosition.y + bottomDown.transform.localPosition.y
            , bottom.transform.localPosition.z);

        // The board is centred between topDown and bottomUp. Example: a top at 10 and a bottom of
        // -8 + 2 gives (10 - 8 + 2) / 2 = 2.
        float center_y = (topDown.transform.localPosition.y + bottomUp.transform.parent.localPosition.y + bottomUp.transform.localPosition.y) / 2;
        puzzleCtrl.transform.localPosition = new Vector3(puzzleCtrl.transform.localPosition.x
            , center_y
            , puzzleCtrl.transform.localPosition.z);
    }

    /// <summary>
    /// 레벨을 로딩합니다.
    /// </summary>
    void LoadLevel(bool isClearPosition)
    {
        // Reset on every load so the "every second reply" hint bounce counts from the new level.
        resetCount = 0;

        if (!isDailyPuzzle)
        {
            const int PAGE_UNIT = 20;
            Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
            PlayerPrefs.SetString("save_assert_key", "PlaySceneHandler.LoadLevel1");
            PlayerPrefs.Save();

            // Stores the level-list page for the level. With 20 levels per page, level num 45 is
            // on page 2.
            DataContainer.Data.currentPackage.record.page = DataContainer.Data.currentLevel.num / PAGE_UNIT;
            DataContainer.Data.currentPackage.SaveContext();

            PlayerPrefs.DeleteKey("save_assert_key");
            PlayerPrefs.Save();
        }

        // Grid sizes and layout are set from the current level before the controller loads it.
        InitMapInfo();

        DwattStart();

        // Hides the treasure overlay in case a previous animation left it showing.
        getHintRoot.SetActive(false);
        puzzleCtrl.LoadLevel(DataContainer.Data.currentLevel, false, isClearPosition, DataContainer.Data.currentPackage.isRotateMode);

        if (!isDailyPuzzle)
        {
            Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
            PlayerPrefs.SetString("save_assert_key", "PlaySceneHandler.LoadLevel2");
            PlayerPrefs.Save();

            // Records the package and level for quick resume. Daily puzzles are skipped.
            DataContainer.Data.options.record.quickPackageName = DataContainer.Data.currentPackage.name;
            DataContainer.Data.options.record.quickLevelIndex = DataContainer.Data.currentLevel.num;
            DataContainer.Data.options.SaveContext();

            DataContainer.Data.userdata.SaveContext();

            PlayerPrefs.DeleteKey("save_assert_key");
            PlayerPrefs.Save();
        }

        // The reset runs before CheckAds so that the cleared play timestamp lets the button turn
        // on for the new level.
        ResetRewardLimit();

        CheckAds();
        return;
    }

    #region CallbackFuncs

    void OnClickRotateTutorial()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.QueuePopup("RotateTutorialPopup");
    }

    int resetCount = 0;
    /// <summary>
    /// The reply counter bounces the hint icon on every second reply and then starts over.
    /// </summary>
    void OnClickReply()
    {
        puzzleCtrl.UseReply();

        ++resetCount;
        if (resetCount == 2)
        {
            HintTongTong();
            resetCount = 0;
        }
        DWATTHelper.logEvent("UseReply", DataContainer.Data.currentPackage.name, DataContainer.Data.currentLevel.num.ToString());
    }

    void OnClickSetting()
    {
        BMSoundHelper.Play("se_btnclick");

        // Paused while the settings popup is open and resumed in its close callback.
        timer.Pause();

        Scene.QueuePopup("SettingPopup", null, (object param) => {
            timer.Resume();
        });

        DWATTHelper.logEvent("UseSetting"
            , DataContainer.Data.currentPackage.name
            , DataContainer.Data.currentLevel.num.ToString() );
    }

    void OnClickHint()
    {
        BMSoundHelper.Play("se_usehint");

        int numHint = 0;
        numHint = Wallet.GetItemCount("hint");

        if (numHint > 0)
        {
            // A hint is spent and saved only when the controller reports that it applied one.
            bool isSucceed = puzzleCtrl.UseHint();
            if (isSucceed)
            {
                Wallet.Use("hint", 1);
                Wallet.Save();

                EconomyLog.SendEconomyLog(LOG_FROM.ON_PLAYING, LOG_TYPE.CONSUMPTION, "hint", 1);

                DWATTHelper.logEvent("UseHint", DataContainer.Data.currentPackage.name, DataContainer.Data.currentLevel.num.ToString());
            }
        }
        else
        {
            // With no hints the store opens and the timer pauses. OnCloseStorePopup later resumes
            // it or offers a video.
            timer.Pause();
            Scene.QueuePopup("StorePopup", null, OnCloseStorePopup);
        }
    }

    void OnClickVideoAds()
    {
        // The zone decides which reward the success callback gives and what bookkeeping it does
        // afterwards.
        string zone = "PlayScene";

        if (isTimeAttackMode == true)
        {
            zone = "TimeAttack";
            this.timer.Pause();
        }

        BMSoundHelper.Play("se_btnclick");
        DWATTHelper.logEvent("UseVideoAds", "Click", string.Empty);

        if (DataContainer.Data.tutorialdata.record.isFirstVideoAds == true)
        {
            Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
            PlayerPrefs.SetString("save_assert_key", "PlaySceneHandler.OnClickVideoAds");
            PlayerPrefs.Save();

            // The first-video flag is cleared and saved before the explanation popup shows, so the
            // popup appears only once.
            DataContainer.Data.tutorialdata.record.isFirstVideoAds = false;
            DataContainer.Data.tutorialdata.SaveContext();

            PlayerPrefs.DeleteKey("save_assert_key");
            PlayerPrefs.Save();

            VideoAdsPopupHandler.QueueVideoPopup(VideoAdsPopupHandler.ZONE.PLAY_SCENE, (object isOK) =>
            {
                if ((bool)isOK == true)
                {
                    ShowVideoAds(zone);
                }
                else
                {
                    // When the player declines, the timer resumes and the button is switched off
                    // until the next ad check.
                    this.timer.Resume();
                    EnableAdsButton(false);
                }
            });         
        }
        else
        {
            ShowVideoAds(zone);
        }
    }

    #endregion CallbackFuncs

    #region CallbackFuncs_Form_Top

    void OnClick_Form_Top_back()
    {
        BMSoundHelper.Play("se_btnclick");
        
        // In daily time attack the back button goes through exit handling, reason 2. Otherwise the
        // stage is ended as a failure and the scene goes to the daily intro or to the level list.
        if (isDailyPuzzle && isTimeAttackMode)
        {
            this.ProcessClearTimeAttack(2);            
        }
        else
        {
            DwattEnd(false);

            if (isDailyPuzzle == true)
            {
                IntroSceneHandler.isDaily = true;
                Scene.ChangeTo("IntroScene");
            }
            else
                Scene.ChangeTo("LevelScene");
        }
    }

    #endregion CallbackFuncs_Form_Top

    #region CallbackFuncs_Puzzle

    void OnClickLevelClear()
    {

    }

    void OnClickPackageClear()
    {

    }

    void OnClear(float playTime, int moveCount)
    {
        Debugger.Assert(playTime >= 0, "PlaySceneHandler playTime >= 0");
        Debugger.Assert(moveCount >= 0, "PlaySceneHandler moveCount >= 0");

        // Captured before record.isClear is set further down, so it reflects the state before this
        // clear.
        bool isFirstClear = !DataContainer.Data.currentLevel.record.isClear;

        DWATTHelper.logEvent("playTime", DataContainer.Data.currentPackage.name, DataContainer.Data.currentLevel.num.ToString(), ((int)playTime).ToString());
        DWATTHelper.logEvent("MoveCount", DataContainer.Data.currentPackage.name, DataContainer.Data.currentLevel.num.ToString(), moveCount.ToString());
        puzzleCtrl.ClearAnimation();

        if (isDailyPuzzle == true
            && isTimeAttackMode == false)
        {
            // A plain daily puzzle only opens the daily clear popup. It saves no level records and
            // unlocks nothing.
            StartCoroutine(coDailyClearPopupOpen(0.8f));
        }
        else if (isDailyPuzzle == true
            && isTimeAttackMode == true)
        {
            this.ProcessClearTimeAttack(reason: 0);
        }
        else
        {
            bool hasGiveHintAnim = false;
            // The treasure hint is given on the 20th, 40th and later levels outside "Novice", on
            // the first clear only, and never on the package's last level. Example: num 19 in a
            // 60-level package gives 20 % 20 == 0 and 20 != 60, so it qualifies.
            if (DataContainer.Data.currentPackage.name != "Novice"
                && (DataContainer.Data.currentLevel.num + 1) % 20 == 0
                && DataContainer.Data.currentLevel.record.isClear == false
                && (DataContainer.Data.currentLevel.num + 1) != DataContainer.Data.currentPackage.levels.Length)
            {
                int hintCount = 1;

                hasGiveHintAnim = true;
                // The treasure coroutine opens the clear popup itself when it finishes. Since the
                // last level is excluded from the treasure, a package clear cannot coincide with
                // it.
                StartCoroutine(coTresureAnimation(hintCount, isFirstClear));
            }

            // On a replay the replay flag is dropped and isClear is left untouched.
            if (DataContainer.Data.currentLevel.record.isReplaying == true)
            {
                DataContainer.Data.currentLevel.record.isReplaying = false;
            }
            else
            {
                DataContainer.Data.currentLevel.record.isClear = true;
            }

            // Only a lower value replaces the stored best time or move count.
            if (DataContainer.Data.currentLevel.record.playTime > playTime)
            {
                DataContainer.Data.currentLevel.record.playTime = playTime;
            }

            if (DataContainer.Data.currentLevel.record.moveCount > moveCount)
            {
                DataContainer.Data.currentLevel.record.moveCount = moveCount;
            }

            // If a next level exists in the package, it is unlocked and saved.
            if ((DataContainer.Data.currentLevel.num + 1) < DataContainer.Data.currentPackage.levels.Length)
            {
                Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                PlayerPrefs.SetString("save_assert_key", "PlaySceneHandler.OnClear1");
                PlayerPrefs.Save();

                DataContainer.Data.currentPackage.levels[DataContainer.Data.currentLevel.num + 1].record.locked = false;
                DataContainer.Data.currentPackage.levels[DataContainer.Data.currentLevel.num + 1].SaveContext();

                PlayerPrefs.DeleteKey("save_assert_key");
                PlayerPrefs.Save();
            }

            {
                Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                PlayerPrefs.SetString("save_assert_key", "PlaySceneHandler.OnClear2");
                PlayerPrefs.Save();

                DataContainer.Data.currentLevel.SaveContext();

                PlayerPrefs.DeleteKey("save_assert_key");
                PlayerPrefs.Save();
            }

            string unlockPackageNames = string.Empty;

            // Stars are counted after the current level's record has been updated, so this clear
            // is included.
            UnLockReporter.starCount = DataContainer.Data.StarCount();

            // 일감 잠금 해제 체크
            for (int i = 0; i < DataContainer.Data.packages.Length; i++)
            {
                // Only packages whose updateNumber is within the build's updateNumber are
                // considered. A locked package that meets UnLockReporter's condition is unlocked,
                // marked new and added to the comma-separated list.
                if (DataContainer.Data.packages[i].updateNumber <= PlannerBuild.Instance.updateNumber)
                {
                    if(DataContainer.Data.packages[i].record.isLocked == true && UnLockReporter.IsSatisfy(DataContainer.Data.packages[i]))
                    {
                        if (unlockPackageNames.Length > 0)
                            unlockPackageNames += ", ";

                        unlockPackageNames += DataContainer.Data.packages[i].display;

                        {
                            Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                            PlayerPrefs.SetString("save_assert_key", "PlaySceneHandler.OnClear3");
                            PlayerPrefs.Save();

                            DataContainer.Data.packages[i].record.isLocked = false;
                            DataContainer.Data.packages[i].record.isNewUnlock = true;
                            DataContainer.Data.packages[i].SaveContext();

                            PlayerPrefs.DeleteKey("save_assert_key");
                            PlayerPrefs.Save();
                        }
                    }
                }
            }
            
            // All packages unlocked by this clear are announced in a single overlay.
            if(unlockPackageNames.Length > 0)
            {
                object[] param =
                {
                    "Unlock",
                    unlockPackageNames,
                };

                OverlayQue.Add("QuestNoticeOverlay", param);
            }

            bool isPackageClear = false;
            // Package clear fires only on the package's last level and only the first time the
            // package is cleared.
            if (DataContainer.Data.currentLevel.num + 1 >= DataContainer.Data.currentPackage.levels.Length && !DataContainer.Data.currentPackage.record.isClear)
            {
                Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                PlayerPrefs.SetString("save_assert_key", "PlaySceneHandler.OnClear4");
                PlayerPrefs.Save();

                DataContainer.Data.currentPackage.record.isClear = true;
                DataContainer.Data.currentPackage.SaveContext();

                PlayerPrefs.DeleteKey("save_assert_key");
                PlayerPrefs.Save();

                QuestReporter.PackageClear();
                QuestReporter.Crown();

                isPackageClear = true;
            }

            // 회전모드 잠금 해제
            if (DataContainer.Data.userdata.record.isRotateLocked == true 
                && UnLockReporter.starCount >= Director.Instance.rotateUnlockCount)
            {
                {
                    // Rotate mode unlocks once the star count reaches the Director's
                    // rotateUnlockCount. The unlock is saved before its overlay is queued.
                    Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "PlaySceneHandler.OnClear5");
                    PlayerPrefs.Save();

                    DataContainer.Data.userdata.record.isRotateLocked = false;
                    DataContainer.Data.userdata.SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                }

                object[] param =
                {
                    "Unlock",
                    "Rotate Mode",
                };

                OverlayQue.Add("QuestNoticeOverlay", param);
            }

            // 데일리 퍼즐 잠금 해제
            if (DataContainer.Data.userdata.record.isDailyLocked == true
                && UnLockReporter.starCount >= Director.Instance.dailyUnlockCount)
            {
                {
                    // The daily puzzle mode unlocks the same way, against dailyUnlockCount.
                    Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
                    PlayerPrefs.SetString("save_assert_key", "PlaySceneHandler.OnClear6");
                    PlayerPrefs.Save();

                    DataContainer.Data.userdata.record.isDailyLocked = false;
                    DataContainer.Data.userdata.SaveContext();

                    PlayerPrefs.DeleteKey("save_assert_key");
                    PlayerPrefs.Save();
                }
                
                object[] param = 
                {
                    "Unlock",
                    "Daily puzzle",
                };

                OverlayQue.Add("QuestNoticeOverlay", param);
            }

            // When the treasure animation runs, it opens the clear popup itself, so it is skipped
            // here.
            if (hasGiveHintAnim == false)
            {
                StartCoroutine(coClearPopupOpen(isFirstClear, 0.8f, isPackageClear, unlockPackageNames));
            }
        }

        return;
    }

#endregion

    #region Member_ClearPopup

    void ProcessClearTimeAttack(int reason)
    {
        // The timer is paused first so the clock stops while popups are up. Each branch then
        // either resumes it or leaves the scene.
        this.timer.Pause();

        if (reason == 2)
        {
            // Exiting after at least one clear asks for confirmation: OK shows the reward and
            // leaves, and Cancel resumes the run. With no clears the scene is left at once.
            if (this.clearTimeAttackPuzzleCount > 0)
            {
                Scene.ShowPopup
                    (
                        "TimeAttackExitPopup",
                        null,
                        (param) =>
                        {
                            bool okPressed = (bool)param;

                            if (okPressed == true)
                            {
                                this.ShowRewardAndMoveIntroScene();
                            }
                            else
                            {
                                this.timer.Resume();
                            }
                        }
                    );
            }
            else // clearTimeAttackPuzzleCount == 0
            {
                this.MoveToIntroScene();
            }

            return;
        }

        if (reason == 1)
        {
            // On a timeout with no clears the player is offered a retry. On a timeout with clears
            // the player gets the reward for the count reached.
            if (this.clearTimeAttackPuzzleCount == 0) // TRY AGAIN
            {
                Scene.ShowPopup
                    (
                        "TimeAttackRetryPopup",
                        null,
                        (param) =>
                        {
                            bool okPressed = (bool)param;

                            if (okPressed == true)
                            {
                                // A retry restores the first pair of the run and reloads it.
                                DataContainer.Data.currentPackage = this.timeAttackLevelList[0].Item1;
                                DataContainer.Data.currentLevel = this.timeAttackLevelList[0].Item2;

                                LoadLevel(false);

                                // The retry restarts the count, timer and gauge, and skips the
                                // tutorial so the timer starts immediately.
                                this.StartTimeAttack(checkTutorial: false);
                            }
                            else
                            {
                                DailyClearPopupHandler.SaveClearStatus(true);
                                this.MoveToIntroScene();
                            }
                        }
                    );
            }
            else
            {
                this.ShowRewardAndMoveIntroScene();
            }

            return;
        }

        // Reached only for reason 0, a cleared puzzle.
        this.clearTimeAttackPuzzleCount += 1;

        // Have reached count limit
        if (this.clearTimeAttackPuzzleCount > this.timeAttackLevelList.Count - 1)
        {
            DailyClearPopupHandler.SaveClearStatus(true);
            Scene.ShowPopup(
                "DailyClearPopup",
                DailyClearPopupHandler.Zone.TIMEATTACK_3,
                (closeParam) =>
                {
                    this.DwattEnd(true);
                    MoveToIntroScene();
                }
            );
        }
        else // Reaching
        {
            var levelPair = this.timeAttackLevelList[this.clearTimeAttackPuzzleCount];

            DataContainer.Data.currentPackage = levelPair.Item1;
            DataContainer.Data.currentLevel = levelPair.Item2;

            // The clear count is now above 0, so this ad check may enable the video button.
            this.PrepareNextTimeAttackPuzzle();
            this.SetTimeAttackTitle();
            // The cleared puzzle's stage is ended as a success before LoadLevel starts the next
            // one through DwattStart.
            this.DwattEnd(true);

            LoadLevel(false);

            // Resumes the timer paused at the top of this method, so the remaining time carries
            // over to the next puzzle.
            this.timer.Resume();
        }
    }

    void ShowRewardAndMoveIntroScene()
    {
        // Clear counts 1, 2 and 3 map to the matching reward zone. Any other count falls back to
        // TIMEATTACK_1.
        DailyClearPopupHandler.Zone zone = DailyClearPopupHandler.Zone.TIMEATTACK_1;
        switch (this.clearTimeAttackPuzzleCount)
        {
            case 1:
                zone = DailyClearPopupHandler.Zone.TIMEATTACK_1;
                break;

            case 2:
                zone = DailyClearPopupHandler.Zone.TIMEATTACK_2;
                break;

            case 3:
                zone = DailyClearPopupHandler.Zone.TIMEATTACK_3;
                break;
        }

        DailyClearPopupHandler.SaveClearStatus(true);
        Scene.ShowPopup
            (
                "DailyClearPopup",
                zone,
                (closeParam) =>
                {
                    MoveToIntroScene();
                }
            );
    }

    private void PrepareNextTimeAttackPuzzle()
    {
        this.CheckAdsInTimeAttack();
    }

    void MoveToIntroScene()
    {
        // A quality event is always logged here. The stage end event goes out only if a stage is
        // still marked in progress.
        DwattEnd(false);

        IntroSceneHandler.isDaily = true;
        Scene.ChangeTo("IntroScene");
    }

    IEnumerator coDailyClearPopupOpen(float time)
    {
        Debugger.Assert(time >= 0, "PlaySceneHandler time >= 0");

        // The popup waits for the given delay, 0.8 s from OnClear, before it is queued.
        yield return new WaitForSeconds(time);

        Scene.QueuePopup("DailyClearPopup", DailyClearPopupHandler.Zone.NORMAL, (object isOK) =>
        {
            // Closing ends the stage as a success. OnCloseClearPopup then returns to the daily
            // intro, because this path is daily-only.
            DwattEnd(true);
            OnCloseClearPopup();
        });
    }    

    /// <summary>
    /// 보물상자가 지나간 후 ClearPopup 띄우기
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator coClearPopupOpen(bool isFirstClear, float time, bool isPackageClear, string _firstUnlockPackageNames = null)
    {
        Debugger.Assert(time >= 0, "PlaySceneHandler time >= 0");

        // The delay lets the controller's clear animation play before the popup opens.
        yield return new WaitForSeconds(time);

        QuestReporter.Time();
        QuestReporter.Turn();
        QuestReporter.Clear();

        FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_PACKAGE, DataContainer.Data.currentPackage);
        FacebookSync.RequestMessage(SYNC_KIND.SYNC_SAVE_PACKAGE, DataContainer.Data.currentPackage);

        // The package clear popup receives the newly unlocked package names. Closing with "Ok"
        // goes to the package scene with the rotate flag, and any other message reloads the
        // current level. Non-Novice packages also get a video offer when an ad is ready.
        if(isPackageClear == true)
        {
            Scene.QueuePopup("PackageClearPopup", _firstUnlockPackageNames, (object isOk) =>
            {
                DwattEnd(true);

                if (isOk != null && (bool)isOk == true)
                {
                    if (DataContainer.Data.currentPackage.name != "Novice" && IsAvailableVideoAd())
                    {
                        VideoAdsPopupHandler.QueueVideoPopup(VideoAdsPopupHandler.ZONE.EPISODE_CLEAR, (object isOK) =>
                        {
                            if ((bool)isOK == true)
                            {
                                ShowVideoAds("PackageClearPopup");
                            }
                        });
                    }

                    if (PackageClearPopupHandler.closeMessage == "Ok")
                    {
                        if (DataContainer.Data.currentPackage.isRotateMode)
                            Scene.ChangeTo("PackageScene", true);
                        else
                            Scene.ChangeTo("PackageScene", false);
                    }
                    else
                        LoadLevel(false);
                }
            });
        }
        else
        {
            // OnCloseClearPopup runs only when the popup returns true. A null result or false does
            // nothing.
            Scene.QueuePopup("ClearPopup", isFirstClear, (object isOk) =>
            {
                DwattEnd(true);

                if (isOk != null && (bool)isOk == true)
                    OnCloseClearPopup();
            });
        }

        //=========================================================================
        // 레벨 50 클리어 시 1회 DataSync Facebook 연동 팝업
        if (Director.IsValidDataSyncPopup()
            && PlayerPrefs.HasKey("DATASYNC_FB_USERID") == false
            && DataContainer.Data.currentLevel.num + 1 >= 50)
        {
            // Queued when the cleared level is the 50th or later (num 49 and up), when no
            // DATASYNC_FB_USERID key is stored, and when the Director allows it.
            Scene.QueuePopup("DataSyncConnectPopup");
        }
        //=========================================================================
    }

    void OnCloseClearPopup()
    {
        if (isDailyPuzzle == true)
        {
            IntroSceneHandler.isDaily = true;
            Scene.ChangeTo("IntroScene");
        }
        else
        {
            // 리뷰 팝업 체크
            if(Director.isShowReviewPopup == false
                && DataContainer.Data.tutorialdata.record.isOpendReview == false
                && DataContainer.Data.tutorialdata.record.isOpendReviewMail == false 
                && DataContainer.Data.currentPackage.name != "Novice"
                && (DataContainer.Data.currentLevel.num + 1) % 20 == 0
                && DataContainer.Data.currentLevel.num > 35
                && (DataContainer.Data.currentLevel.num + 1) < DataContainer.Data.currentPackage.levels.Length
                && Director.IsValidReviewPopup())
            {
                // Example: num 39 gives 40 % 20 == 0 and 39 > 35, so it qualifies if the package
                // has more than 40 levels. Setting the Director flag stops later clears from
                // queuing the popup while the flag is set.
                Director.isShowReviewPopup = true;
                Scene.QueuePopup("ReviewPopup");
            }

            // "Next" on the package's last level returns to the level list. Otherwise it advances
            // currentLevel, retitles the screen and loads the new level.
            if (ClearPopupHandler.closeMessage == "Next")
            {
                if (DataContainer.Data.currentLevel.num >= DataContainer.Data.currentPackage.levels.Length - 1)
                {
                    DwattEnd(false);
                    Scene.ChangeTo("LevelScene");
                }
                else
                {
                    DataContainer.Data.currentLevel = DataContainer.Data.currentPackage.levels[DataContainer.Data.currentLevel.num + 1];
                    title.text = string.Format("Level - {0}"
                        , DataContainer.Data.currentLevel.num + 1
                        );
                    title.Commit();
                    LoadLevel(DataContainer.Data.currentLevel.record.isClear
                        && !DataContainer.Data.currentLevel.record.isReplaying
                    );
                }
            }
            else if (ClearPopupHandler.closeMessage == "Replay")
            {
                // A replay reloads the same level without the clear position.
                LoadLevel(false);
            }
        }
    }
#endregion

#region Member_Tresure

    IEnumerator coTresureAnimation(int hintCount, bool isFirstClear)
    {
        Debugger.Assert(hintCount >= 0, "PlaySceneHandler hintCount >= 0");

        // A count of 1 or less reads "hint", and anything higher reads "hints".
        string hintString = hintCount <= 1 ? "hint" : "hints";
        getBgText.text = string.Format("You got {0} {1}!", hintCount, hintString);
        getBgText.Commit();
        getHintCount.text = "" + hintCount;
        getHintCount.Commit();
        getHintRoot.SetActive(true);
        getBox.gameObject.SetActive(true);
        getHint.gameObject.SetActive(false);
        getBgText2.gameObject.transform.localScale = Vector3.one;
        getBgText.gameObject.transform.localScale = Vector3.zero;
        // The item starts above the view (y 15) and the background below it (y -15). Both slide to
        // their resting positions.
        getItem.transform.localPosition = new Vector3(4, 15, -1);
        getBg.transform.localPosition = new Vector3(0, -15, 0);
        getItem.transform.localScale = Vector3.one;

        HOTween.To(getBg.transform, 0.3f, 
            new TweenParms().Prop("localPosition", Vector3.zero)
                            .Ease(EaseType.EaseOutBack)
            );
            
        yield return new WaitForSeconds(0.2f);

        HOTween.To(getItem.transform, 0.3f, 
            new TweenParms().Prop("localPosition", new Vector3(4, 0, -1))
                            .Ease(EaseType.EaseOutBack)
            );

        yield return new WaitForSeconds(0.3f);

        Sequence seq = new Sequence();

        // The bounce and the rotation shake run in parallel from time 0.
        seq.Insert(0f, getBox.gameObject.Bounce(0.2f, 2, 0.2f));
        seq.Insert(0f, getBox.gameObject.ShakeRot(1f, 7));

        getBox.transform.localRotation = Quaternion.identity;
        seq.Play();

        yield return new WaitForSeconds(0.4f);

        HOTween.To(getBox.transform, 0.2f, new TweenParms().Prop("localScale",
            new Vector3(1.2f, 1.2f, 1.2f)).Ease(EaseType.EaseInBack)
            );

        yield return new WaitForSeconds(0.1f);

        // A fresh particle object is spawned under particleRoot for each reward.
        GameObject particleObj = GameObject.Instantiate(particle);
        particleObj.transform.parent = particleRoot.gameObject.transform;
        particleObj.transform.localPosition = Vector3.zero;
        particleObj.GetComponent<ParticleEmitter>().emit = true;

        BMSoundHelper.Play("se_gethint");

        HOTween.To(getBgText2.gameObject.transform, 0.1f, new TweenParms().Prop("localScale", Vector3.zero));

        yield return new WaitForSeconds(0.1f);

        getBox.gameObject.SetActive(false);
        getHint.gameObject.SetActive(true);

        HOTween.To(getBgText.gameObject.transform, 0.3f,
            new TweenParms().Prop("localScale", Vector3.one)
                            .Ease(EaseType.EaseOutBack)
            );

        yield return new WaitForSeconds(0.5f);

        Vector3 toVec = hintPosition.transform.position;
        // The item flies to the hint counter but keeps its own z, so its draw depth does not
        // change.
        toVec.z = getItem.transform.position.z;
        HOTween.To(getItem.transform, 0.3f, 
            new TweenParms().Prop("position", toVec)
                            .Ease(EaseType.EaseInBack)
            );

        HOTween.To(getItem.transform, 0.3f, 
            new TweenParms().Prop("localScale", Vector3.one * 0.7f)
            );

        yield return new WaitForSeconds(0.2f);

        HOTween.To(getBg.transform, 0.3f,
            new TweenParms().Prop("localPosition", new Vector3(0, 15, 0))
                            .Ease(EaseType.EaseInBack)
            );

        yield return new WaitForSeconds(0.2f);

        BMSoundHelper.Play("se_hintin");
        crossParticle.Play();

        yield return new WaitForSeconds(0.1f);

        getHintRoot.SetActive(false);

        // The hints are added to the wallet only after the animation reaches the counter, then
        // saved and logged.
        Wallet.Gain("hint", hintCount, "clear");
        Wallet.Save();

        EconomyLog.SendEconomyLog(LOG_FROM.STAGE_CLEAR, LOG_TYPE.SUPPLY, "hint", hintCount);

        yield return new WaitForSeconds(0.8f);

        // Opens the normal clear popup with no delay. Package clear is false because the treasure
        // never fires on a package's last level.
        StartCoroutine(coClearPopupOpen(isFirstClear, 0.0f, false));
    }
    #endregion

    void OnMouseCount(int moveCount)
    {
        Debugger.Assert(moveCount >= 0, "PlaySceneHandler moveCount >= 0");
                                
        // The hint icon bounces every blockcount × 4 moves. With blockcount 5 that is moves 20, 40
        // and so on, and a count of 0 never triggers it.
        if (moveCount != 0 && (moveCount % (DataContainer.Data.currentLevel.blockcount * 4) == 0))
        {
            HintTongTong();
        }
    }

    void HintTongTong()
    {
        hintPosition.gameObject.Bounce(1.0f, 2, 1.0f);
    }

#region VideoAds
    /// <summary>
    /// Runs when the reward popup closes: the time-attack timer resumes and the button is
    /// re-checked after one second.
    /// </summary>
    void ShowVideoAdsBtnAfterShowVideoAds(object dummy)
    {
        if (isTimeAttackMode == true)
        {
            this.timer.Resume();
        }

        CheckAdsAfterDelay(1.0f);
    }

    void ShowVideoAds(string zone)
    {
        // The timer is paused for the ad and resumed on every path that returns without showing
        // one.
        if (isTimeAttackMode == true)
        {
            this.timer.Pause();
        }

        EnableAdsButton(false);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Scene.ShowPopup("ConnectFailPopup", null, null);
            
            if (isTimeAttackMode == true)
            {
                this.timer.Resume();
            }

            return;
        }

        if (IsAvailableVideoAd() == false)
        {
            if (isTimeAttackMode == true)
            {
                this.timer.Resume();
            }

            return;
        }
        
        Platform.SetRecoverPoint("videoad");

        isVideoAdsQuit = true;

        PriveLio.Context.AdManager.ShowVideo(zone, (bool success) =>
        {
            // The ad result is queued onto MainThreadKeeper, and the success or failure handling
            // runs from that queue.
            MainThreadKeeper.AddQueue(() =>
            {
                if (success)
                {
                    ShowVideoSuccessCallback(zone);
                }
                else
                {
                    // On failure the button is re-checked after one second and the time-attack
                    // timer resumes.
                    CheckAdsAfterDelay(1.0f);

                    if (isTimeAttackMode == true)
                    {
                        this.timer.Resume();
                    }
                }
            });
       });
    }

    void ShowVideoSuccessCallback(string zone)
    {
        GiveHintPopupHandler.KIND kind;

        // Only the "PackageClearPopup" zone gets VIDEOAD_HINT2. Every other zone gets
        // VIDEOAD_HINT1.
        if (zone == "TimeAttack")
        {
            kind = GiveHintPopupHandler.KIND.VIDEOAD_HINT1;
        }
        else if (zone == "PackageClearPopup")
        {
            kind = GiveHintPopupHandler.KIND.VIDEOAD_HINT2;
        }
        else
        {
            kind = GiveHintPopupHandler.KIND.VIDEOAD_HINT1;
        }

        EnableAdsButton(false);
        KillBounceAnimation();
        DWATTHelper.logEvent("UseVideoAds", "Complete", string.Empty);

        // Only the "PlayScene" zone starts the three-minute throttle. "TimeAttack" uses up the
        // run's single video. Store and package-clear videos record neither.
        if (zone == "PlayScene")
        {
            SetVideoAdsInfo(VIDEO_REWARD_TYPE.PLAY);
        }
        else if (zone == "TimeAttack")
        {
            this.videoWasShownInTimeAttack = true;
        }

        Scene.ShowPopup("GiveHintPopup", kind, (obj) =>
        {
            ShowVideoAdsBtnAfterShowVideoAds(obj);
        });

        return;
    }

    Tweener bounceAnimation = null;

    void StartBounceAnimation(bool bounce)
    {
        // Any running bounce is always stopped and the button put back first, so a false argument
        // simply leaves it still.
        KillBounceAnimation();

        if (!bounce)
            return;

        // Keeps the returned tweener so that KillBounceAnimation can stop it later.
        bounceAnimation = btnVideoAds.gameObject.Bounce(0.7f, 5, 2.0f);
    }

    void KillBounceAnimation()
    {
        if (bounceAnimation != null)
        {
            bounceAnimation.Kill();
            bounceAnimation = null;
        }
        
        // Has no value until OnEnterScene has captured the position.
        if(this.posBeforeBounce.HasValue)
        {
            this.btnVideoAds.transform.localPosition = this.posBeforeBounce.Value;
        }
    }

    void OnCloseStorePopup(object obj)
    {
        // A video is offered only when the player holds fewer than 3 hints. Otherwise, or when the
        // offer is declined, the timer resumes.
        if (IsAvailableVideoAdTimes(VIDEO_REWARD_TYPE.STORE) == false)
        {
            this.timer.Resume();
        }
        else
        {
            VideoAdsPopupHandler.ShowVideoPopup(VideoAdsPopupHandler.ZONE.STORE_POPUP, (object isOK) =>
            {
                if ((bool)isOK == true)
                {
                    ShowVideoAds("StorePopup");
                }
                else
                {
                    this.timer.Resume();
                }
            });
        }
    }

    bool IsAvailableVideoAd()
    {
        // Reports whether the ad manager can show a video right now.
        return PriveLio.Context.AdManager.IsPossibleToShowVideo();
    }

    public static bool IsAvailableVideoAdTimes(VIDEO_REWARD_TYPE type)
    {
        if (type == VIDEO_REWARD_TYPE.PLAY)
        {
            // 마지막 시청 시간 체크
            {
                string prefRewardTime = string.Format("{0}_VIDEOAD_REWARD_TIME"
                    , type.ToString()
                    );

                string lastTime = PlayerPrefs.GetString(prefRewardTime, "NONE");

                // A "NONE" or missing timestamp means no throttle is active.
                if (lastTime.Equals("NONE") == true) // first time
                {
                    return true;
                }

                // Example: a last view at 12:00 checked at 12:02 is 2 minutes, so the method
                // returns false. At 12:04 it is past 3 minutes and returns true.
                double term = (DateTime.Now - DateTime.Parse(lastTime)).TotalMinutes;
                if (term > 3)
                {
                    return true;
                }                
            }
        }

        //STORE
        else
        {
            int hintCount = 0;

            hintCount = Wallet.GetItemCount("hint");

            // The store reward is allowed while the wallet holds fewer than 3 hints.
            if (hintCount < 3)
            {
                return true;
            }
        }

        return false;
    }

    public static void SetVideoAdsInfo(VIDEO_REWARD_TYPE type)
    {
        string prefRewardTime = string.Format("{0}_VIDEOAD_REWARD_TIME"
            , type.ToString()
            );
        string prefReward_G = string.Format("{0}_VIDEOAD_REWARD_TIME_G"
            , type.ToString()
            );

        // The same culture-formatted string is written to both keys, and DateTime.Parse reads it
        // back later.
        string now = DateTime.Now.ToString();

        PlayerPrefs.SetString(prefRewardTime, now);

        string lastTime = PlayerPrefs.GetString(prefReward_G, "None");

        // The group start time is written only when no group is open, so the hourly window counts
        // from the first video in it.
        if (lastTime == "None")
        {
            PlayerPrefs.SetString(prefReward_G, now);            
        }

        int count = PlayerPrefs.GetInt("PLAYSCENE_VIDEO_COUNT", 0);
        // PLAYSCENE_VIDEO_COUNT is incremented for every recorded play video and cleared by
        // ResetRewardLimit once the hour has passed.
        PlayerPrefs.SetInt("PLAYSCENE_VIDEO_COUNT", count + 1);
        PlayerPrefs.Save();
    }
    #endregion

    void OnChangedItem(InventoryItem item, int count)
    {
        int hintCount = 0;

        hintCount = Wallet.GetItemCount("hint");

        // Zero hints show "+". Example: 12 hints give "12", length 2, so the background is 56 + 16
        // = 72 wide and 56 tall.
        hintCountText.text = hintCount == 0 ? "+" : "" + hintCount;

        if (hintCountText.text.Length > 1)
            hintCountBg.dimensions = new Vector2(56 + (hintCountText.text.Length - 1) * 16, 56);
        else
            hintCountBg.dimensions = new Vector2(56, 56);
    }

    void OnEscape()
    {
        // Uses the same routing as the back button, except that outside daily time attack a
        // confirmation popup is shown first.
        if (this.isDailyPuzzle == true && isTimeAttackMode == true)
        {
            this.ProcessClearTimeAttack(reason: 2);
        }
        else
        {
            this.ShowExitPopup();
        }
    }

    void ShowExitPopup()
    {
        Scene.QueuePopup("PlayExitPopup", null, (object isOk) => {
            // A null or false result keeps the player in the level.
            if (isOk != null && (bool)isOk == true) {
                DwattEnd(false);

                if (isDailyPuzzle == true)
                {
                    IntroSceneHandler.isDaily = true;
                }

                Scene.ChangeTo("IntroScene");
            }
        });

        isVideoAdsQuit = false;
    }

    void DwattStart()
    {
        // Stage tracking is skipped in the editor and in non-deploy builds.
        if (DefineHelper.IsEditor || DefineHelper.IsDeploy == false)
            return;

        // Closes a stage that was left open as a failure before starting the new one.
        if (isProgressLevel == true)
            DwattEnd(false);

        string stageString = string.Empty;

        if (isTimeAttackMode == true)
        {
            // Time-attack stages use the zero-based level number and a fixed pack segment.
            stageString = string.Format("001_TIMEATTACK/000_FirstPack/{0}@{1}"
                , DataContainer.Data.currentLevel.num
                , DataContainer.Data.currentLevel.author
            );

            this.authorInfo = stageString;
        }
        else
        {
            // Example: pack index 2, package "P", level num 4, author "A" gives
            // "000_NORMAL/002_P/5@A".
            stageString = string.Format("000_NORMAL/{0}_{1}/{2}@{3}"
                , GetPackIdx().ToString("D3")
                , DataContainer.Data.currentPackage.name
                , (DataContainer.Data.currentLevel.num + 1)
                , DataContainer.Data.currentLevel.author
            );


            this.authorInfo = stageString;
        }        

        DWATTHelper.startStageEvent(stageString);

        if (PriveLio.Platform.FinishedCheckFirebase)
        {
            FirebaseAnalytics.LogEvent("StartStage"
                , new Parameter("stageName", stageString));
        }   
             
        isProgressLevel = true;
    }

    /// <summary>
    /// Compares by reference. An unmatched package returns 0, the same as the first package.
    /// </summary>
    int GetPackIdx()
    {
        for (int i = 0; i < DataContainer.Data.packages.Length; i++)
        {
            if (DataContainer.Data.packages[i] == DataContainer.Data.currentPackage)
                return i;           
        }

        return 0;
    }

    /// <summary>
    /// 스택된 레벨 인덱스
    /// 00_NORMAL에 쌓인 레벨인덱스.
    /// </summary>
    /// <returns></returns>
    int GetStackedLevelIdx()
    {
        // Example: with earlier packages of 60 and 80 levels and level num 4 in the third package,
        // the result is 60 + 80 + 5 = 145.
        int packIdx = GetPackIdx();
        int lvIdx = DataContainer.Data.currentLevel.num;
        int levelAccumulationIdx = 0;

        for (int i = 0; i < packIdx; i++)        
            levelAccumulationIdx += DataContainer.Data.packages[i].levels.Length;        

        return levelAccumulationIdx + lvIdx + 1;
    }

    /// <summary>
    /// Holds the stage string last built by DwattStart. DwattEnd reuses it as the label of its
    /// quality event.
    /// </summary>
    string authorInfo;

    void DwattEnd(bool isSuccess)
    {    
        float value = 0.0f;

        int stageIdx = GetStackedLevelIdx();

        if (isSuccess)
        {
            // Success score: moves divided by minimum moves. A ratio of 1 or less is logged as it
            // is. Example: 12 moves with a minimum of 8 gives 1.5, × 3 = 4.5, truncated to 4.
            value = (float)puzzleCtrl.MoveCount / (float)puzzleCtrl.GetMinMoves;
            if (value <= 1.0f)
            {
                // 최소 턴
            }
            else
            {
                value *= 3.0f;
                value = Mathf.Max(1.0f, value);         // at least 1
                value = Mathf.Min(value, 99.0f);        // at most 99
                value = (int)value;
            }

            DWATTHelper.logEvent("LevelQuality", authorInfo, 1, value, DataContainer.Data.currentPackage.name);
        }
        else
        {
            // Failure score: example ratio 1.5 gives -(99 - 30) = -69. The result is clamped
            // between -99 and -1, so a ratio of 4.9 or more logs -1.
            value = -(99.0f - ((float)puzzleCtrl.MoveCount / (float)puzzleCtrl.GetMinMoves * 20.0f));
            value = Mathf.Max(-99.0f, value);           // at most -99
            value = Mathf.Min(value, -1.0f);            // at least -1
            value = (int)value;
            DWATTHelper.logEvent("LevelQuality", authorInfo, 0, value, DataContainer.Data.currentPackage.name);
        }


        // The quality event is always logged. The stage end events follow the same build gate as
        // DwattStart and are sent once per started stage.
        if (DefineHelper.IsEditor || DefineHelper.IsDeploy == false)
            return;

        if (isProgressLevel == false) 
            return;

        isProgressLevel = false;

        if (isSuccess) {
            DWATTHelper.endStageEvent(true, 0, 0.0f);
        }
        else {
            DWATTHelper.endStageEvent(false, -1, 0.0f);
        }

        if (PriveLio.Platform.FinishedCheckFirebase)
        {
            FirebaseAnalytics.LogEvent("EndStage",
                new Parameter("stageName", Profile.LastStageName),
                new Parameter("isSuccess", isSuccess.ToString()));
        }
        
    }

    void Start()
    {
        // Checks the retention event each time the play scene starts.
        RetentionEventToFirebase();
    }

    private void RetentionEventToFirebase()
    {
        DateTime now = DateTime.UtcNow;
        TimeSpan ts;

        // Days since install, measured in UTC. Example: installed 50 hours ago gives Days = 2.
        ts = now - Profile.InstallTime.ToUniversalTime();

        List<int> daylist = new List<int>();
        daylist.Add(2); // d2 : 2
        daylist.Add(3); // d3 : 3

        // Only day 2 and day 3 fire, each once, guarded by the FB_D2 and FB_D3 PlayerPrefs flags.
        if (daylist.Contains(ts.Days)
            && PlayerPrefs.GetInt(string.Format("FB_D{0}", ts.Days), 0) == 0)
        {
            PlayerPrefs.SetInt(string.Format("FB_D{0}", ts.Days), 1);
            FirebaseEvent.FireOnLogEvent(string.Format("fb_d{0}", ts.Days));
        }
    }

    private void HandleOnClickTimeAttackTutorialButton()
    {
        // The timer is paused only in time attack, but the close callback resumes it
        // unconditionally.
        if (isTimeAttackMode == true)
        {
            this.timer.Pause();
        }

        Scene.QueuePopup
        (
            "TimeAttackTutorialPopup",
            null,
            (param) =>
            {
                this.timer.Resume();
            }
        );
    }
}
