/*
 * Drives a popup whose OK button plays a click, opens a store page for a fixed package name
 * through UncleBill.OpenStore and closes the popup. The close button and escape close it without
 * opening anything.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Store;

public class CPPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    #region Variable
    [SerializeField]
    private tk2dCamera cam;
    [SerializeField]
    private GameObject curtain;
    #endregion
    #region Method
    #region Public
    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }

    private void OnClickOk()
    {
        BMSoundHelper.Play("se_btnclick", false);
        
        string packageName = "com.privelio.go.blocktrianglepuzzletangram";
        UncleBill.OpenStore(packageName, false);
        // True is passed to ClosePopup only on this path. Close and escape pass false.
        Scene.ClosePopup("CPPopup", true);
    }
    #endregion
    
    #region Private
    private void OnClickClose()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("CPPopup", false);
    }

    private void OnEscape()
    {
        Scene.ClosePopup("CPPopup", false);
    }
    #endregion
    #endregion
}
