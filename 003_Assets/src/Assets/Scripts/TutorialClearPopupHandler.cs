/*
 * Plays the tutorial's clear celebration. OnEnterPopup shrinks the animated parts, starts the
 * staged reveal coroutine, and starts fade loops on the two star backgrounds. OnLeavePopup stops
 * those fade loops. Next, replay and escape all close the popup with null.
 */
using UnityEngine;
using System.Collections;

using BMCommon;
using Holoville.HOTween;

public class TutorialClearPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    [SerializeField]
    tk2dCamera cam;
    [SerializeField]
    GameObject curtain;

    #region IPopupWnd Members
    public GameObject star;
    public GameObject ribbon;

    public GameObject btnRoot;
    public tk2dTextMesh title;
    public tk2dTextMesh textClear;
    public GameObject messageRoot;
    public tk2dSprite clearstarbg;
    public tk2dSprite clearstarbg2;
    public void DoDataExchange() {

    }

    public void OnEnterPopup( object param) {
        star.SetActive ( true);

        // Zero scale keeps each part hidden until its Popup call or tween in the coroutine grows
        // it.
        title.gameObject.transform.localScale = Vector3.zero;
        star.gameObject.transform.localScale = Vector3.zero;
        messageRoot.gameObject.transform.localScale = Vector3.zero;
        clearstarbg.gameObject.transform.localScale = Vector3.zero;
        clearstarbg2.gameObject.transform.localScale = Vector3.zero;
        btnRoot.gameObject.transform.localScale = Vector3.zero;
        // The ribbon starts with zero width and half height, so its tween to Vector3.one stretches
        // it open.
        ribbon.gameObject.transform.localScale = new Vector3(0, 0.5f, 1);

        StartCoroutine(coClearPopupAnimation());
        // The two backgrounds get different fade values, 1 and 1.2, and their fades run alongside
        // their Popup scaling in the coroutine.
        CommonAnimation.StartFadeInOutAnimation(clearstarbg, 1);
        CommonAnimation.StartFadeInOutAnimation(clearstarbg2, 1.2f);
    }

    public void OnLeavePopup() {
        CommonAnimation.StopFadeInOutAnimation(clearstarbg);
        CommonAnimation.StopFadeInOutAnimation(clearstarbg2);
    }

    /// <summary>
    /// Timeline from entry: the ribbon grows over 0.3s at 0s. At 0.2s come the sound, star and
    /// title; at 0.3s the star backgrounds; at 0.4s the message. At 0.9s the buttons grow over
    /// 0.5s, so they appear last. The final 0.3s wait comes after every tween has started.
    /// </summary>
    IEnumerator coClearPopupAnimation() {

        HOTween.To(ribbon.transform, 0.3f, new TweenParms()
            .Prop("localScale", Vector3.one)
            .Ease ( EaseType.EaseOutBack));

        yield return new WaitForSeconds(0.2f);
        BMSoundHelper.Play("se_clearpopup");

        star.gameObject.Popup(0.5f);
        title.gameObject.Popup(0.5f);

        yield return new WaitForSeconds(0.1f);
        clearstarbg.gameObject.Popup(0.5f);
        clearstarbg2.gameObject.Popup(0.5f);

        yield return new WaitForSeconds(0.1f);

        messageRoot.gameObject.Popup(0.5f);
        yield return new WaitForSeconds(0.5f);


        HOTween.To(btnRoot.gameObject.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
        yield return new WaitForSeconds(0.3f);
    }

    void OnClickNext() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("TutorialClearPopup", null);
    }

    void OnClickReplay() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("TutorialClearPopup", null);
    }

    void OnEscape () {
        OnClickNext();
    }
    #endregion
}
