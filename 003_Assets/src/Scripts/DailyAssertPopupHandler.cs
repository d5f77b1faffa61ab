/*
 * Shows why a daily puzzle cannot be played, choosing the title and message from a string code
 * passed on entry. Some messages include star thresholds read from Director. OK closes the popup
 * with true, while cancel and escape close it with false.
 */
using UnityEngine;

public class DailyAssertPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    #region Variable

    [SerializeField]
    private tk2dCamera cam;
    [SerializeField]
    private GameObject curtain;

    public tk2dTextMesh title;
    public tk2dTextMesh massage;
    #endregion

    #region Method
    #region Public
    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        // The caller must pass a non-null string, since the cast and Equals below depend on it.
        string resultCode = (string)param;
        
        // A code matching none of the branches leaves the previous title and message in place,
        // though both are still committed.
        if(resultCode.Equals("LOCKED"))
        {
            this.title.text = "Locked!";
            this.massage.text = "This puzzle is locked.";
        }
        else if(resultCode.Equals("LOCKED_HARD"))
        {
            this.title.text = "Locked!";
            // The star count is read from Director when the popup opens, so it shows the current
            // threshold.
            this.massage.text = "This puzzle is locked.\nCollect " + Director.Instance.dailyHardUnlockCount + " stars to play it!";
        }
        else if(resultCode.Equals("LOCKED_ROTATE"))
        {
            this.title.text = "Locked!";
            this.massage.text = "This puzzle is locked.\nUnlock Rotate mode to play it!";
        }
        else if(resultCode.Equals("LOCKED_NORMAL"))
        {
            this.title.text = "Locked!";
            this.massage.text = "This puzzle is locked.\nCollect " + Director.Instance.dailyNormalUnlockCount + " stars to play it!";
        }
        else if(resultCode.Equals("CLEARED"))
        {
            this.title.text = "Solved!";
            this.massage.text = "You had already solved it.\nCome back tomorrow and\nget more hint!";
        }
        else if(resultCode.Equals("LOCKED_TIMEATTACK"))
        {
            this.title.text = "Locked!";
            this.massage.text = "This puzzle is locked.\nCollect " + Director.Instance.timeattackUnlockCount + " stars to play it!";
        }
        // Commit applies the new text to the tk2d meshes after both fields are set.
        this.title.Commit();
        this.massage.Commit();
    }

    public void OnLeavePopup()
    {
    }
    #endregion

    #region Private
    private void OnClickOk()
    {
        BMSoundHelper.Play("se_btnclick", false);
        // Only the OK path closes with true.
        Scene.ClosePopup("DailyAssertPopup", true);
    }

    private void HandleOnClickCancel()
    {
        BMSoundHelper.Play("se_btnclick", false);
        // Cancel and escape both close with false, and only cancel plays the click.
        Scene.ClosePopup("DailyAssertPopup", false);
    }

    private void OnEscape()
    {
        Scene.ClosePopup("DailyAssertPopup", false);
    }
    #endregion
    #endregion
}
