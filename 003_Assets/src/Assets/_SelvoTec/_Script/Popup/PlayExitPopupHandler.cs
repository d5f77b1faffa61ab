/*
 * Asks whether to leave play. OK closes the popup with true, while the close button and escape
 * close it with false. Only the two button handlers play the click sound.
 */
using UnityEngine;

using PriveLio.Diagnostics;
using Data;


public class PlayExitPopupHandler : MonoBehaviour, IPopupWnd {

    [SerializeField]
    private tk2dCamera cam;

    [SerializeField]
    private GameObject curtain;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {

    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("PlayExitPopup", false);
    }

    private void OnClickOk()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("PlayExitPopup", true);
    }

    private void OnEscape()
    {
        Scene.ClosePopup("PlayExitPopup", false);
    }
}
