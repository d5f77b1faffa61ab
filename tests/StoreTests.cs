using System;
using System.Collections.Generic;
using System.Reflection;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>The store, packages unlocked by purchase, video ads and the Evledex bridge: all unpaid, no ad ever ready.</summary>
public class StoreTests
{
    #region Store
    [Fact]
    public void TheStoreShowsItsPricesAndRefusesEveryPurchaseAndRestore()
    {
        Game.ToTitle();
        int hints = Wallet.GetItemCount("hint");
        Game.Do("tap IntroScene OnClickStore", "wait 1");
        string shown = Game.Show();
        foreach (string price in new[] { "removeadsitemPrice text \"$2.99\"", "hint10itemPrice text \"$0.99\"",
            "hint55itemPrice text \"$4.99\"", "hint110itemPrice text \"$9.99\"", "hintcount text \"x" + hints + "\"" })
        {
            Assert.Contains(price, shown);
        }

        Game.Do("tap StorePopup OnClickHint10", "tap StorePopup OnClickHint55", "tap StorePopup OnClickHint110",
            "tap StorePopup OnClickRemoveads", "tap StorePopup OnClickRestore", "wait 1");
        StorePopupHandler store = Game.Find<StorePopupHandler>("StorePopup");
        Assert.Equal(hints, Wallet.GetItemCount("hint"));
        Assert.Equal(0, Wallet.GetItemCount("adfree"));
        Assert.False(PlayerPrefs.HasKey("IS_ADS_FREE"));
        Assert.True(store.removeads.activeSelf);
        Assert.False(store.removeadsdisable.activeSelf);
        Assert.False(Scene.IsLocked);
        Assert.Equal("StorePopup", Game.CurrentPopup);

        // Closing it with few hints offers a video, but none is ready: the title goes on, without hints.
        Game.Do("tap StorePopup OnClickClose", "wait 1");
        Assert.Null(Game.CurrentPopup);
        Assert.Equal(hints, Wallet.GetItemCount("hint"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheFacebookLikeOpensItsPageAndGivesFiveHintsOnlyOnce()
    {
        Game.ToTitle();
        int hints = Wallet.GetItemCount("hint");
        Game.Do("tap IntroScene OnClickStore", "wait 1", "tap StorePopup OnClickFacebookLike", "wait 3");

        Assert.Equal("https://social.example/puzzle-game-page/", Application.lastOpenedURL);
        Assert.Equal(1, PlayerPrefs.GetInt("facebook_like_key"));
        Assert.Equal("GiveHintPopup", Game.CurrentPopup);
        Assert.Contains("titleText text \"You got 5 hints!\"", Game.Show());
        Assert.Equal(hints + 5, Wallet.GetItemCount("hint"));
        Game.Do("tap GiveHintPopup OnClickGet", "wait 1");
        Assert.Contains("hintcount text \"x" + (hints + 5) + "\"", Game.Show());

        // Its button is gone from the store, now and after a restart.
        Game.Do("tap StorePopup OnClickClose", "wait 1", "tap IntroScene OnClickStore", "wait 1");
        Assert.False(Field<Transform>(Game.Find<StorePopupHandler>("StorePopup"), "facebookLike").gameObject.activeSelf);
        Game.ToTitle(restart: true);
        Game.Do("tap IntroScene OnClickStore", "wait 1");
        Assert.False(Field<Transform>(Game.Find<StorePopupHandler>("StorePopup"), "facebookLike").gameObject.activeSelf);
        Assert.Equal(hints + 5, Wallet.GetItemCount("hint"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APaidPurchaseFromTheStoreGoesThroughOnceAndShowsIt()
    {
        Game.ToTitle();
        int hints = Wallet.GetItemCount("hint");
        Game.Do("tap IntroScene OnClickStore", "wait 1");
        StoreService.GrantForTest("hint55");
        StoreService.GrantForTest("adfree");
        Game.Do("tap StorePopup OnClickHint55", "tap StorePopup OnClickRemoveads");

        StorePopupHandler store = Game.Find<StorePopupHandler>("StorePopup");
        Assert.Equal(hints + 55, Wallet.GetItemCount("hint"));
        Assert.Equal("x" + (hints + 55), store.hintcount.text);
        Assert.False(store.removeads.activeSelf);
        Assert.True(store.removeadsdisable.activeSelf);

        // Ads already removed: the button buys nothing more, and a new store shows them removed.
        StoreService.GrantForTest("adfree");
        Game.Do("tap StorePopup OnClickRemoveads", "tap StorePopup OnClickClose", "wait 1", "tap IntroScene OnClickStore", "wait 1");
        Assert.Equal(1, Wallet.GetItemCount("adfree"));
        Assert.True(Game.Find<StorePopupHandler>("StorePopup").removeadsdisable.activeSelf);
        Assert.Empty(Engine.Errors);
    }
    #endregion

    #region Locked packages
    [Fact]
    public void ALockedIapPackageShowsStarsAndPriceAndStaysLockedAfterBuy()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickPlay", "wait 3", "tap 006.PackageWidget OnClick_Self", "wait 1");
        Assert.Equal("IapUnLockPackagePopup", Game.CurrentPopup);
        string shown = Game.Show();
        Assert.Contains("nameText text \"Premium\"", shown);
        Assert.Contains("starCount text \"300\"", shown);
        Assert.Contains("itemPrice text \"$1.99\"", shown);

        Game.Do("tap IapUnLockPackagePopup OnClick_buy", "wait 1");
        Assert.Equal("IapUnLockPackagePopup", Game.CurrentPopup);
        Assert.False(Scene.IsLocked);
        Game.Do("tap IapUnLockPackagePopup OnClick_close", "wait 1");
        Assert.Null(Game.CurrentPopup);
        Assert.Equal("PackageScene", Game.CurrentScene);
        Assert.True(Package("Premium").record.isLocked);
        Assert.Contains("006.PackageWidget/sprite sprite btn_package_lock", Game.Show());
        Assert.Empty(Engine.Errors);

        Game.ToTitle(restart: true);
        Assert.True(Package("Premium").record.isLocked);
    }

    [Fact]
    public void APaidIapPackageUnlocksAndIsSaved()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickPlay", "wait 3", "tap 006.PackageWidget OnClick_Self", "wait 1");
        StoreService.GrantForTest("package_premium");
        Game.Do("tap IapUnLockPackagePopup OnClick_buy", "wait 1");

        Assert.Null(Game.CurrentPopup);
        Assert.False(PlayerPrefs.HasKey("save_assert_key"));
        Assert.DoesNotContain("006.PackageWidget/sprite sprite btn_package_lock", Game.Show());
        Assert.Empty(Engine.Errors);
        Game.ToTitle(restart: true);
        Assert.False(Package("Premium").record.isLocked);
        Assert.True(Package("Premium").record.isNewUnlock);
    }

    [Fact]
    public void APackageLockedByAnotherNamesItAndStaysLocked()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene OnClickPlay", "wait 3", "tap 002.PackageWidget OnClick_Self", "wait 1");
        Assert.Equal("UnLockPackagePopup", Game.CurrentPopup);
        Assert.Contains("desc text \"Complete the Beginner package to play this package!\"", Game.Show());

        Game.Do("tap UnLockPackagePopup OnClickOk", "wait 1");
        Assert.Null(Game.CurrentPopup);
        Game.Do("tap 002.PackageWidget OnClick_Self", "wait 1", "tap UnLockPackagePopup OnClick_close", "wait 1");
        Assert.Null(Game.CurrentPopup);
        Assert.Equal("PackageScene", Game.CurrentScene);
        Assert.True(Package("Easy").record.isLocked);

        // Normal waits on Easy (as Hard on Normal, Expert on Hard).
        Game.Do("tap 003.PackageWidget OnClick_Self", "wait 1");
        Assert.Equal("UnLockPackagePopup", Game.CurrentPopup);
        Assert.Contains("desc text \"Complete the Easy package to play this package!\"", Game.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheSpecialSaleIsNotOfferedAndRefusesItsPurchase()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene ShowSalePopup", "wait 1");
        Assert.Null(Game.CurrentPopup);

        // Opened as the title opens it: the price shows, the sale is refused, Close closes it unbought.
        var closed = new List<object>();
        Scene.QueuePopup("SpecialSalePopup", new object[] { new Vector3(600, 1200, 0), null }, closed.Add);
        Game.Do("wait 1");
        Assert.Contains("price text \"$9.99\"", Game.Show());
        Game.Do("tap SpecialSalePopup OnClickSale", "wait 1");
        Assert.Equal("SpecialSalePopup", Game.CurrentPopup);
        Assert.Equal(0, Wallet.GetItemCount("bigthanks"));
        Game.Do("tap SpecialSalePopup Close", "wait 1");
        Assert.Null(Game.CurrentPopup);
        Assert.Equal(new object[] { false }, closed);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheStoreUpdatePopupShowsAtMostOnceADay()
    {
        Game.ToTitle();
        Game.Do("tap IntroScene ShowStoreUpdatePopup", "wait 1");
        Assert.Equal("StoreUpdatePopup", Game.CurrentPopup);
        Assert.Contains("Update from Google Play", Game.Show());
        Game.Do("tap StoreUpdatePopup OnClickUpdateNow", "wait 1");
        Assert.Null(Game.CurrentPopup);
        Assert.EndsWith("id=" + PriveLio.Context.BMPlatform.bundleIdentifier, Application.lastOpenedURL);

        Game.Do("tap IntroScene ShowStoreUpdatePopup", "wait 1");
        Assert.Null(Game.CurrentPopup);

        PlayerPrefs.SetString("SHOW_UPDATEPOPUP_TIME", DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd"));
        Game.Do("tap IntroScene ShowStoreUpdatePopup", "wait 1");
        Assert.Equal("StoreUpdatePopup", Game.CurrentPopup);
        Game.Do("tap StoreUpdatePopup OnCloseUpdatePopup", "wait 1");
        Assert.Null(Game.CurrentPopup);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCrossPromotionPopupClosesWithItsAnswer()
    {
        Game.ToTitle();
        var closed = new List<object>();
        foreach (string line in new[] { "tap CPPopup OnClickOk", "tap CPPopup OnClickClose", "back" })
        {
            Scene.ShowPopup("CPPopup", null, closed.Add);
            Game.Do("wait 1", line, "wait 1");
            Assert.Null(Game.CurrentPopup);
        }
        Assert.Equal(new object[] { true, false, false }, closed);
        Assert.EndsWith("id=com.privelio.go.blocktrianglepuzzletangram", Application.lastOpenedURL);
        Assert.Empty(Engine.Errors);
    }
    #endregion

    #region Video ads
    [Fact]
    public void WithNoVideoReadyTheTimeAttackGoesOnAfterTheStoreWithoutHints()
    {
        Game.ToTitle();
        Wallet.Use("hint", Wallet.GetItemCount("hint"));
        Game.Do("set play dailyUnlockCount 0", "set play timeattackUnlockCount 0", "tap IntroScene OnClickDaily", "wait 2",
            "tap DailyPuzzlePopup HandleOnClickTimeAttackMode", "wait 3", "tap TimeAttackTutorialPopup HandleOnClickCloseButton", "wait 1");
        int errors = Engine.Errors.Count;
        PlaySceneHandler play = Game.Find<PlaySceneHandler>("PlayScene");
        CBGenericTimer timer = Field<CBGenericTimer>(play, "timer");
        Assert.Equal(CBGenericTimer.TimerStatus.RUNNING, timer.Status);
        Assert.False(play.btnVideoAds.GetComponent<Collider>().enabled);

        Game.Do("tap PlayScene OnClickHint", "wait 1");
        Assert.Equal("StorePopup", Game.CurrentPopup);
        Assert.Equal(CBGenericTimer.TimerStatus.PAUSE, timer.Status);
        Game.Do("tap StorePopup OnClickClose", "wait 1");

        Assert.Null(Game.CurrentPopup);
        Assert.Equal(CBGenericTimer.TimerStatus.RUNNING, timer.Status);
        Assert.Equal(0, Wallet.GetItemCount("hint"));
        Assert.Equal(errors, Engine.Errors.Count);
    }

    [Fact]
    public void TheVideoPopupAsksForItsZoneAndClosesWithTheAnswer()
    {
        Game.ToTitle();
        var closed = new List<object>();
        foreach (string line in new[] { "tap VideoAdsPopup Watch", "tap VideoAdsPopup Close", "back" })
        {
            Scene.ShowPopup("VideoAdsPopup", VideoAdsPopupHandler.ZONE.EPISODE_CLEAR, closed.Add);
            Game.Do("wait 1");
            Assert.Contains("desc text \"Watch a short video, and get 2 free hints!\"", Game.Show());
            Game.Do(line, "wait 1");
            Assert.Null(Game.CurrentPopup);
        }
        Assert.Equal(new object[] { true, false, false }, closed);
        Assert.False(VideoAdsPopupHandler.ShowVideoPopup(VideoAdsPopupHandler.ZONE.STORE_POPUP, closed.Add));
        Assert.Equal(false, closed[3]);
        Assert.Empty(Engine.Errors);
    }
    #endregion

    #region Evledex
    [Fact]
    public void TheEvledexChargeAndVideoCallBackWithoutPayOrReward()
    {
        Game.Start();
        typeof(Evledex4Unity).GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Evledex4Unity sdk = Evledex4Unity.Instance;
        string paid = null;
        int refused = 0;
        AdPayCallback.Instance.SetCallback(payStr => paid = payStr);
        AdPayCallback.Instance.SetCallbackFailed(() => refused++);
        sdk.Pay(3, "adfree");
        Assert.Equal(0, refused);
        Game.Wait(1);
        Assert.Equal(1, refused);
        Assert.Null(paid);
        Assert.False(PlayerPrefs.HasKey("IS_ADS_FREE"));

        bool? rewarded = null;
        AdVedioCallBack.Instance.SetCallback(ok => rewarded = ok);
        Assert.False(sdk.IsVideoReadyPlay());
        sdk.ShowVideoAd("1");
        Game.Wait(1);
        Assert.Null(rewarded);
        Assert.Empty(Engine.Errors);
    }
    #endregion

    static Data.Package Package(string name)
    {
        return Array.Find(DataContainer<Data.Root>.Data.packages, p => p.name == name);
    }

    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
    }
}
