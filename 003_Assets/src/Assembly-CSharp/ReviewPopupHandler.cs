/*
 * Handles the buttons of a popup that asks the player to rate the game. OK reports a five-star
 * event, records that the review was opened, queues a follow-up popup, opens the store and then
 * closes. Mail records the mail choice, starts a feedback message and sets a "help" recover point.
 * Close and escape only close, and both recording paths wrap their save in the same PlayerPrefs
 * marker steps.
 */
using Data;
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class ReviewPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    private tk2dCamera cam;

    [SerializeField]
    private GameObject curtain;


    #region IHandlerBase implementation

    public void DoDataExchange()
    {
    }

    #endregion


    #region IPopupWnd

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }

    #endregion

    void OnClickOk()
    {
        BMSoundHelper.Play("se_btnclick");
        QuestReporter.FiveStar();

        // The marker key holds the name of the method that is saving. If SaveContext throws, the
        // key stays behind and the next guarded save's assert fails with that name as its message.
        // The delete and the second Save clear the key on success.
        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "ReviewPopupHandler.OnClickOk");
        PlayerPrefs.Save();
        DataContainer<Data.Root>.Data.tutorialdata.record.isOpendReview = true;
        DataContainer<Data.Root>.Data.tutorialdata.SaveContext();
        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        Scene.QueuePopup("ReviewCompletePopup");

        PriveLio.Store.UncleBill.OpenStore(null, true);
        Scene.ClosePopup("ReviewPopup");
    }

    void OnClickMail()
    {
        BMSoundHelper.Play("se_btnclick");

        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "ReviewPopupHandler.OnClickMail");
        PlayerPrefs.Save();
        DataContainer<Data.Root>.Data.tutorialdata.record.isOpendReviewMail = true;
        DataContainer<Data.Root>.Data.tutorialdata.SaveContext();
        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        BMCommon.Share.SendFeedback();
        PriveLio.Platform.SetRecoverPoint("help");

        Scene.ClosePopup("ReviewPopup");
    }

    void OnClickClose()
    {
        BMSoundHelper.Play("se_btnclick");

        Scene.ClosePopup("ReviewPopup");
    }

    void OnEscape()
    {
        Scene.ClosePopup("ReviewPopup");
    }
}
