/*
 * Handles the sync success popup: OK, close and Escape all close it and change scene, and leaving
 * it sends SetBtn to SettingPopupHandler.
 */
using UnityEngine;
using PriveLio;

/// <summary>
/// DataSyncSuccessPopup.prefab 핸들러
/// </summary>
public class DataSyncSuccessPopupHandler : MonoBehaviour, IPopupWnd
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
        Scene.SendMessage<SettingPopupHandler>("SetBtn");
	}

	#endregion // IPopupWnd Members

	#region Event Handlers

	private void OnClickClose()
	{
		OnClickOK();
	}

	private void OnClickOK()
	{
		BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("DataSyncSuccessPopup");
		
		// From the intro scene the intro is loaded again; from any other scene the game goes to
		// PackageScene with the current package's rotate-mode flag.
		if (Scene.CurrentScene().name.Equals("IntroScene"))
		{
			Scene.ChangeTo("IntroScene");
		}
		else
		{
			Scene.ChangeTo("PackageScene", DataContainer<Data.Root>.Data.currentPackage.isRotateMode);
		}
	}

	private void OnEscape()
	{
		OnClickClose();
	}
	#endregion // Event Handlers
}
