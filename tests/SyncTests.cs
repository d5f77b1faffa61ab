using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>Progress sync: Facebook login (FacebookSync), Firebase sign-in (FirebaseSync), the sync requests
/// (DataSync over FirebaseDB) and the popups that lead to them, with one store folder shared by the sessions.</summary>
public class SyncTests : IDisposable
{
    readonly string store = Path.Combine(Path.GetTempPath(), "bhp-tests", "sync-" + Guid.NewGuid().ToString("N"));

    public SyncTests()
    {
        Environment.SetEnvironmentVariable("BHP_FIREBASE_DIR", store);
        Environment.SetEnvironmentVariable("BHP_USER", "Sync Tester");
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("BHP_FIREBASE_DIR", null);
        Environment.SetEnvironmentVariable("BHP_USER", null);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    static Data.Root Data
    {
        get { return DataContainer<Data.Root>.Data; }
    }

    static int Hints
    {
        get { return PriveLio.Wallet.GetItemCount("hint"); }
    }

    static Data.Quest FacebookQuest
    {
        get { return Data.quests.First(q => q.successmethod == "signinfacebook"); }
    }

    // The player's record in the store (one file per Firebase user).
    string StoreFile
    {
        get { return Directory.GetFiles(Path.Combine(store, "data")).Single(); }
    }

    // A new run of the program (a fresh device unless restart): FirebaseDB's statics start empty again.
    static void Start(bool restart = false)
    {
        FirebaseDB.reference = null;
        typeof(FirebaseDB).GetField("isPlayerInfoInit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        Game.ToTitle(restart);
    }

    // Settings → Facebook sync → Connect, from the title.
    static void Connect()
    {
        Game.Do("tap IntroScene OnClickSetting", "wait 1", "tap SettingPopup OnClickFacebookSync", "wait 1");
        Assert.Equal("DataSyncConnectPopup", Game.CurrentPopup);
        Game.Do("tap DataSyncConnectPopup OnClickConnect", "wait 2");
    }

    static void ClearLevel(string package, int level)
    {
        Game.Do("tap IntroScene OnClickPlay", "wait 2", "tap " + package + ".PackageWidget OnClick_Self", "wait 2",
            string.Format("tap {0:D3}.LevelWidget OnClick_Self", level), "wait 3");
        Game.Solve();
        Game.Wait(3);
        Assert.Equal("ClearPopup", Game.CurrentPopup);
    }

    #region The jobs

    [Fact]
    public void ProgressSavedOnOneDeviceComesBackOnAFreshOneThatConnects()
    {
        Start();
        Connect();
        Assert.Equal("DataSyncSuccessPopup", Game.CurrentPopup);
        Game.Do("tap DataSyncSuccessPopup OnClickOK", "wait 2", "tap SettingPopup OnEscape", "wait 1");
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.True(FB.IsLoggedIn && PlayerPrefs.HasKey("DATASYNC_FB_USERID"));

        // Play, a quest's reward and a purchase each send their save.
        ClearLevel("000", 0);
        Game.Do("tap ClearPopup OnClickNext", "wait 3", "tap PlayScene OnClick_Form_Top_back", "wait 3",
            "tap LevelScene OnClickQuest", "wait 2", string.Format("tap {0:D3}.QuestCompleteWidget OnClick_Self", FacebookQuest.num), "wait 2",
            "tap QuestCompletePopup OnClickClose", "wait 2");
        Assert.True(FacebookQuest.record.isRecive);
        PriveLio.Wallet.Gain("adfree", 1, "store");
        Game.Do("tap QuestPopup OnClick_Form_back", "wait 2", "tap LevelScene OnClick_Form_back", "wait 2",
            "tap PackageScene OnClick_Form_back", "wait 2", "tap IntroScene OnClickStore", "wait 1",
            "tap StorePopup OnClickFacebookLike", "wait 3");
        Assert.Equal("GiveHintPopup", Game.CurrentPopup);
        int hints = Hints;
        Assert.Empty(Engine.Errors);

        // Another device: empty PlayerPrefs, the same Facebook user and store.
        Start();
        Assert.False(Data.packages[0].levels[0].record.isClear);
        Connect();
        Assert.Equal("DataSyncSuccessPopup", Game.CurrentPopup);
        Assert.True(Data.packages[0].levels[0].record.isClear);
        Assert.False(Data.packages[0].levels[1].record.locked);
        Assert.True(FacebookQuest.record.isRecive);
        Assert.Equal(hints, Hints);
        Assert.Equal(1, PriveLio.Wallet.GetItemCount("adfree"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTitleOffersAPlayerFromAnOlderVersionTheConnectionOnce()
    {
        Start();
        PlayerPrefs.DeleteKey("FIREBASE_IMMIGRATION");
        PlayerPrefs.Save();
        Game.Start(restart: true);
        Game.Wait(4);
        Assert.Equal("DataSyncNoticePopup", Game.CurrentPopup);

        Game.Do("tap DataSyncNoticePopup OnClickConnect", "wait 2");
        Assert.Equal("DataSyncSuccessPopup", Game.CurrentPopup);
        Assert.False(Scene.IsPopupOpen("DataSyncNoticePopup"));
        Assert.Equal("1", PlayerPrefs.GetString("FIREBASE_IMMIGRATION"));
        Game.Do("tap DataSyncSuccessPopup OnClickOK", "wait 2");
        Assert.Equal("IntroScene", Game.CurrentScene);
        Assert.Null(Game.CurrentPopup);
        Assert.Empty(Engine.Errors);

        Game.Start(restart: true);
        Game.Wait(4);
        Assert.False(Scene.IsPopupOpen("DataSyncNoticePopup"));
    }

    [Fact]
    public void ClearingLevel50OffersTheConnectionOnceADayAndItLeadsBackToThePackages()
    {
        Start();
        Data.Level level = Data.packages[1].levels[49];
        level.record.locked = false;
        level.SaveContext();
        Data.options.record.quickPackageName = Data.packages[1].name;
        Data.options.record.quickLevelIndex = 49;
        Data.options.SaveContext();

        Game.Do("tap IntroScene OnClickQuick", "wait 3");
        Game.Solve();
        Game.Wait(3);
        Game.Do("tap ClearPopup OnClickNext", "wait 2");
        Assert.Equal("DataSyncConnectPopup", Game.CurrentPopup);
        Game.Do("tap DataSyncConnectPopup OnClickClose", "wait 1");

        // Level 51, the same day: not again.
        Game.Solve();
        Game.Wait(3);
        Game.Do("tap ClearPopup OnClickNext", "wait 2");
        Assert.Null(Game.CurrentPopup);

        Game.Do("tap PlayScene OnClickSetting", "wait 1", "tap SettingPopup OnClickFacebookSync", "wait 1",
            "tap DataSyncConnectPopup OnClickConnect", "wait 2", "tap DataSyncSuccessPopup OnClickOK", "wait 3");
        Assert.Equal("PackageScene", Game.CurrentScene);
        Assert.Contains("\"L49\": \"10\"", File.ReadAllText(StoreFile));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DisconnectingSignsOutAndStopsTheSaves()
    {
        Start();
        Connect();
        Game.Do("tap DataSyncSuccessPopup OnClickOK", "wait 2", "tap SettingPopup OnClickFacebookSync", "wait 1");
        Assert.Equal("DataSyncDisconnectPopup", Game.CurrentPopup);
        Game.Do("tap DataSyncDisconnectPopup OnClickDisconnect", "wait 1");
        Assert.False(FB.IsLoggedIn || PlayerPrefs.HasKey("DATASYNC_FB_USERID"));
        Assert.Contains("facebookIcon sprite disconnect", Game.Show());
        string saved = File.ReadAllText(StoreFile);

        Game.Do("tap SettingPopup OnEscape", "wait 1");
        ClearLevel("000", 0);
        Game.Wait(2);
        Assert.Equal(saved, File.ReadAllText(StoreFile));
        Game.Do("tap ClearPopup OnClickNext", "wait 2", "tap PlayScene OnClickSetting", "wait 1",
            "tap SettingPopup OnClickFacebookSync", "wait 1");
        Assert.Equal("DataSyncConnectPopup", Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AConnectedStartLoadsWhatAnotherDeviceSaved()
    {
        Start();
        Connect();
        Game.Do("tap DataSyncSuccessPopup OnClickOK", "wait 2", "tap SettingPopup OnEscape", "wait 1");
        string prefs = Path.Combine(Game.Folder, "PlayerPrefs.json");
        PlayerPrefs.Save();
        string before = File.ReadAllText(prefs);

        // The same account clears a level elsewhere; then this device, as it was, starts again.
        ClearLevel("000", 0);
        Game.Do("tap ClearPopup OnClickNext", "wait 2");
        PlayerPrefs.Save();
        File.WriteAllText(prefs, before);
        Start(restart: true);
        Assert.True(Data.packages[0].levels[0].record.isClear);
        Assert.Empty(Engine.Errors);
    }

    #endregion

    #region Faults

    [Fact]
    public void ConnectingMergesBothSidesProgressAndSavesItBack()
    {
        Start();
        Connect();
        Game.Do("tap DataSyncSuccessPopup OnClickOK", "wait 2", "tap SettingPopup OnEscape", "wait 1");
        ClearLevel("000", 0);

        // A device with progress of its own: one level further in the package, more hints than the store holds.
        Start();
        ClearLevel("000", 0);
        Game.Do("tap ClearPopup OnClickNext", "wait 3");
        Game.Solve();
        Game.Wait(3);
        Game.Do("tap ClearPopup OnClickNext", "wait 3", "tap PlayScene OnClick_Form_Top_back", "wait 3",
            "tap LevelScene OnClick_Form_back", "wait 2", "tap PackageScene OnClick_Form_back", "wait 2");
        PriveLio.Wallet.Gain("hint", 20, "test");
        int hints = Hints;
        Connect();
        Assert.Equal("DataSyncSuccessPopup", Game.CurrentPopup);
        Assert.True(Data.packages[0].levels[1].record.isClear);
        Assert.False(Data.packages[0].levels[2].record.locked);
        Assert.Equal(hints, Hints);

        // What was merged went back to the store: a third device gets it.
        Start();
        Connect();
        Assert.True(Data.packages[0].levels[1].record.isClear);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AFailedLoginOrLoadOpensTheFailPopupWhoseRetryConnects()
    {
        // No internet: the login fails before Facebook.
        Start();
        Application.internetReachability = NetworkReachability.NotReachable;
        Connect();
        Assert.Equal("DataSyncFailPopup", Game.CurrentPopup);
        Assert.False(FB.IsLoggedIn || PlayerPrefs.HasKey("DATASYNC_FB_USERID"));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Game.Do("tap DataSyncFailPopup OnClickConnect", "wait 2");
        Assert.Equal("DataSyncSuccessPopup", Game.CurrentPopup);
        Game.Do("tap DataSyncSuccessPopup OnClickOK", "wait 2", "tap SettingPopup OnEscape", "wait 1");
        ClearLevel("000", 0);

        // A store that can't be read: the load fails, this device's progress stays as it was.
        string saved = File.ReadAllText(StoreFile);
        File.WriteAllText(StoreFile, "{ broken");
        Start();
        int hints = Hints;
        Connect();
        Assert.Equal("DataSyncFailPopup", Game.CurrentPopup);
        Assert.False(Data.packages[0].levels[0].record.isClear);
        Assert.Equal(hints, Hints);
        Game.Do("tap DataSyncFailPopup OnClickConnect", "wait 2");
        Assert.Equal("DataSyncFailPopup", Game.CurrentPopup);

        File.WriteAllText(StoreFile, saved);
        Game.Do("tap DataSyncFailPopup OnClickConnect", "wait 2");
        Assert.Equal("DataSyncSuccessPopup", Game.CurrentPopup);
        Assert.True(Data.packages[0].levels[0].record.isClear);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASaveTheStoreCannotWriteAnswersFail()
    {
        Start();
        Connect();
        Game.Do("tap DataSyncSuccessPopup OnClickOK", "wait 2", "tap SettingPopup OnEscape", "wait 1");
        string saved = File.ReadAllText(StoreFile);
        Directory.CreateDirectory(StoreFile + ".tmp");

        SYNC_MESSAGE answer = SYNC_MESSAGE.SYNC_MESSAGE_NONE;
        FacebookSync.RequestMessage(SYNC_KIND.SYNC_SAVE_QUESTALL, result => answer = result);
        Game.Wait(1);
        Assert.Equal(saved, File.ReadAllText(StoreFile));
        Assert.Equal(SYNC_MESSAGE.SYNC_MESSAGE_FAIL, answer);
    }

    #endregion
}
