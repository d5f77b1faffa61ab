/*
 * Plays the package-clear celebration. OnEnterPopup zeroes the scale of the star, title, message,
 * backgrounds and buttons, then fills in the package name and an optional unlock line. A coroutine
 * pops these in on a timeline, while two background glows fade in and out until OnLeavePopup stops
 * them. Both buttons close with true; the static closeMessage tells the caller whether Ok or
 * Replay was chosen.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;
using BMCommon;
using Holoville.HOTween;
using Data;


public class PackageClearPopupHandler : MonoBehaviour, IPopupWnd {

    [SerializeField]
    private tk2dCamera cam;

    [SerializeField]
    private GameObject curtain;

    /// <summary>
    /// This field is static, so it stays readable after the popup closes. It is reset to "Ok" on
    /// every entry and set to "Replay" only by the replay button.
    /// </summary>
    public static string closeMessage;
    public GameObject star;
    public GameObject ribbon;
    public GameObject btnRoot;
    public GameObject messageRoot;
    public tk2dTextMesh title;
    public tk2dTextMesh message2;
    public tk2dSprite clearstarbg;
    public tk2dSprite clearstarbg2;
    public Transform unlockParent;
    public Transform keyIcon;
    public tk2dSprite shine;
    public tk2dTextMesh unlockMessage;
    public GameObject messageRoot2;
    public GameObject messageRoot1;
    public GameObject coloredPapaer;

    private System.Collections.Generic.List<Package> packageList;


    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        closeMessage = "Ok";

        star.SetActive(true);
        // Everything that pops in starts at zero scale, so it stays invisible until
        // coClearPopupAnimation reaches it.
        title.gameObject.transform.localScale = Vector3.zero;
        star.gameObject.transform.localScale = Vector3.zero;
        messageRoot.gameObject.transform.localScale = Vector3.zero;
        clearstarbg.gameObject.transform.localScale = Vector3.zero;
        clearstarbg2.gameObject.transform.localScale = Vector3.zero;


        message2.text = string.Format("\"{0}\" Package!", DataContainer<Data.Root>.Data.currentPackage.display);
        message2.Commit();

        // Param is the unlock text. When it is null or empty, the second message block is hidden
        // and the buttons and first message move up. Otherwise the buttons move lower to leave
        // room for it.
        if (string.IsNullOrEmpty((string)param))
        {
            messageRoot2.SetActive(false);
            btnRoot.gameObject.transform.localPosition = new Vector3(0f, -4.1f, 0f);
            messageRoot1.transform.localPosition = new Vector3(0f, -0.76f, 0f);
        }
        else
        {
            unlockParent.localPosition = Vector3.zero;
            unlockMessage.text = (string)param;
            unlockMessage.Commit();
            messageRoot2.SetActive(true);
            btnRoot.gameObject.transform.localPosition = new Vector3(0f, -6.34f, 0f);
            messageRoot1.transform.localPosition = new Vector3(0f, -0.7f, 0f);

            Bounds textBounds = unlockMessage.GetEstimatedMeshBoundsForString(unlockMessage.text);
            // Centres the text and shine icon as a pair by moving the midpoint between the text's
            // right edge and the shine's left edge to zero. For example, text max.x 3 and shine
            // min.x -1 give 1, so the parent shifts to -1.
            var unlockMessageX = (textBounds.max.x + shine.GetUntrimmedBounds().min.x) * 0.5f;
            unlockParent.localPosition = new Vector3(-unlockMessageX, 0f, 0f);

        }

        btnRoot.gameObject.transform.localScale = Vector3.zero;
        // The ribbon starts with zero width but half height, and is the first thing tweened to
        // full scale.
        ribbon.gameObject.transform.localScale = new Vector3(0f, 0.5f, 1f);

        StartCoroutine(coClearPopupAnimation());

        // The two glows are started with different values, 1 and 1.2, and keep running until
        // OnLeavePopup.
        CommonAnimation.StartFadeInOutAnimation(clearstarbg, 1f);
        CommonAnimation.StartFadeInOutAnimation(clearstarbg2, 1.2f);
    }

    /// <summary>
    /// Stops the fades started in OnEnterPopup.
    /// </summary>
    public void OnLeavePopup()
    {
        CommonAnimation.StopFadeInOutAnimation(clearstarbg);
        CommonAnimation.StopFadeInOutAnimation(clearstarbg2);
    }

    private void OnClick_ok()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("PackageClearPopup", true);
    }

    private void OnClickReplay()
    {
        BMSoundHelper.Play("se_btnclick", false);

        closeMessage = "Replay";
        Scene.ClosePopup("PackageClearPopup", true);


    }

    /// <summary>
    /// Timeline from the start: the ribbon grows over 0.3 s. At 0.2 s the clear sound plays and the
    /// star and title pop. At 0.3 s the backgrounds pop, and at 0.4 s the message and colored paper
    /// appear. At 0.9 s the buttons scale in over 0.5 s.
    /// </summary>
    private IEnumerator coClearPopupAnimation()
    {
        HOTween.To(ribbon.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));

        yield return new WaitForSeconds(0.2f);

        BMSoundHelper.Play("se_packageclear", false);
        star.gameObject.Popup(0.5f);
        title.gameObject.Popup(0.5f);

        yield return new WaitForSeconds(0.1f);
        clearstarbg.gameObject.Popup(0.5f);
        clearstarbg2.gameObject.Popup(0.5f);

        yield return new WaitForSeconds(0.1f);
        messageRoot.gameObject.Popup(0.5f);
        coloredPapaer.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        HOTween.To(btnRoot.gameObject.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
        yield return new WaitForSeconds(0.3f);

    }
}
