/*
 * Handles the popup shown after a failed Facebook sync and lets the player retry. A retry follows
 * the connect popup's path: login, then CoLoadData waits for the purchase, quest and package
 * results. A failure here keeps this popup open and replays its hide and show animation through
 * PingPongPopup instead of opening another popup. Success closes it and shows the success popup.
 * Leaving the popup always sends SetBtn to SettingPopupHandler.
 */
using System.Collections;
using PriveLio;
using UnityEngine;

/// <summary>
/// DataSyncFailPopup.prefab 핸들러
/// </summary>
public class DataSyncFailPopupHandler : MonoBehaviour, IPopupWnd
{
	#region Attributes

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private PopupAnimation popupAni;

	private bool isConnecting;
	#endregion // Attributes

	#region IPopupWnd Members

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
        Scene.SendMessage<SettingPopupHandler> ("SetBtn");
	}

	#endregion // IPopupWnd Members

	#region Event Handlers

	private void OnClickClose()
	{
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("DataSyncFailPopup");
	}

	private void OnClickConnect()
	{
		if (isConnecting)
			return;

		BMSoundHelper.Play("se_btnclick");

		isConnecting = true;
		FacebookSync.LogIn(CallbackFacebookLogin);
	}

	private void OnEscape()
	{
		OnClickClose();
	}
	#endregion // Event Handlers

	#region Implementation

	private void CallbackFacebookLogin(bool _isSuccess)
	{
		if (_isSuccess)
		{
			QuestReporter.SigninFacebook ();
			StartCoroutine (CoLoadData ());
		}
		else
		{
            StartCoroutine(PingPongPopup());
		}
		isConnecting = false;
	}

	/// <summary>
	/// Plays the hide animation to its end, then the show animation, as feedback for a failed
	/// retry. Does nothing when no PopupAnimation is assigned.
	/// </summary>
	private IEnumerator PingPongPopup()
	{
		if (popupAni != null)
		{
			yield return StartCoroutine(popupAni.CoHideAnimation());
			yield return StartCoroutine(popupAni.CoShowAnimation());
		}
	}

	private IEnumerator CoLoadData()
	{
		Scene.Lock();
		
		SYNC_MESSAGE? purchaseMsg = null;
		SYNC_MESSAGE? questMsg = null;
		SYNC_MESSAGE? packageMsg = null;
		
		FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_PURCHASE, (SYNC_MESSAGE result) => { purchaseMsg = result; });
		FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_QUESTALL, (SYNC_MESSAGE result) => { questMsg = result; });
		FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_PACKAGEALL, (SYNC_MESSAGE result) => { packageMsg = result; });
		FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_HINTCOUNT);
		
		// Waits frame by frame for the three callback results; the hint-count request is not
		// awaited.
		while(purchaseMsg == null || questMsg == null || packageMsg == null)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Same outcome rules as the connect popup, except that the save branch calls SaveAllData
		// at once, without an extra frame wait.
		if (purchaseMsg == SYNC_MESSAGE.SYNC_MESSAGE_FAIL || 
		    questMsg == SYNC_MESSAGE.SYNC_MESSAGE_FAIL || packageMsg == SYNC_MESSAGE.SYNC_MESSAGE_FAIL)
		{
			StartCoroutine(PingPongPopup());
			Scene.Unlock();
			yield break;
		}
		else if (purchaseMsg == SYNC_MESSAGE.SYNC_MESSAGE_NONE &&
		         questMsg == SYNC_MESSAGE.SYNC_MESSAGE_NONE && packageMsg == SYNC_MESSAGE.SYNC_MESSAGE_NONE)
		{
			Scene.ClosePopup("DataSyncFailPopup");
			Scene.ShowPopup("DataSyncSuccessPopup");
			Scene.Unlock();
			yield break;
		}
		{
			FacebookSync.SaveAllData();
			Scene.ClosePopup("DataSyncFailPopup");
			Scene.ShowPopup("DataSyncSuccessPopup");
			Scene.Unlock();
		}
	}
	#endregion // Implementation
}
