/*
 * Shows the end of a multiplayer match. It records the win or loss in saved user data and in both
 * MatchUser objects, saves, and chooses between the rematch and new-match buttons. It then shows
 * the old counts and switches to the new ones a second later. The buttons close the popup with a
 * RESULT value for the caller, and escape acts as close. The disconnect handlers can later replace
 * the rematch button with new match and set the status label.
 */
using UnityEngine;
using System.Collections;
using Data;
using PriveLio.Diagnostics;

public class MultiPlayResultPopupHandler : MonoBehaviour, IPopupWnd {
    /// <summary>
    /// This value is passed back through Scene.ClosePopup to say which button closed the popup.
    /// </summary>
    public enum RESULT
    {
        CLOSE,
        REMATCH,
        NEWMATCH
    }

    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject curtain;

    [SerializeField]
    private GameObject win,lose;
    
    [SerializeField]
    private tk2dTextMesh myName;
    [SerializeField]
    private tk2dSprite myCountry;
    [SerializeField]
    private tk2dTextMesh myWinCount;
    [SerializeField]
    private tk2dTextMesh myLoseCount;
    [SerializeField]
    private tk2dTextMesh oppName;
    [SerializeField]
    private tk2dSprite oppCountry;
    [SerializeField]
    private tk2dTextMesh oppWinCount;
    [SerializeField]
    private tk2dTextMesh oppLoseCount;

    [SerializeField]
    private GameObject newMatchBtn, reMatchBtn;

    [SerializeField]
    private tk2dTextMesh label;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        // Expected layout: [0] bool win, [1] local MatchUser, [2] opponent MatchUser, [3] bool
        // rematch allowed, and an optional [4] string for the status label.
        object[] args = param as object[];
        bool bWin = (bool)args[0];
        MultiPlaySceneHandler.MatchUser me = args[1] as MultiPlaySceneHandler.MatchUser;
        MultiPlaySceneHandler.MatchUser opp = args[2] as MultiPlaySceneHandler.MatchUser;
        bool reMatchable = (bool)args[3];
        if (bWin)
        {
            win.SetActive(true);
            lose.SetActive(false);
            // Both the saved record and the MatchUser objects are changed in place. MatchUser is a
            // reference type, so whoever passed them sees the updated counts.
            DataContainer<Data.Root>.Data.userdata.record.multiPlayWinCount++;

            me.win++;
            opp.lose++;
            BMSoundHelper.Play("se_packageclear", false);
        }
        else
        {
            win.SetActive(false);
            lose.SetActive(true);
            DataContainer<Data.Root>.Data.userdata.record.multiPlayLoseCount++;

            me.lose++;
            opp.win++;
            BMSoundHelper.Play("se_gethint", false);
        }

        // The marker key brackets the save: it is written before SaveContext and deleted after it.
        // If the key still exists on entry, an earlier save never reached the delete, and the
        // assert reports the location string stored in it.
        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "MultiPlayResultPopupHandler.OnEnterPopup");
        PlayerPrefs.Save();

        DataContainer<Data.Root>.Data.userdata.SaveContext();

        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        // When a rematch is allowed, only the rematch button shows; otherwise only the new-match
        // button shows.
        if (reMatchable)
        {
            newMatchBtn.SetActive(false);
            reMatchBtn.SetActive(true);
        }
        else
        {
            newMatchBtn.SetActive(true);
            reMatchBtn.SetActive(false);
        }

        myName.text = "me";
        myCountry.spriteName = me.countryCode;

        float nameScale = 0.5f;

        oppName.text = opp.name;
        oppName.scale = Vector3.one * (nameScale - (oppName.text.Length - 1) * 0.01f);
        oppCountry.spriteName = opp.countryCode;

        // The counts were already incremented above, so the side that changed is shown one lower
        // at first. For example, a win that took me.win from 4 to 5 shows 4 now and 5 once
        // CoResultAnimation runs.
        if (bWin)
        {
            myWinCount.text = (me.win - 1).ToString();
            myLoseCount.text = (me.lose).ToString();
            oppWinCount.text = (opp.win).ToString();
            oppLoseCount.text = (opp.lose - 1).ToString();
        }
        else
        {
            myWinCount.text = (me.win).ToString();
            myLoseCount.text = (me.lose - 1).ToString();
            oppWinCount.text = (opp.win - 1).ToString();
            oppLoseCount.text = (opp.lose).ToString();
        }
        myWinCount.scale = Vector3.one * (0.5f - Mathf.Max(myWinCount.text.Length - 3, 0) * 0.05f);
        myLoseCount.scale = Vector3.one * (0.5f - Mathf.Max(myLoseCount.text.Length - 3, 0) * 0.05f);
        oppWinCount.scale = Vector3.one * (0.5f - Mathf.Max(oppWinCount.text.Length - 3, 0) * 0.05f);
        oppLoseCount.scale = Vector3.one * (0.5f - Mathf.Max(oppLoseCount.text.Length - 3, 0) * 0.05f);


        // Without a fifth argument, the label is cleared rather than left with whatever text it
        // held.
        if (args.Length >= 5)
        {
            label.text = args[4] as string;
        }     
        else
        {
            label.text = string.Empty;
        }


        // The leaderboard is given me.win after the increment above.
        AchievementReporter.MultiPlayLeaderBoard(me.win);
        StartCoroutine(CoResultAnimation(me, opp));
    }

    /// <summary>
    /// Waits one second, then writes the final counts and recomputes each scale, because the digit
    /// count may have grown. For example, 99 to 100 keeps 0.5, but 999 to 1000 drops to 0.45.
    /// </summary>
    private IEnumerator CoResultAnimation(MultiPlaySceneHandler.MatchUser _me, MultiPlaySceneHandler.MatchUser _opp)
    {
        yield return new WaitForSeconds(1.0f);

        myWinCount.text = _me.win.ToString();
        myWinCount.scale = Vector3.one * (0.5f - Mathf.Max(myWinCount.text.Length - 3, 0) * 0.05f);
        myLoseCount.text = _me.lose.ToString();
        myLoseCount.scale = Vector3.one * (0.5f - Mathf.Max(myLoseCount.text.Length - 3, 0) * 0.05f);
        oppWinCount.text = _opp.win.ToString();
        oppWinCount.scale = Vector3.one * (0.5f - Mathf.Max(oppWinCount.text.Length - 3, 0) * 0.05f);
        oppLoseCount.text = _opp.lose.ToString();
        oppLoseCount.scale = Vector3.one * (0.5f - Mathf.Max(oppLoseCount.text.Length - 3, 0) * 0.05f);
    }


    public void OnLeavePopup()
    {
    }

    /// <summary>
    /// Hides the rematch button in favour of new match and overwrites any label text with the
    /// disconnect notice.
    /// </summary>
    private void OnPeersDisConnected()
    {
        newMatchBtn.SetActive(true);
        reMatchBtn.SetActive(false);
        label.text = "Your opponent has been lost connection.";
    }

    private void OnMeDisConnected()
    {
        newMatchBtn.SetActive(true);
        reMatchBtn.SetActive(false);
        label.text = "You have lost connection.";
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("MultiPlayResultPopup", RESULT.CLOSE);
    }

    private void OnClickReMatch()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("MultiPlayResultPopup", RESULT.REMATCH);
        DWATTHelper.logEvent("OnClickReMatch", "1", string.Empty);
    }

    private void OnClickNewMatch()
    {
        BMSoundHelper.Play("se_btnclick", false);
        Scene.ClosePopup("MultiPlayResultPopup", RESULT.NEWMATCH);
    }

    /// <summary>
    /// Escape is handled as a plain close, so the popup returns RESULT.CLOSE.
    /// </summary>
    private void OnEscape()
    {
        OnClickClose();
    }
}
