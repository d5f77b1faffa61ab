/*
 * Shows a notice whose text sits in the public message field. The close handler plays the click
 * sound and escape does not; both close the popup with a null result.
 */
using UnityEngine;
using PriveLio.Diagnostics;


public class NoticePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    private tk2dCamera cam;
    
    [SerializeField]
    private GameObject curtain;

    public tk2dTextMesh message;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }

    private void Close()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("NoticePopup", null);
    }

    private void OnEscape()
    {
        Scene.ClosePopup("NoticePopup", null);
    }

}
