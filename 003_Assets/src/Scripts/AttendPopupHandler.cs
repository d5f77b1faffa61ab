/*
 * Runs a daily attendance reward popup whose progress is kept in PlayerPrefs: REWARD_START holds
 * the day the streak began, REWARD_TIME the last claim, and REWARD_0 to REWARD_6 hold NONE, REWARD
 * or FAIL for each slot. OnEnterPopup works out which slot is today and decides whether to start a
 * new streak. It then claims today's slot through RewardHint, which adds hints to the wallet, and
 * styles every slot through SetAttendUI. SetAttendUI styles past and missed slots at once but
 * starts the CoDailyReward animation for today's slot.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using Holoville.HOTween;
using BMCommon;
using PriveLio.Diagnostics;

public class AttendPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    #region Enum
    enum STATUS
    {
        PAST,
        TODAY,
        FUTURE
    }
    #endregion
    #region Variable
    public GameObject[] daily;
    public GameObject coloredPapaer;
    public GameObject confirmButton;
    public GameObject closeButton;
    #endregion
    #region Method
    #region Public
    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {        
        // Set before any branch, so it is written on every entry, even when nothing new is
        // claimed.
        PlayerPrefs.SetString("REWARD_CHECK", "OK");
        PlayerPrefs.Save();


        string start = PlayerPrefs.GetString("REWARD_START", "NONE");
        string time = PlayerPrefs.GetString("REWARD_TIME", "NONE");
        coloredPapaer.SetActive(false);

        // No stored last-claim time means a first visit, so any REWARD_START value is overwritten.
        if (time.Equals("NONE")) // 첫번째 일때
        {
            // Written with the invariant culture so that the DateTime.Parse calls below, which use
            // the same culture, read it back whatever the device locale.
            start = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            PlayerPrefs.SetString("REWARD_START", start);  // 시작일
            PlayerPrefs.SetString("REWARD_TIME", start);  // 시작일
            PlayerPrefs.Save();

            PlayerPrefs.SetString("REWARD_0", "REWARD");  // 오늘 받음
            PlayerPrefs.Save();
            this.SetAttendUI(0, STATUS.TODAY);
            this.RewardHint(0);
        }
        else
        {
            DateTime current = DateTime.Now;
            DateTime startDate = DateTime.Parse(start, CultureInfo.InvariantCulture);
            // Counts calendar days, not elapsed hours. For example, a start at 23:50 Monday and a
            // visit at 00:10 Tuesday give 1.
            TimeSpan daySpan = current.Date - startDate.Date;
            DateTime lastTime = DateTime.Parse(time, CultureInfo.InvariantCulture);
            TimeSpan daySpanTime = current.Date - lastTime.Date;

            // 비정상 루트
            if (daySpanTime.Days > 1 || PlayerPrefs.GetString("REWARD_6", "NONE").Equals("REWARD"))
            {
                // Reached when more than one calendar day has passed since the last claim, or slot
                // 6 has already been claimed. For example, a claim on Monday and a visit on
                // Wednesday give 2. The streak restarts with today as slot 0, and slots 1 to 6 are
                // cleared.
                start = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                PlayerPrefs.SetString("REWARD_START", start);  // 시작일
                PlayerPrefs.SetString("REWARD_TIME", start);  // 지난번 접속일(날짜)
                PlayerPrefs.Save();

                PlayerPrefs.SetString("REWARD_0", "REWARD");  // 오늘 받음
                PlayerPrefs.SetString("REWARD_1", "NONE");
                PlayerPrefs.SetString("REWARD_2", "NONE");
                PlayerPrefs.SetString("REWARD_3", "NONE");
                PlayerPrefs.SetString("REWARD_4", "NONE");
                PlayerPrefs.SetString("REWARD_5", "NONE");
                PlayerPrefs.SetString("REWARD_6", "NONE");
                PlayerPrefs.Save();
                this.SetAttendUI(0, STATUS.TODAY);
                this.RewardHint(0);
            }
            else
            {
                // Walks slots 0 through today's offset from the start day. For example, a Monday
                // start and a Thursday visit walk i = 0..3. A second visit on the same day finds
                // today's slot already at REWARD, so it is shown as PAST and no second reward is
                // granted.
                for (int i = 0; i < daySpan.Days + 1; i++)
                {
                    if (PlayerPrefs.GetString("REWARD_" + i, "NONE").Equals("NONE"))
                    {
                        // Only the unclaimed slot that equals today's offset is claimed. Earlier
                        // unclaimed slots are days that were skipped.
                        if (i == daySpan.Days)                       //오늘
                        {
                            // REWARD_TIME moves only when a slot is claimed, so the gap check
                            // above measures days since the last claim.
                            PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.ToString(CultureInfo.InvariantCulture));  // 지난번 접속일(날짜)

                            PlayerPrefs.SetString("REWARD_"+ i, "REWARD");  // 오늘 받음
                            PlayerPrefs.Save();
                            this.SetAttendUI(i, STATUS.TODAY);
                            this.RewardHint(i);
                        }
                        else                                        // 지났을 때
                        {
                            // A skipped day reuses the FUTURE (locked) look and is stored as FAIL,
                            // so later visits show it the same way.
                            this.SetAttendUI(i, STATUS.FUTURE);
                            PlayerPrefs.SetString("REWARD_"+ i, "FAIL");  // 미접속으로 실패함
                            PlayerPrefs.Save();
                        }
                    }
                    else
                    {
                        string reward = PlayerPrefs.GetString("REWARD_" + i, "FAIL");
                        // Any stored value other than FAIL, in practice REWARD, is drawn as an
                        // opened, claimed slot.
                        if (reward.Equals("FAIL"))
                        {
                            this.SetAttendUI(i, STATUS.FUTURE);
                        }
                        else
                        {
                            this.SetAttendUI(i, STATUS.PAST);
                        }
                    }
                }//for 일주일 
            }

        }
    }

    private void RewardHint(int day)
    {
        Debugger.Assert(day >= 0, "AttendPopupHandler day >= 0");
        // Days 0 to 5 give 1 hint and day 6 gives 3. Any other day leaves reward at 0, but Gain,
        // Save and the economy log still run.
        int reward = 0;
        switch (day)
        {
            case 0:
                reward = 1;
                break;
            case 1:
                reward = 1;
                break;
            case 2:
                reward = 1;
                break;
            case 3:
                reward = 1;
                break;
            case 4:
                reward = 1;
                break;
            case 5:
                reward = 1;
                break;
            case 6:
                reward = 3;
                break;
        }
        PriveLio.Wallet.Gain("hint", reward, "attend");

        PriveLio.Wallet.Save();

        EconomyLog.SendEconomyLog(LOG_FROM.DAILY_REWARD, LOG_TYPE.SUPPLY, "hint", reward);

    }

    private void SetAttendUI(int index, STATUS status)
    {
        Debugger.Assert(index >= 0, "AttendPopupHandler index >= 0");
        // Today's slot is drawn entirely by the coroutine, and the empty callback means nothing
        // runs after it ends.
        if (status == STATUS.TODAY)
        {
            StartCoroutine(CoDailyReward(index, () => {                
            }));
        }
        else if (status == STATUS.FUTURE || status == STATUS.PAST)
        {
            // FUTURE, which also covers missed days, shows the gift on the locked background with
            // no hint. PAST shows hover and hint on the opened background.
            daily[index].transform.Find("hover").gameObject.SetActive( status == STATUS.FUTURE ? false : true);
            daily[index].transform.Find("hint").gameObject.SetActive(status == STATUS.FUTURE ? false : true);
            daily[index].transform.Find("new").gameObject.SetActive(false);
            daily[index].transform.Find("text").gameObject.SetActive(true);
            daily[index].transform.Find("gift").gameObject.SetActive(status == STATUS.FUTURE ? true : false);
            // The text renderer and colour are forced on and white whatever state the slot was in
            // before.
            daily[index].transform.Find("text").gameObject.GetComponent<Renderer>().enabled = true;
            daily[index].transform.Find("text").gameObject.GetComponent<tk2dTextMesh>().color = Color.white;

            tk2dSprite sprite = daily[index].GetComponent<tk2dSprite>();
            int spriteId = sprite.GetSpriteIdByName(status == STATUS.FUTURE ? "bg_item-locked" : "bg_item-opened");
            sprite.spriteId = spriteId;
        }

    }

    private IEnumerator CoDailyReward(int index, Action callback = null)
    {
        Debugger.Assert(index >= 0, "AttendPopupHandler index >= 0");
        // Hidden for the whole animation and re-enabled only at the end, so the popup cannot be
        // confirmed mid-sequence. The waits total ShowDuration plus 2.6 seconds.
        this.confirmButton.SetActive(false);
        daily[index].transform.Find("text").gameObject.SetActive(true);
        daily[index].transform.Find("new").gameObject.SetActive(false);
        daily[index].transform.Find("Dust").gameObject.SetActive(false);

        // Waits for the popup's own show animation, read from the PopupAnimation component on this
        // object.
        yield return new WaitForSeconds(this.GetComponent<PopupAnimation>().ShowDuration);

        daily[index].transform.Find("text").gameObject.SetActive(false);
        // Cross-fades the slot's text out and its "new" marker in.
        daily[index].transform.Find("new").gameObject.FadeInRecursively(0.5f);
        daily[index].transform.Find("text").gameObject.FadeOutRecursively(0.5f);
        yield return new WaitForSeconds(0.3f);
        GameObject gift = daily[index].transform.Find("gift").gameObject;
        EaseType ease = EaseType.EaseInOutCubic;

        // 낼름 거리는 연출.    
        Holoville.HOTween.TweenParms parmsX = new Holoville.HOTween.TweenParms().Prop("localScale", new Holoville.HOTween.Plugins.PlugVector3X(1.1f, ease));
        // Stretches the gift to 1.1 in X, then 0.1s later squashes it to 0.8 in Y. When the Y
        // tween completes, the scale tweens back to Vector3.one.
        Holoville.HOTween.HOTween.To(gift.transform, 0.3f, parmsX);
        yield return new WaitForSeconds(0.1f);

        Holoville.HOTween.TweenParms parmsY = new Holoville.HOTween.TweenParms().Prop("localScale", new Holoville.HOTween.Plugins.PlugVector3Y(0.8f, ease));
        parmsY.OnComplete(() => 
        { 
            Holoville.HOTween.HOTween.To(gift.transform, 0.3f, "localScale", Vector3.one); 
        });
        Holoville.HOTween.HOTween.To(gift.transform, 0.3f, parmsY);

        yield return new WaitForSeconds(0.7f);

        coloredPapaer.SetActive(true);
        daily[index].transform.Find("Dust").gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        gift.FadeOut(0.5f);

        yield return new WaitForSeconds(0.4f);

        // Leaves the slot on the same opened background that SetAttendUI uses for PAST.
        tk2dSprite sprite = daily[index].GetComponent<tk2dSprite>();
        int spriteId = sprite.GetSpriteIdByName("bg_item-opened");
        sprite.spriteId = spriteId;

        GameObject hintObj = daily[index].transform.Find("hint").gameObject;
        BMSoundHelper.Play("se_dailyreward", false);
        hintObj.SetActive(true);
        // The hint starts at zero scale so that Popup grows it in. Its count is held back and
        // popped in 0.1s later.
        hintObj.transform.localScale = Vector3.zero;

        tk2dSprite hintSprite = hintObj.transform.Find("icon").GetComponent<tk2dSprite>();
        hintSprite.scale = Vector3.one * 0.75f;


        GameObject hintCount = hintObj.transform.Find("count").gameObject;
        hintCount.SetActive(false);

        hintObj.Popup(0.5f);
        yield return new WaitForSeconds(0.1f);
        hintCount.SetActive(true);
        hintCount.transform.Find("bg").gameObject.PopupFadeIn(0.5f);
        hintCount.transform.Find("text").gameObject.PopupFadeIn(0.5f);
        yield return new WaitForSeconds(0.5f);

        daily[index].transform.Find("hover/img").gameObject.SetActive(false);
        daily[index].transform.Find("hover").gameObject.FadeIn(0.5f);
        yield return new WaitForSeconds(0.2f);

        daily[index].transform.Find("hover/img").gameObject.FadeIn(0.5f);
        this.confirmButton.SetActive(true);

        // The callback runs only after every step has finished.
        if (callback != null)
        {
            callback();
        }
    }

    public void OnLeavePopup()
    {
    }
    #endregion

    #region Private
    private void OnClosePopup()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("AttendPopup");
    }

    /// <summary>
    /// Closes the popup the same way as OnClosePopup but without the click sound.
    /// </summary>
    private void OnEscape()
    {
        Scene.ClosePopup("AttendPopup");
    }
    #endregion
    #endregion
}
