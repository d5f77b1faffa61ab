/*
 * Links the game to a Facebook account and loads saved progress. A connect tap, guarded by
 * isConnecting, starts a login. The login callback either shows the fail popup or starts
 * CoLoadData. CoLoadData locks the scene, waits for the purchase, quest and package loads, then
 * shows the fail or success popup and unlocks.
 */
using System.Collections;
using PriveLio;
using BMCommon;
using UnityEngine;

/// <summary>
/// DataSyncConnectPopup.prefab 핸들러
/// </summary>
public class DataSyncConnectPopupHandler : MonoBehaviour, IPopupWnd
{
	#region Attributes

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	/// <summary>
	/// Set from a connect tap until the login callback or an app pause; taps in between are
	/// ignored.
	/// </summary>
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
	}

	#endregion // IPopupWnd Members

	#region Event Handlers

	private void OnClickClose()
	{
		BMSoundHelper.Play("se_btnclick");
		CloseCurrentPopup();
	}

	/// <summary>
	/// Closes the notice popup if it is the top popup, otherwise this connect popup.
	/// </summary>
	private void CloseCurrentPopup()
	{
		GameObject currentPopup = Scene.CurrentPopup();
		if (currentPopup.name == "DataSyncNoticePopup")
		{
            Scene.ClosePopup("DataSyncNoticePopup");
		}
		else
		{
            Scene.ClosePopup("DataSyncConnectPopup");
		}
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

	/// <summary>
	/// Cleared on pause so that a login left unfinished in the background does not block later
	/// taps.
	/// </summary>
	private void OnApplicationPause(bool _isPause)
	{
		if (_isPause)
		{
			isConnecting = false;
		}
	}
	#endregion // Event Handlers

	#region Implementation

	private void CallbackFacebookLogin(bool _isSuccess)
	{
		if (_isSuccess)
		{
			QuestReporter.SigninFacebook ();
			// Runs on TaskManager rather than this component, so the coroutine is not tied to this
			// popup, which CoLoadData closes partway through.
			TaskManager.StartCoroutine(CoLoadData());
		}
		else
		{
			CloseCurrentPopup();
            Scene.ShowPopup("DataSyncFailPopup");
		}
		isConnecting = false;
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
		// The hint-count load takes no callback and is not awaited by the loop below.
		FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_HINTCOUNT);

		while(purchaseMsg == null || questMsg == null || packageMsg == null)
		{
			yield return new WaitForEndOfFrame();
		}

		// Any FAIL shows the fail popup. All three NONE show success without saving. Any other mix
		// waits a frame, calls SaveAllData, then shows success.
		if (purchaseMsg == SYNC_MESSAGE.SYNC_MESSAGE_FAIL || 
			questMsg == SYNC_MESSAGE.SYNC_MESSAGE_FAIL || packageMsg == SYNC_MESSAGE.SYNC_MESSAGE_FAIL)
		{
			CloseCurrentPopup();
            Scene.ShowPopup("DataSyncFailPopup");
			Scene.Unlock();
			yield break;
		}
		else if (purchaseMsg == SYNC_MESSAGE.SYNC_MESSAGE_NONE &&
				 questMsg == SYNC_MESSAGE.SYNC_MESSAGE_NONE && packageMsg == SYNC_MESSAGE.SYNC_MESSAGE_NONE)
		{
			CloseCurrentPopup();
            Scene.ShowPopup("DataSyncSuccessPopup");
			Scene.Unlock();
			yield break;
		}
		else
		{
			yield return new WaitForEndOfFrame();
			FacebookSync.SaveAllData();
			
			CloseCurrentPopup();
			Scene.ShowPopup("DataSyncSuccessPopup");
			Scene.Unlock();
		}
	}
	#endregion // Implementation
}
