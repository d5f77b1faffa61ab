/*
 * Logs the player into Facebook in staged callbacks, reads their profile id and hands the current
 * access token to FirebaseSync for the backend login. LogIn asks for the user_friends permission;
 * the SDK result is queued through MainThreadKeeper to ProcessLogin1, which calls the Graph "me"
 * endpoint and queues ProcessLogin2 the same way. ProcessLogin2 extracts the id, stores it with
 * SaveFacebookId and passes the caller's callback on to FirebaseSync. The PlayerPrefs key
 * DATASYNC_FB_USERID is the shared state: it is written on success, deleted by LogOut and checked
 * by every RequestMessage overload before a sync request goes to DataSync.
 */
using UnityEngine;
using System.Collections.Generic;

using PriveLio;
using PriveLio.Diagnostics;

using Facebook.Unity;


public class PlayerRecord
{
    public Dictionary<string, Dictionary<string, string>> fields;
    public string playerid;
    public string playername;
    public string fbtoken;
}

public static class FacebookSync
{
    public static void LogIn(System.Action<bool> _callback = null)
    {
        Platform.SetRecoverPoint("facebooklogin");
        ActionRecorder.SetEntryPoint("FacebookSync.Login");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (_callback != null)
                _callback(false);
            HandleOnLoginFail("FacebookSync.LogIn:Internet");

            return;
        }

        var _permissions = new List<string>() { "user_friends" };
        // The SDK callback only enqueues the next stage, so ProcessLogin1 runs from
        // MainThreadKeeper's queue rather than inside the SDK callback.
        FB.LogInWithReadPermissions(_permissions, result => {
            MainThreadKeeper.AddQueue(() => {
                ProcessLogin1(result, _callback);
            });
        });
    }

    private static void ProcessLogin1(ILoginResult result, System.Action<bool> _callback)
    {
        ActionRecorder.SetEntryPoint("FacebookSync.ProcessLogin1");

        // Each stage checks reachability again, because the connection can drop while the previous
        // asynchronous request is pending.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (_callback != null)
                _callback(false);
           
            HandleOnLoginFail("FacebookSync.ProcessLogin1:Internet");
        
            return;
        }

        if (FB.IsLoggedIn == false)
        {
            if (_callback != null)
                _callback(false);

            HandleOnLoginFail("FacebookSync.ProcessLogin1:Fail#1");
            
            return;
        }

        FB.API("me?fields=id,first_name,last_name,picture", HttpMethod.GET, meResponse =>
        {
            MainThreadKeeper.AddQueue(() =>
            {
                ProcessLogin2(meResponse, _callback);
            });
        });
    }

    private static void ProcessLogin2(IGraphResult meResponse, System.Action<bool> _callback)
    {
        ActionRecorder.SetEntryPoint("FacebookSync.ProcessLogin2");
        Debugger.Assert(meResponse != null, "facebook response : null");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (_callback != null)
                _callback(false);

            HandleOnLoginFail("FacebookSync.ProcessLogin2:Internet");
            
            return;
        }

        // A null response reports false without HandleOnLoginFail, unlike the reachability
        // failures above.
        if (meResponse == null)
        {
            if (_callback != null)
                _callback(false);

            return;
        }

        if (string.IsNullOrEmpty(meResponse.Error) == false)
        {
            Debug.LogError("FB Error : " + meResponse.Error);
            if (_callback != null)
                _callback(false);

            return;
        }

        // The raw JSON is tried first and mapped onto MyInfo; the parsed ResultDictionary is
        // searched for an "id" key only when RawResult is empty. On success the callback goes to
        // FirebaseSync and is not invoked here; if neither source yields an id, the call falls
        // through and reports false.
        if (string.IsNullOrEmpty(meResponse.RawResult) == false)
        {
            var info = JsonFx.Json.JsonReader.Deserialize<MyInfo>(meResponse.RawResult);
            SaveFacebookId(info.id);

            SingletonMonoBehaviour<FirebaseSync>.Instance.LoginWithFBToken(AccessToken.CurrentAccessToken.TokenString, _callback);

            return;

        }
        else if (meResponse.ResultDictionary != null)
        {
            foreach (string key in meResponse.ResultDictionary.Keys)
            {
                if (key.Equals("id"))
                {
                    SaveFacebookId(meResponse.ResultDictionary[key].ToString());

                    SingletonMonoBehaviour<FirebaseSync>.Instance.LoginWithFBToken(AccessToken.CurrentAccessToken.TokenString, _callback);

                    return;
                }
            }
        }

        if (_callback != null)
            _callback(false);
    }

    /// <summary>
    /// Keeps the id both in memory on DataSync and in PlayerPrefs; Save writes it out at once so
    /// the RequestMessage checks still find it after a restart. It reads
    /// AccessToken.CurrentAccessToken, so it needs a completed Facebook login.
    /// </summary>
    private static void SaveFacebookId(string id)
    {
        DataSync.preserveFBID = id;
        PlayerPrefs.SetString("DATASYNC_FB_USERID", id);
        PlayerPrefs.Save();
        DWATTHelper.logEvent("FacebookSyncID", id, string.Empty);
        DWATTHelper.logEvent("FBToken.UserId", AccessToken.CurrentAccessToken.UserId, string.Empty);
    }

    static void HandleOnLoginFail(string message)
    {
        ActionRecorder.SetEntryPoint(message);
        Debugger.Log(message);
        Debugger.Assert(true, "Facebook Login Failed!");
    }

    /// <summary>
    /// Removing the stored id turns every later RequestMessage call into a no-op until the next
    /// successful login.
    /// </summary>
    public static void LogOut()
    {
        FB.LogOut();

        PlayerPrefs.DeleteKey("DATASYNC_FB_USERID");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sends nothing when no Facebook id is stored. When an id is stored but the SDK session has
    /// ended, it logs out, which clears the id, so later calls skip straight through.
    /// </summary>
    public static void RequestMessage(SYNC_KIND _kind)
    {
        if (PlayerPrefs.HasKey("DATASYNC_FB_USERID") == true)
        {
            if (FB.IsLoggedIn == true)
                SingletonMonoBehaviour<DataSync>.Instance.RequestMessage(_kind, null, null);

            else
                LogOut();
        }
    }

    public static void RequestMessage(SYNC_KIND _kind, System.Object _data)
    {
        if (PlayerPrefs.HasKey("DATASYNC_FB_USERID") == true)
        {
            if (FB.IsLoggedIn == true)
                SingletonMonoBehaviour<DataSync>.Instance.RequestMessage(_kind, _data, null);

            else
                LogOut();
        }
    }

    /// <summary>
    /// In the skipped and logged-out paths the callback is never passed on, so the caller gets no
    /// reply.
    /// </summary>
    public static void RequestMessage(SYNC_KIND _kind, System.Action<SYNC_MESSAGE> _callback)
    {
        if (PlayerPrefs.HasKey("DATASYNC_FB_USERID") == true)
        {
            if (FB.IsLoggedIn == true)
                SingletonMonoBehaviour<DataSync>.Instance.RequestMessage(_kind, null, _callback);

            else
                LogOut();
        }
    }

    /// <summary>
    /// Each of the three requests passes the login check on its own; if the session has ended, the
    /// first call logs out and the other two send nothing.
    /// </summary>
    public static void SaveAllData()
    {
        RequestMessage(SYNC_KIND.SYNC_SAVE_PURCHASE);
        RequestMessage(SYNC_KIND.SYNC_SAVE_QUESTALL);
        RequestMessage(SYNC_KIND.SYNC_SAVE_PACKAGEALL);
    }
}

/// <summary>
/// Field names match the JSON keys requested from "me" in ProcessLogin1, because the JSON reader
/// maps keys onto fields by name.
/// </summary>
public class MyInfo
{
    public string id;
    public string first_name;
    public string last_name;
    public Picture picture;

    public class Picture
    {
        public PictureInfo data;
        public class PictureInfo
        {
            public string url;
            public bool is_silhouette;

            /// <summary>
            /// Read-only alias for is_silhouette, the field that receives the JSON value.
            /// </summary>
            public bool isSilhouette
            {
                get { return is_silhouette; }
            }
        }
    }
}
