/*
 * Shows the time-attack tutorial. Entering clears isFirstTimeAttack and saves the tutorial data
 * straight away, so the flag is stored even if the popup closes at once. The close button and
 * escape both close it, and only the button plays a click sound.
 */
using UnityEngine;

public class TimeAttackTutorialPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;
    public void DoDataExchange() {
    }

    public void OnEnterPopup(object param) {
        DataContainer<Data.Root>.Data.tutorialdata.record.isFirstTimeAttack = false;
        DataContainer<Data.Root>.Data.tutorialdata.SaveContext();
    }

    public void OnLeavePopup() {
    }

    void OnEscape () {
        CloseTimeAttackTutorialPopup();
    }

    void CloseTimeAttackTutorialPopup() {
        Scene.ClosePopup("TimeAttackTutorialPopup");
    }

    void HandleOnClickCloseButton() {
        BMSoundHelper.Play("se_btnclick");
        CloseTimeAttackTutorialPopup();
    }
}
