using System.Globalization;
using System.Linq;
using System.Reflection;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>First-start consent, the settings and theme popups, and the title screen's small popups and buttons.</summary>
public class SettingsTests
{
    static Data.Root Data
    {
        get { return DataContainer<Data.Root>.Data; }
    }

    static SettingPopupHandler Settings
    {
        get { return Game.Find<SettingPopupHandler>("SettingPopup"); }
    }

    static void OpenSettings()
    {
        Game.Do("tap IntroScene OnClickSetting");
        Game.Wait(1);
        Assert.Equal("SettingPopup", Game.CurrentPopup);
    }

    static bool QuestCleared(string method)
    {
        return Data.quests.First(q => q.successmethod == method).record.isClear;
    }

    /// <summary>The title with the push messages of earlier games in this process forgotten (a new process has none).</summary>
    static void ToTitleWithoutOldPushes()
    {
        Director.pushMessages.Clear();
        Game.ToTitle();
    }

    /// <summary>Leaves the title for the packages and comes back, as the game shows the push gifts on entering the title.</summary>
    static void BackToTitle()
    {
        Game.Do("tap IntroScene OnClickPlay");
        Game.Wait(2);
        Game.Do("back");
        Game.Wait(2);
        Assert.Equal("IntroScene", Game.CurrentScene);
    }

    #region Consent

    [Fact]
    public void ConsentIsRefusedWithoutTheToggleAcceptedWithItAndSkippedOnTheNextStart()
    {
        Game.Start(agreed: false);
        Game.Wait(1);
        Game.Do("tap ConsentWorld OnClickStartPlayingButton");
        Game.Wait(3);
        Assert.Null(Game.CurrentScene);
        Assert.False(Platform.IsTOSAgreed);
        Assert.True(Scene.IsLocked);

        foreach (var (link, url) in new[] { ("OnClickTermsOfSercvicesLink", "terms"), ("OnClickPrivacyPolicyLink", "privacy"),
            ("OnClickAdvertisingNetworksAndTheirPartnersLink", "partners") })
        {
            Game.Do("tap ConsentWorld " + link);
            Assert.Equal("https://privelio.example/" + url, Application.lastOpenedURL);
        }

        Game.Do("tap termsOfServiceToggle OnPointerClick", "tap ConsentWorld OnClickStartPlayingButton");
        Game.Wait(4);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.True(Platform.IsTOSAgreed);

        Game.Start(restart: true, agreed: false);
        Assert.Null(GameObject.Find("ConsentWorld(Clone)"));
        Game.Wait(3);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APhoneHeldLandscapeEitherWayGetsTheLandscapeConsentLayout()
    {
        Screen.orientation = ScreenOrientation.LandscapeRight;
        try
        {
            Game.Start(agreed: false);
            Game.Wait(1);
            Assert.Equal(new Vector2(1136, 640), BMConsent.Instance.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution);
        }
        finally
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
    }

    [Fact]
    public void TheToggleTurnedOnAndOffAgainStillRefuses()
    {
        Game.Start(agreed: false);
        Game.Wait(1);
        Game.Do("tap termsOfServiceToggle OnPointerClick", "tap termsOfServiceToggle OnPointerClick",
            "tap ConsentWorld OnClickStartPlayingButton");
        Game.Wait(3);
        Assert.Null(Game.CurrentScene);
        Assert.False(Platform.IsTOSAgreed);
    }

    /// <summary>A first start on a phone set to culture (this thread's, as LANG sets the Player's): the consent screen
    /// shown, then the taps given, then the title.</summary>
    static void FirstStartOnAPhoneIn(string culture, string screen, params string[] taps)
    {
        CultureInfo machine = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        try
        {
            Game.Start(agreed: false);
            Game.Wait(1);
            Assert.NotNull(GameObject.Find(screen + "(Clone)"));
            Assert.Null(GameObject.Find("ConsentWorld(Clone)"));
            Game.Do(taps);
            Game.Wait(4);
        }
        finally
        {
            CultureInfo.CurrentCulture = machine;
        }
    }

    [Fact]
    public void AKoreanPhoneGetsTheKoreanConsentWhichNeedsBothToggles()
    {
        FirstStartOnAPhoneIn("ko-KR", "ConsentKR_Portrait", "tap termsOfServiceToggle OnPointerClick",
            "tap ConsentKR_Portrait OnClickStartPlayingButton");
        Assert.Null(Game.CurrentScene);
        Assert.False(Platform.IsTOSAgreed);

        Game.Do("tap protectionPolicyToggle OnPointerClick", "tap ConsentKR_Portrait OnClickStartPlayingButton");
        Game.Wait(4);
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.True(Platform.IsTOSAgreed);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AGermanPhoneGetsTheEUConsentWithTheTargetedAdsToggle()
    {
        FirstStartOnAPhoneIn("de-DE", "ConsentEU_Portrait", "tap termsOfServiceToggle OnPointerClick",
            "tap targetingAdsToggle OnPointerClick", "tap ConsentEU_Portrait OnClickStartPlayingButton");
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.True(Platform.IsTOSAgreed);
        Assert.True(Platform.IsTargetingAdsAgreed);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TargetedAdsAreOptedInAndOutFromTheSettingsAndTheDialogShowsTheSavedChoice()
    {
        Game.ToTitle();
        OpenSettings();
        Game.Do("tap SettingPopup HandleOnClickPrivacyPolicyText");
        Assert.True(Scene.IsLocked);
        Game.Do("tap ConsentTargetingAds OnClickHereLink");
        Assert.Equal("https://privelio.example/privacy", Application.lastOpenedURL);
        Game.Do("tap targetingAdsToggle OnPointerClick", "tap ConsentTargetingAds OnClickTargetingAdsToggle targetingAdsToggle",
            "tap ConsentTargetingAds OnClickSaveButton");
        Assert.True(Platform.IsTargetingAdsAgreed);
        Assert.Null(GameObject.Find("ConsentTargetingAds(Clone)"));
        Assert.False(Scene.IsLocked);

        Game.ToTitle(restart: true);
        OpenSettings();
        Game.Do("tap SettingPopup HandleOnClickPrivacyPolicyText");
        Assert.True(Game.Find<UnityEngine.UI.Toggle>("targetingAdsToggle").isOn);
        Game.Do("tap targetingAdsToggle OnPointerClick", "tap ConsentTargetingAds OnClickTargetingAdsToggle targetingAdsToggle",
            "tap ConsentTargetingAds OnClickSaveButton");
        Assert.False(Platform.IsTargetingAdsAgreed);
        Assert.Empty(Engine.Errors);
    }

    #endregion

    #region Settings and themes

    [Fact]
    public void TheSettingsTogglesAreSavedAndSeenAfterARestart()
    {
        Game.ToTitle();
        OpenSettings();
        foreach (string button in new[] { "OnClickSettingBgm", "OnClickSettingSfx", "OnClickNotice", "OnClickConserveBattery" })
        {
            Game.Do("tap SettingPopup " + button);
        }
        Assert.Null(BMSoundHelper.CurrentBGM);
        Game.Do("tap SettingPopup Close");
        Assert.Null(Game.CurrentPopup);

        Game.ToTitle(restart: true);
        Data.Options.Record saved = Data.options.record;
        Assert.Equal(new[] { false, false, false, true }, new[] { saved.bgm, saved.sfx, saved.notice, saved.conserveBattery });
        Assert.Null(BMSoundHelper.CurrentBGM);
        Assert.Equal(0f, SingletonMonoBehaviour<Director>.Instance.volumeRate);
        Assert.Equal(30, Application.targetFrameRate);
        OpenSettings();
        Assert.Equal(new[] { "btn_gray", "btn_gray", "btn_gray", "btn_pink" },
            new[] { Settings.bgm, Settings.sfx, Settings.notice, Settings.battery }.Select(s => s.spriteName));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MusicBackOnPlaysTheThemesTitleMusicAndBatterySavingStopsTheThemeAnimation()
    {
        Game.ToTitle();
        OpenSettings();
        Director director = SingletonMonoBehaviour<Director>.Instance;
        Assert.Equal("bg_title_classic", BMSoundHelper.CurrentBGM);
        Game.Do("tap SettingPopup OnClickSettingBgm");
        Assert.Null(BMSoundHelper.CurrentBGM);
        Game.Do("tap SettingPopup OnClickSettingBgm");
        Assert.Equal("bg_title_classic", BMSoundHelper.CurrentBGM);

        Game.Do("tap SettingPopup OnClickConserveBattery");
        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(director.themeAnimationItems[0].activeSelf);
        Game.Do("tap SettingPopup OnClickConserveBattery");
        Assert.Equal(-1, Application.targetFrameRate);
        Assert.True(director.themeAnimationItems[0].activeSelf);
    }

    [Fact]
    public void NoticesTurnedOffSetNoReminderWhenTheGameQuits()
    {
        Game.ToTitle();
        OpenSettings();
        Game.Do("tap SettingPopup OnClickNotice");
        Assert.False(BlockAlarm.IsRegistered);
        Game.Do("tap SettingPopup Close", "back", "tap ExitPopup OnClickOk");
        Assert.True(Application.isQuitRequested);
        Assert.False(BlockAlarm.IsRegistered);

        Game.ToTitle(restart: true);
        OpenSettings();
        Game.Do("tap SettingPopup OnClickNotice");
        Assert.True(BlockAlarm.IsRegistered);
    }

    [Fact]
    public void TheSettingsOtherButtonsOpenTheirPopupsAndPages()
    {
        Game.ToTitle();
        OpenSettings();
        Game.Do("tap SettingPopup OnClickSupport");
        Assert.StartsWith("mailto:", Application.lastOpenedURL);

        Game.Do("tap SettingPopup OnClickFacebookSync");
        Assert.Equal("DataSyncConnectPopup", Game.CurrentPopup);
        Assert.True(PlayerPrefs.HasKey("DATA_SYNC_BADGE"));
        Game.Do("back");
        Assert.Equal("SettingPopup", Game.CurrentPopup);
        PlayerPrefs.SetString("DATASYNC_FB_USERID", "local");
        Game.Do("tap SettingPopup OnClickFacebookSync");
        Assert.Equal("DataSyncDisconnectPopup", Game.CurrentPopup);
        Game.Do("back");

        Game.Do("tap SettingPopup OnClickTutorial");
        Game.Wait(1);
        Assert.Equal("TutorialPopup", Game.CurrentPopup);
        Game.Do("tap TutorialPopup OnClickSkip");
        Game.Wait(1);
        Assert.Equal("SettingPopup", Game.CurrentPopup);
        Game.Do("back");
        Assert.Null(Game.CurrentPopup);
        Assert.False(Game.Find<IntroSceneHandler>("IntroScene").datasyncNotiBadge.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AThemeChangeIsSeenByTheRegisteredThemeObjectsTheMusicAndTheNextStart()
    {
        Game.Start();
        Game.Wait(4);
        Assert.Equal("TutorialPopup", Game.CurrentPopup);
        BMThemeBase[] tutorial = Game.Find<TutorialPopupHandler>("TutorialPopup").bgTheme.themeObjects;
        BMThemeBase[] title = Game.Find<IntroSceneHandler>("IntroScene").themeObjects;
        Assert.All(tutorial.Concat(title), o => Assert.Equal("classic", o.ThemeName));
        Game.Do("tap TutorialPopup OnClickSkip");
        Game.Wait(2);
        Game.Do("back");

        OpenSettings();
        Game.Do("tap SettingPopup OnClickSettingXmas");
        Assert.Equal("ThemePopup", Game.CurrentPopup);
        Game.Do("tap ThemePopup OnClickThemes christmas");
        Assert.Equal("christmas", BMThemeHelper.ThemeName);
        Assert.Equal("christmas", PlayerPrefs.GetString("THEME_NAME"));
        Assert.Equal("bg_title_christmas", BMSoundHelper.CurrentBGM);
        Assert.All(tutorial.Concat(title), o => Assert.Equal("christmas", o.ThemeName));
        Assert.Contains("christmas/stroke sprite btn_stroke_white", Game.Show());
        Game.Do("tap ThemePopup OnClickClose");
        Assert.Equal("SettingPopup", Game.CurrentPopup);

        Game.ToTitle(restart: true);
        Assert.Equal("christmas", BMThemeHelper.ThemeName);
        Assert.Equal("bg_title_christmas", BMSoundHelper.CurrentBGM);
        Assert.All(Game.Find<IntroSceneHandler>("IntroScene").themeObjects, o => Assert.Equal("christmas", o.ThemeName));
        Assert.Empty(Engine.Errors);
    }

    #endregion

    #region Popups

    [Fact]
    public void BackAtTheTitleOpensTheExitPopupAndOkQuits()
    {
        Game.ToTitle();
        Game.Do("back");
        Assert.Equal("ExitPopup", Game.CurrentPopup);
        Game.Do("tap ExitPopup OnClickClose");
        Assert.Null(Game.CurrentPopup);
        Assert.False(Application.isQuitRequested);

        Game.Do("back", "tap ExitPopup OnClickOk");
        Assert.True(Application.isQuitRequested);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackOverAPopupClosesThatPopupOnly()
    {
        Game.ToTitle();
        OpenSettings();
        Game.Do("back");
        Assert.Null(Game.CurrentPopup);
        Assert.False(Application.isQuitRequested);
    }

    [Fact]
    public void ANewVersionShowsTheNoticeOnce()
    {
        Game.ToTitle();
        Data.options.record.currentVersion = "1.0.4";
        Data.options.SaveContext();
        Game.Start(restart: true);
        Game.Wait(4);
        Assert.Equal("NoticePopup", Game.CurrentPopup);
        Assert.Equal(Application.version, Data.options.record.currentVersion);
        Game.Do("back");
        Assert.NotEqual("NoticePopup", Game.CurrentPopup);

        Game.Start(restart: true);
        Game.Wait(4);
        Assert.NotEqual("NoticePopup", Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APushGiftIsShownAtTheTitleAndGivesItsHintsOnce()
    {
        ToTitleWithoutOldPushes();
        int hints = Wallet.GetItemCount("hint");
        Game.Do("push hint 3 A gift for you");
        BackToTitle();
        Assert.Equal("PushGiftPopup", Game.CurrentPopup);
        Assert.Contains("rewardInfo text \"x3 Hints\"", Game.Show());
        Game.Do("tap PushGiftPopup OnClickOK");
        Game.Wait(2);
        Assert.Null(Game.CurrentPopup);
        Assert.Equal(hints + 3, Wallet.GetItemCount("hint"));

        BackToTitle();
        Assert.Null(Game.CurrentPopup);
        Assert.Equal(hints + 3, Wallet.GetItemCount("hint"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APushMessageWithoutAGiftIsNotShown()
    {
        ToTitleWithoutOldPushes();
        Game.Do("push hint 0 Nothing");
        BackToTitle();
        Assert.Null(Game.CurrentPopup);
    }

    [Fact]
    public void ClearingTheFortiethLevelAsksForAReviewThatOpensTheStorePage()
    {
        Game.ToTitle();
        Director.isShowReviewPopup = false;
        Data.options.record.quickPackageName = "Beginner";
        Data.options.record.quickLevelIndex = 39;
        Data.options.SaveContext();
        Game.Do("tap IntroScene OnClickQuick");
        Game.Wait(3);
        Game.Solve();
        Game.Wait(3);
        Game.Do("tap ClearPopup OnClickNext");
        Game.Wait(2);
        Assert.Equal("ReviewPopup", Game.CurrentPopup);
        Game.Do("tap ReviewPopup OnClickOk");
        Assert.Equal("https://play.google.com/store/apps/details?id=" + PriveLio.Context.BMPlatform.bundleIdentifier, Application.lastOpenedURL);
        Assert.Equal("ReviewCompletePopup", Game.CurrentPopup);
        Assert.True(Data.tutorialdata.record.isOpendReview);
        Assert.True(QuestCleared("fivestar"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AVideoTappedOfflineShowsTheConnectionFailure()
    {
        Game.ToTitle();
        Data.tutorialdata.record.isFirstVideoAds = false;
        Game.Do("tap IntroScene OnClickQuick");
        Game.Wait(3);
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            Game.Do("tap PlayScene OnClickVideoAds");
            Assert.Equal("ConnectFailPopup", Game.CurrentPopup);
            Game.Do("tap ConnectFailPopup OnClickOk");
            Assert.Null(Game.CurrentPopup);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        Assert.Empty(Engine.Errors);
    }

    #endregion

    #region Title buttons

    [Fact]
    public void TheTitlesOtherButtonsOpenTheirPagesAndPopups()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickMoreGame");
        Assert.StartsWith("https://play.google.com/store/apps/dev", Application.lastOpenedURL);
        Game.Do("tap IntroScene OnClickMail");
        Assert.StartsWith("mailto:", Application.lastOpenedURL);
        Game.Do("tap IntroScene OnClickReview");
        Assert.EndsWith(PriveLio.Context.BMPlatform.bundleIdentifier, Application.lastOpenedURL);
        Assert.True(Data.tutorialdata.record.isOpendReview);
        Game.Do("tap IntroScene OnClickGameCenter");
        Assert.True(QuestCleared("leaderboardorachievement"));

        foreach (var (button, popup) in new[] { ("OnClickStore", "StorePopup"), ("OnClickGooglePlay", "GooglePlayPopup") })
        {
            Game.Do("tap IntroScene " + button);
            Assert.Equal(popup, Game.CurrentPopup);
            Game.Do("back");
            Game.Wait(1);
        }

        Game.Do("tap IntroScene OnClickDataSelector IntroScene");
        Assert.Equal("MASTER", PlayerPrefs.GetString("DataSet"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheLeaderboardNeedsTheNetworkAndTheEditButtonTheCheatSwitch()
    {
        Game.ToTitle();
        int hints = Wallet.GetItemCount("hint");
        Application.internetReachability = NetworkReachability.NotReachable;
        Game.Do("tap IntroScene OnClickGameCenter");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.False(QuestCleared("leaderboardorachievement"));

        Game.Do("tap IntroScene OnClickEdit");
        Assert.Equal(hints, Wallet.GetItemCount("hint"));
        Profile.IsEnableCheat = true;
        try
        {
            Game.Do("tap IntroScene OnClickEdit");
        }
        finally
        {
            Profile.IsEnableCheat = false;
        }
        Assert.Equal(hints + 100, Wallet.GetItemCount("hint"));
    }

    #endregion
}
