/*
 * Drives the settings popup. The sound, notification and battery buttons each flip a flag in the
 * options record, save it, apply the change through Director or BlockAlarm, and then call SetBtn.
 * SetBtn redraws every button from the saved record and PlayerPrefs rather than from the click.
 * Other buttons open the tutorial, theme or data-sync popups, start a feedback message or show the
 * ad consent settings.
 */
using Data;
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Firebase.Database;
using System;

public class SettingPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject curtain;

	public tk2dSlicedSprite  bgm;
	public tk2dSlicedSprite  sfx;
	public tk2dSlicedSprite  notice;
	public tk2dSlicedSprite  battery;
	public tk2dSlicedSprite  facebookBG;
	public tk2dSprite bgmIcon;
	public tk2dSprite sfxIcon;
	public tk2dSprite noticeIcon;
	public tk2dSprite batteryIcon;
	public tk2dSprite bgmLabel;
	public tk2dSprite sfxLabel;
	public tk2dSprite noticeLabel;
	public tk2dSprite batteryLabel;
	
	public tk2dSprite facebookIcon;
    public GameObject consentButton;    
    public tk2dSprite facebookNoticeIcon;

	#region IHandlerBase implementation
	public void DoDataExchange ()
	{
	}
	#endregion

	#region IPopupWnd implementation
	public void OnEnterPopup (object param)
	{
		SetBtn ();
        
        UpdateConsentButtonStatus();
	}
		
	public void OnLeavePopup ()
	{
	}
	#endregion

    private void Close()
    {
		BMSoundHelper.Play ("se_btnclick");
        Scene.ClosePopup("SettingPopup");
    }
		
    private void OnClickTutorial()
    {
		BMSoundHelper.Play ("se_btnclick");
		// The tutorial popup is shown only from the transition's callback, after its animation.
		BlockPopupTransition.PopupAnimation(() =>
		{
			Scene.ShowPopup("TutorialPopup", false);
		});		
    }

    private void OnClickSupport()
    {
		BMSoundHelper.Play("se_btnclick");

        PriveLio.Platform.SetRecoverPoint("help");
        BMCommon.Share.SendFeedback();
    }

    private void OnClickSettingBgm()
    {
        // The record flag and BMSoundHelper.EnableBGM are each negated rather than one being
        // copied from the other, so they agree afterwards only if they agreed before.
        DataContainer<Data.Root>.Data.options.record.bgm = !DataContainer<Data.Root>.Data.options.record.bgm;
        BMSoundHelper.EnableBGM = !BMSoundHelper.EnableBGM;

        // A key left behind by an interrupted save trips this assert, with the method name stored
        // in the key as its message.
        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "SettingPopupHandler.OnClickSettingBgm");
        PlayerPrefs.Save();
        DataContainer<Data.Root>.Data.options.SaveContext();
        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        SingletonMonoBehaviour<Director>.Instance.BGMSetting(true);
        
		BMSoundHelper.Play ("se_btnclick");
        SetBtn();
    }

    private void OnClickSettingSfx()
    {
        DataContainer<Data.Root>.Data.options.record.sfx = !DataContainer<Data.Root>.Data.options.record.sfx;
        BMSoundHelper.EnableSFX = !BMSoundHelper.EnableSFX;

        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "SettingPopupHandler.OnClickSettingSfx");
        PlayerPrefs.Save();
        DataContainer<Data.Root>.Data.options.SaveContext();
        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        SingletonMonoBehaviour<Director>.Instance.SFXSetting();
        
		BMSoundHelper.Play ("se_btnclick");
        SetBtn();
    }

    private void OnClickNotice()
    {
		BMSoundHelper.Play("se_btnclick");
        DataContainer<Data.Root>.Data.options.record.notice = !DataContainer<Data.Root>.Data.options.record.notice;

        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "SettingPopupHandler.OnClickNotice");
        PlayerPrefs.Save();
        DataContainer<Data.Root>.Data.options.SaveContext();
        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        // Alarms are registered when notices turn on and all of them are removed when notices turn
        // off, after the new value is saved.
        if (DataContainer<Data.Root>.Data.options.record.notice == true)
        {
            BlockAlarm.RegisterAlarm();
        }
        else
        {
            BlockAlarm.AllUnRegister();
        }

        SetBtn();
    }

	private void OnClickSettingXmas()
	{
		BMSoundHelper.Play ("se_btnclick");
		// SetBtn runs right after ShowPopup is called, not when the theme popup closes.
		Scene.ShowPopup ("ThemePopup", null, null);
		SetBtn ();
	}
	
	private void OnClickFacebookSync()
	{		
		BMSoundHelper.Play("se_btnclick");
        // The badge flag is set on every tap, before either popup opens.
        PlayerPrefs.SetInt("DATA_SYNC_BADGE", 1);

        // A stored DATASYNC_FB_USERID counts as connected. Both popups call SetBtn on return, so
        // the Facebook button matches whatever key state they leave.
        if (PlayerPrefs.HasKey("DATASYNC_FB_USERID"))
            Scene.ShowPopup("DataSyncDisconnectPopup", null, (data) => { SetBtn(); });
        else
            Scene.ShowPopup("DataSyncConnectPopup", null, (data) => { SetBtn(); });
	}
	
	private void OnClickConserveBattery()
	{
		BMSoundHelper.Play ("se_btnclick");
        // This flag is saved directly, without the save_assert_key steps the other toggles use.
        DataContainer<Data.Root>.Data.options.record.conserveBattery = !DataContainer<Data.Root>.Data.options.record.conserveBattery;
        DataContainer<Data.Root>.Data.options.SaveContext();
        SingletonMonoBehaviour<Director>.Instance.ConserveBatterySetting();
        SetBtn();
	}

	private void HandleOnClickPrivacyPolicyText()
	{
		BMConsent.ShowOptOutAdsSetting(null);
	}

	/// <summary>
	/// Each flag that is on gives a pink button, an on icon and an on label, and off gives gray.
	/// The Facebook button is blue while a user ID is stored, and its notice icon follows
	/// FirebaseSync.IsSyncOn.
	/// </summary>
	private void SetBtn()
	{
		bgm.spriteName 		= (DataContainer<Data.Root>.Data.options.record.bgm) 		? "btn_pink" : "btn_gray";
		sfx.spriteName 		= (DataContainer<Data.Root>.Data.options.record.sfx) 		? "btn_pink" : "btn_gray";
		notice.spriteName 	= (DataContainer<Data.Root>.Data.options.record.notice) 		? "btn_pink" : "btn_gray";
		battery.spriteName 	= (DataContainer<Data.Root>.Data.options.record.conserveBattery) ? "btn_pink" : "btn_gray";

		bgmIcon.spriteName = (DataContainer<Data.Root>.Data.options.record.bgm) ? "icon_bgm_on" : "icon_bgm_off";
		sfxIcon.spriteName = (DataContainer<Data.Root>.Data.options.record.sfx) ? "icon_sfx_on" : "icon_sfx_off";
		noticeIcon.spriteName = (DataContainer<Data.Root>.Data.options.record.notice) ? "icon_noti_on" : "icon_noti_off";
		batteryIcon.spriteName = (DataContainer<Data.Root>.Data.options.record.conserveBattery) ? "icon_battery_on" : "icon_battery_off";

		bgmLabel.spriteName = (DataContainer<Data.Root>.Data.options.record.bgm) ? "icn_on" : "icn_off" ;
		sfxLabel.spriteName = (DataContainer<Data.Root>.Data.options.record.sfx) ? "icn_on" : "icn_off" ;
		noticeLabel.spriteName = (DataContainer<Data.Root>.Data.options.record.notice) ? "icn_on" : "icn_off" ;
		batteryLabel.spriteName = (DataContainer<Data.Root>.Data.options.record.conserveBattery) ? "icn_on" : "icn_off" ;
		
		facebookBG.spriteName = (PlayerPrefs.HasKey("DATASYNC_FB_USERID")) ? "btn_blue_s" : "btn_gray";
		facebookIcon.spriteName = (PlayerPrefs.HasKey("DATASYNC_FB_USERID")) ? "datasync" : "disconnect";
		facebookNoticeIcon.gameObject.SetActive (SingletonMonoBehaviour<FirebaseSync>.Instance.IsSyncOn);
	}

	void OnEscape()
	{
		BMSoundHelper.Play ("se_btnclick");
		Scene.ClosePopup ("SettingPopup");
	}

	private bool IsChristmasTheme()
	{
		// A missing key reads as "classic". The comparison is ordinal and case-sensitive, so only
		// exactly "christmas" returns true.
		string themeName = PlayerPrefs.GetString ("THEME_NAME", "classic");
		return themeName.Equals ("christmas");
	}

    private void UpdateConsentButtonStatus()
    {
        // The button is shown only when Platform.IsEU returns true.
        consentButton.SetActive(Platform.IsEU());
    }
}
