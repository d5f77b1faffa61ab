/*
 * Confirms leaving a time-attack game. OK closes the popup with true. The close button and escape
 * close it with false, and escape plays no click sound.
 */
using UnityEngine;

public class TimeAttackExitPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    [SerializeField]
    tk2dCamera cam;
    [SerializeField]
    GameObject curtain;
	#region IPopupWnd implementation

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
	}

	#endregion

    void OnClickClose() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("TimeAttackExitPopup", false );
    }

    void OnClickOk() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("TimeAttackExitPopup", true);
    }

    void OnEscape () {
        Scene.ClosePopup("TimeAttackExitPopup", false);
    }

}
