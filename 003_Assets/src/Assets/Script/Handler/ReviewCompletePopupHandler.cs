/*
 * Shows a popup that takes no data. OK and Close play a click sound and close it by name, and
 * Escape closes it without sound.
 */
using UnityEngine;


using PriveLio;


public class ReviewCompletePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]	private tk2dCamera cam;
    [SerializeField]    private GameObject curtain;

	#region IWidgetHandler
	public void DoDataExchange()
	{
		
	}
	#endregion
	
	#region IPopupWnd implementation
	public void OnEnterPopup(object param)
	{
	}
	
	public void OnLeavePopup()
	{
	}
	#endregion

	void OnClickOk()
	{
		BMSoundHelper.Play("se_btnclick", false, 1.0f);
		Scene.ClosePopup("ReviewCompletePopup");
	}
	
	void OnClickClose()
	{
		BMSoundHelper.Play("se_btnclick", false, 1.0f);
		Scene.ClosePopup("ReviewCompletePopup");
	}

	void OnEscape ()
	{
		Scene.ClosePopup("ReviewCompletePopup");
	}
}
