using System;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using BMCommon;
using PriveLio.Context;

/// <summary>
/// Level-clear popup. The param must be a boxed bool telling whether this is the first clear of the
/// level.
/// </summary>
public class ClearPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    #region Variable

    [SerializeField]
    private tk2dCamera cam;
    [SerializeField]
    private GameObject curtain;

    #region Animation
    public GameObject star;
    public GameObject ribbon;
    public GameObject btnRoot;
    public tk2dTextMesh title;
    public GameObject messageRoot;
    public tk2dTextMesh percent;
    public tk2dSprite clearstarbg;
    public tk2dSprite clearstarbg2;
    #endregion

    public tk2dTextMesh btnNext;

    /// <summary>
    /// Holds the action chosen on close, "Next" or "Replay". It is reset on every entry so a value
    /// from an earlier popup does not carry over.
    /// </summary>
    public static string closeMessage;

    private string[] randomTitle = { "AWESOME!", "GREAT!", "AMAZING!",
                                     "FANTASTIC!", "WONDERFUL!", "MARVELOUS!",
                                     "STUNNING!", "BRILLIANT!" };

    private bool isFirstClear;

    /// <summary>
    /// Public so HOTween can tween it by the name "animationPercent". Renaming the field breaks the
    /// tween at runtime.
    /// </summary>
    [HideInInspector]
    public float animationPercent;
    #endregion

    #region Method
    #region Public
    public void DoDataExchange()
    {
    }
    #region <<PopupWnd Method>>
    public void OnEnterPopup(object param)
    {
        isFirstClear = (bool)param;
        ClearPopupHandler.closeMessage = "Next";

        title.text = randomTitle[UnityEngine.Random.Range(0, randomTitle.Length)];
        title.Commit();

        // The last level of the package shows "OK". With 20 levels and num 19, 19 + 1 equals the
        // length.
        btnNext.text = (DataContainer<Data.Root>.Data.currentPackage.levels.Length != DataContainer<Data.Root>.Data.currentLevel.num + 1) ? "Next" : "OK";
        btnNext.Commit();

        // On a first clear, ClearCount already includes this level. The start value uses one
        // fewer, and the coroutine animates to the new value. With 5 of 20 cleared, it shows 20.0%
        // and counts up to 25.0%.
        if(isFirstClear)
        {
            percent.text = string.Format("{0:F1}%", 
                           (float)(DataContainer<Data.Root>.Data.currentPackage.ClearCount() - 1) 
                                / (float)DataContainer<Data.Root>.Data.currentPackage.levels.Length * 100.0f);
        }
        else
        {
            percent.text = string.Format("{0:F1}%", 
                            (float)(DataContainer<Data.Root>.Data.currentPackage.ClearCount())
                                / (float)DataContainer<Data.Root>.Data.currentPackage.levels.Length * 100.0f);
        }
        percent.Commit();

        // Animation
        this.messageRoot.gameObject.transform.localScale = Vector3.one;
        // Every part starts hidden so the coroutine can pop each one in. The ribbon starts at zero
        // width and half height.
        this.title.gameObject.transform.localScale = Vector3.zero;
        this.star.gameObject.transform.localScale = Vector3.zero;
        this.messageRoot.gameObject.transform.localScale = Vector3.zero;
        this.clearstarbg.gameObject.transform.localScale = Vector3.zero;
        this.clearstarbg2.gameObject.transform.localScale = Vector3.zero;
        this.btnRoot.gameObject.transform.localScale = Vector3.zero;
        this.ribbon.gameObject.transform.localScale = new Vector3(0.0f, 0.5f, 1.0f);
        StartCoroutine(coClearPopupAnimation());
        CommonAnimation.StartFadeInOutAnimation(this.clearstarbg, 1.0f);
        CommonAnimation.StartFadeInOutAnimation(this.clearstarbg2, 1.2f);

        // Cross promotion is skipped on the Amazon store. OnLeavePopup uses the same check, so
        // Hide only runs where Show could have run.
        if (BMPlatform.storeType != PlatformContext.StoreType.AmazonStore)
        {
            CrossPromotionManager.Instance.Show("ClearPopup", CP_Mode.LINEUP);
        }
        // End Animation
    }

    public void OnLeavePopup()
    {
        CommonAnimation.StopFadeInOutAnimation(this.clearstarbg);
        CommonAnimation.StopFadeInOutAnimation(this.clearstarbg2);

        if (BMPlatform.storeType != PlatformContext.StoreType.AmazonStore)
        {
            if (CrossPromotionManager.Instance.state == CP_State.SHOW)
            {
                CrossPromotionManager.Instance.Hide();
            }
        }
    }
    #endregion
    #endregion
    #region Private
    #region Animation

    private IEnumerator coClearPopupAnimation()
    {
        
        // Order: ribbon at 0s, star and title at 0.2s, star backgrounds at 0.3s, message at 0.4s,
        // buttons at 0.9s.
        Holoville.HOTween.HOTween.To(this.ribbon.transform, 0.3f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
        yield return new WaitForSeconds(0.2f);

        BMSoundHelper.Play("se_clearpopup", false);
        this.star.gameObject.Popup(0.5f);
        this.title.gameObject.Popup(0.5f);
        yield return new WaitForSeconds(0.1f);

        // star겹치기
        this.clearstarbg.gameObject.Popup(0.5f);
        this.clearstarbg2.gameObject.Popup(0.5f);
        yield return new WaitForSeconds(0.1f);

        this.messageRoot.gameObject.Popup(0.5f);
        yield return new WaitForSeconds(0.5f);

        Holoville.HOTween.HOTween.To(this.btnRoot.gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));

        if (isFirstClear)
        {
            this.animationPercent = (float)(DataContainer<Data.Root>.Data.currentPackage.ClearCount() - 1) / (float)DataContainer<Data.Root>.Data.currentPackage.levels.Length * 100.0f;
            float targetPercent = (float)(DataContainer<Data.Root>.Data.currentPackage.ClearCount()) / (float)DataContainer<Data.Root>.Data.currentPackage.levels.Length * 100.0f;

            HOTween.To(this, 1.0f, new TweenParms().Prop("animationPercent", targetPercent).OnUpdate(OnPercentUpdateCallback));
        }        
    }

    private void OnPercentUpdateCallback()
    {
        this.percent.text = string.Format("{0:F1}%", this.animationPercent);
        this.percent.Commit();
    }
    #endregion
    private void OnClickNext()
    {
        BMSoundHelper.Play("se_btnclick", false);
        ClearPopupHandler.closeMessage = "Next";
        Scene.ClosePopup("ClearPopup", true);
    }

    private void OnClickReplay()
    {
        BMSoundHelper.Play("se_btnclick", false);
        ClearPopupHandler.closeMessage = "Replay";
        Scene.ClosePopup("ClearPopup", true);
    }

    /// <summary>
    /// Escape acts like Next.
    /// </summary>
    private void OnEscape()
    {
        ClearPopupHandler.closeMessage = "Next";
        Scene.ClosePopup("ClearPopup", true);
    }
    #endregion
    #endregion
}
