/*
 * Offers a rewarded-video popup. Static helpers ask the ad manager whether a video can be shown
 * and, if so, open the "VideoAdsPopup" scene popup with a ZONE value and a close callback. On
 * entry the ZONE picks the reward text and is stored as a string on Director. The buttons then
 * close the popup with true (watch while online) or false (cancel, escape or offline).
 */
using PriveLio;
using PriveLio.Diagnostics;
using UnityEngine;
using System;

public class VideoAdsPopupHandler : MonoBehaviour, IPopupWnd
{
    public static bool IsAvailableShowVideo()
    {
        return Context.AdManager.IsPossibleToShowVideo();
    }
    public enum ZONE
    {
        PLAY_SCENE,
        STORE_POPUP,
        EPISODE_CLEAR,
        RETRY_DAILY_TIMEATTACK
    }

    /// <summary>
    /// When no video can be shown, onClose still runs at once with false and nothing is queued, so
    /// callers get a result either way.
    /// </summary>
    public static bool ShowVideoPopup( ZONE param, Action<object> onClose = null )
    {
        if (!IsAvailableShowVideo())
        {
            if ( null != onClose )
                onClose.Invoke(false);
            return false;
        }

        Scene.QueuePopup("VideoAdsPopup", param, onClose);
        return true;
    }

    /// <summary>
    /// Unlike ShowVideoPopup, an unavailable video only returns false and onClose is never called.
    /// </summary>
    public static bool QueueVideoPopup( ZONE param, Action<object> onClose = null )
    {
        if (!IsAvailableShowVideo())
        {
            return false;
        }
        Scene.ShowPopup( "VideoAdsPopup", param, onClose);
        return true;
    }

    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;
    [SerializeField] tk2dTextMesh desc;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup( object param )
    {
        // param must be a boxed ZONE; the cast throws for null or any other type.
        ZONE zone = (ZONE)param;
        Director.zoneName = zone.ToString();
        if ( ZONE.PLAY_SCENE == zone || ZONE.STORE_POPUP == zone )
        {
            desc.text = "Watch a short video,\nand get a free hint!";
        }
        else if ( ZONE.EPISODE_CLEAR == zone )
        {
            desc.text = "Watch a short video,\nand get 2 free hints!";
        }
        else if ( ZONE.RETRY_DAILY_TIMEATTACK == zone )
        {
            desc.text = "Watch a short video,\nand retry daily puzzle!";
        }
        else
        {
            Debugger.Assert(false, "VideoAdsPopupHandler _ OnEnterPopup _ wrong ZONE type : " + zone );
        }
    }

    public void OnLeavePopup()
    {
    }

    void Watch()
    {
        BMSoundHelper.Play("se_btnclick");
        // Without a network connection the popup closes with false, the same result as Close and
        // OnEscape.
        if( Application.internetReachability == NetworkReachability.NotReachable )
        {
            Scene.ClosePopup("VideoAdsPopup", false);
            return;
        }
        Scene.ClosePopup("VideoAdsPopup", true);
    }

    void Close()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("VideoAdsPopup", false);
    }

    /// <summary>
    /// Same result as Close, but without the click sound.
    /// </summary>
    void OnEscape()
    {
        Scene.ClosePopup("VideoAdsPopup", false);
    }

}
