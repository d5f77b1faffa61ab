/*
 * Shows a notice that a rematch could not be arranged. Its close handler plays the click sound and
 * closes the popup with a null result.
 */
using UnityEngine;


public class MultiPlayRematchFailPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    private Camera cam;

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
        Scene.ClosePopup("MultiPlayRematchFailPopup", null);
    }
}
