// Stand-in for the ad SDKs behind PriveLio's ad manager (global AdManager, PriveLio.Context.AdManager,
// PriveLio.Promotion's banner and anchor, AdsVolume) and for the cross promotion: no ad is ever ready, so no
// banner shows (height 0), no video or interstitial can be shown and a video calls back false at once.
using System;
using PriveLio.Promotion;
using UnityEngine;

namespace AdUnionExtend
{
}

public class AdManager
{
    public enum AdType
    {
        INTERSTITIAL,
        VIDEO,
    }

    public static class PlaceType
    {
        public static class MultiPlay
        {
            public const int NativeTimingPlace = 273;
        }
    }

    public static int GetBannerHeightInPixel()
    {
        return 0;
    }

    public static void SkipInterstitial(float seconds)
    {
    }
}

namespace PriveLio.Context
{
    public class AdManager : global::AdManager
    {
        public static event Action<AdType> OnPrevShow;
        public static event Action<AdType> OnClosed;

        public static bool Running { get; private set; }

        public static Banner BannerInst
        {
            get { return null; }
        }

        public static void Run(int placeId)
        {
            Running = true;
        }

        public static void Stop()
        {
            Running = false;
        }

        public static void BannerReload()
        {
        }

        public static bool IsPossibleToShowVideo()
        {
            return false;
        }

        public static void ShowVideo(string zone, Action<bool> callback, int option = 0)
        {
            callback(false);
        }
    }
}

namespace PriveLio.Promotion
{
    public class Banner
    {
        public bool IsVisible { get; }
    }

    public class Order
    {
    }

    public class BannerAnchor : MonoBehaviour
    {
        public static bool BannerActive { get; set; } = true;

        // No banner shows, so the anchored object stays where it is.
        public void UpdatePosition()
        {
        }
    }
}

public static class AdsVolume
{
    public static void Initialize(string appId)
    {
    }

    public static void SetAdsMuted(bool muted)
    {
    }
}

public class CrossPromotionManager
{
    public static CrossPromotionManager Instance { get; } = new CrossPromotionManager();

    public CP_State state;
    public CP_Mode mode;

    public void Show(string zone, CP_Mode mode)
    {
    }

    public void Hide()
    {
    }
}
