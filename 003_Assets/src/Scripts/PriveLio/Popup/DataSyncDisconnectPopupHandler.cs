/*
 * Handles the popup that confirms unlinking Facebook: disconnect logs out through FacebookSync and
 * closes, while close and Escape only close.
 */
using UnityEngine;
using PriveLio;

/// <summary>
/// DataSyncDisconnectPopup.prefab 핸들러
/// </summary>
public class DataSyncDisconnectPopupHandler : MonoBehaviour, IPopupWnd
{
	#region Attributes

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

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
        Scene.ClosePopup("DataSyncDisconnectPopup");
	}

	private void OnClickDisconnect()
	{
		BMSoundHelper.Play("se_btnclick");
		// LogOut takes no callback, so the popup closes without waiting for any result.
		FacebookSync.LogOut();
        Scene.ClosePopup("DataSyncDisconnectPopup");
	}

	private void OnEscape()
	{
		OnClickClose();
	}
	#endregion // Event Handlers
}
