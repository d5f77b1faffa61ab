using System;
using System.Globalization;
using UnityEngine;
using PriveLio.Diagnostics;

/// <summary>
/// What the app is built for: the store it is sold in.
/// </summary>
public class PlatformContext
{
    public enum StoreType
    {
        GoogleStore,
        AppleStore,
        AppStore,
        AmazonStore,
    }

    public StoreType storeType = StoreType.GoogleStore;
}

namespace PriveLio
{
    /// <summary>
    /// Start-up of the platform services, the player's consents (saved in PlayerPrefs) and small helpers.
    /// </summary>
    public static class Platform
    {
        const string TOS_KEY = "BM_TermsAgree";
        const string TARGETING_ADS_KEY = "BM_TargetingAdsAgree";
        const string EU_KEY = "BM_IsEU";

        // The EU and EEA countries, where the consents follow the GDPR.
        static readonly string[] EU_COUNTRIES =
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT",
            "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB", "IS", "LI", "NO",
        };

        static bool initialized;

        public static readonly PlatformContext Info = new PlatformContext();

        public static bool FinishedCheckFirebase { get; private set; }

        public static bool CheckAndFixedFirebase { get; private set; }

        public static void Init()
        {
            if (initialized)
                return;
            initialized = true;

            Context.BMPlatform.isFirstRun = !PlayerPrefs.HasKey(Profile.INSTALL_TIME_KEY);
            if (Context.BMPlatform.isFirstRun)
            {
                PlayerPrefs.SetString(Profile.INSTALL_TIME_KEY, DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
                PlayerPrefs.Save();
            }

            CheckAndFixedFirebase = Firebase.FirebaseApp.DefaultInstance != null;
            FinishedCheckFirebase = true;
        }

        #region Consent

        public static bool IsTOSAgreed
        {
            get { return PlayerPrefs.GetInt(TOS_KEY, 0) == 1; }
            set { SetFlag(TOS_KEY, value); }
        }

        public static bool IsTargetingAdsAgreed
        {
            get { return PlayerPrefs.GetInt(TARGETING_ADS_KEY, 0) == 1; }
            set { SetFlag(TARGETING_ADS_KEY, value); }
        }

        /// <summary>Whether the player is in the EU (from the device's country, decided once and saved).</summary>
        public static bool IsEU()
        {
            if (!PlayerPrefs.HasKey(EU_KEY))
            {
                string locale = NativeInterface.GetCurrentLocaleID() ?? string.Empty;
                string country = locale.Length >= 2 ? locale.Substring(locale.Length - 2).ToUpperInvariant() : string.Empty;
                SetFlag(EU_KEY, Array.IndexOf(EU_COUNTRIES, country) >= 0);
            }

            return PlayerPrefs.GetInt(EU_KEY) == 1;
        }

        static void SetFlag(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }

        #endregion

        /// <summary>Where the player leaves the app to (store, mail, login...): nothing comes back here.</summary>
        public static void SetRecoverPoint(string point)
        {
        }

        /// <summary>Calls back when there is a callback; an exception in it is logged, not passed on.</summary>
        public static void SafeCallback<T>(Action<T> callback, T value)
        {
            if (callback == null)
                return;

            try
            {
                callback(value);
            }
            catch (Exception e)
            {
                Debugger.LogError("Platform.SafeCallback : " + e);
            }
        }
    }

    /// <summary>
    /// This install: when it was made, its id, and the developer switches.
    /// </summary>
    public static class Profile
    {
        internal const string INSTALL_TIME_KEY = "BM_InstallTime";
        const string ADID_KEY = "BM_ADID";

        public static bool IsEnableCheat { get; set; }

        /// <summary>The stage last started (analytics): the game never sets it.</summary>
        public static string LastStageName { get; }

        public static DateTime InstallTime
        {
            get
            {
                DateTime time;
                string saved = PlayerPrefs.GetString(INSTALL_TIME_KEY, string.Empty);
                return DateTime.TryParse(saved, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time) ? time : DateTime.Now;
            }
        }

        /// <summary>The install's advertising id: made on first use and kept.</summary>
        public static string ADID
        {
            get
            {
                if (!PlayerPrefs.HasKey(ADID_KEY))
                {
                    PlayerPrefs.SetString(ADID_KEY, Guid.NewGuid().ToString());
                    PlayerPrefs.Save();
                }
                return PlayerPrefs.GetString(ADID_KEY);
            }
        }
    }
}

namespace PriveLio.Context
{
    public static class BMPlatform
    {
        public static readonly string appID = "blockhexapuzzle";
        public static readonly string bundleIdentifier = "com.privelio.ap.blockhexapuzzle";

        /// <summary>Whether this is the app's first start (known after Platform.Init).</summary>
        public static bool isFirstRun { get; internal set; }

        public static PlatformContext.StoreType storeType
        {
            get { return Platform.Info.storeType; }
        }
    }
}
