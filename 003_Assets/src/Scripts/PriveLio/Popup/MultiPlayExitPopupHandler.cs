/*
 * Handles the popup asking whether to leave a multiplayer game; the choice is reported through the
 * boolean passed to ClosePopup.
 */
using PriveLio;
using UnityEngine;

/// <summary>
/// MultiPlayExitPopup.prefab 핸들러
/// </summary>
public class MultiPlayExitPopupHandler : MonoBehaviour, IPopupWnd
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

    private void OnClickQuit()
    {
        BMSoundHelper.Play("se_btnclick");
        // True reports quit; stay and Escape close with false, and Escape plays no sound.
        Scene.ClosePopup("MultiPlayExitPopup", true);
    }

    private void OnClickStay()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("MultiPlayExitPopup", false);
    }

    private void OnEscape()
    {
        Scene.ClosePopup("MultiPlayExitPopup", false);
    }
    #endregion // Event Handlers	
}
