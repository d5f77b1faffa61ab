/*
 * Handles the exit confirmation popup: OK quits through the native interface, close plays a click
 * sound and closes, and Escape closes without a sound.
 */
using UnityEngine;
using PriveLio;
using BMCommon;

/// <summary>
/// ExitPopup.prefab 핸들러
/// </summary>
public class ExitPopupHandler : MonoBehaviour, IPopupWnd
{
	#region Attributes

	[SerializeField]
	private tk2dCamera cam;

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
        Scene.ClosePopup("ExitPopup");
	}

	private void OnClickOk()
	{
		// No click sound is played here; the app quits through PriveLio.NativeInterface.
		PriveLio.NativeInterface.ApplicationQuit();
	}

	private void OnEscape()
	{
        Scene.ClosePopup("ExitPopup");
	}
	#endregion // Event Handlers	
}
