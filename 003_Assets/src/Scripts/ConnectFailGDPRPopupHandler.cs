/*
 * Drives a popup whose only action, OK, plays a click and closes it by name.
 */
using UnityEngine;

public class ConnectFailGDPRPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    #region Variable
    [SerializeField]
    private Camera cam;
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

    /// <summary>
    /// Closes with no second argument, unlike the popups here that pass true or false.
    /// </summary>
    public void OnClickOk()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("ConnectFailGDPRPopup");
    }
    #endregion
    #endregion
}
