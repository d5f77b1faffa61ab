/*
 * Fills a pre-match card with both players' country sprites and win and loss counts, shrinking
 * long numbers and the opponent's name so they fit, then closes itself two seconds later.
 * OnEnterPopup expects an object array holding the local player's MatchUser first and the
 * opponent's second.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;

public class MultiPlayReadyPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject curtain;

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
    
    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        object[] args = param as object[];

        MultiPlaySceneHandler.MatchUser me = args[0] as MultiPlaySceneHandler.MatchUser;
        MultiPlaySceneHandler.MatchUser opp = args[1] as MultiPlaySceneHandler.MatchUser;

        myName.text = "me";
        myCountry.spriteName = me.countryCode;
        myWinCount.text = me.win.ToString();
        // Counts of up to three digits keep scale 0.5, and each extra digit takes 0.05 off. For
        // example, a win count of 12345 is drawn at 0.4.
        myWinCount.scale = Vector3.one * (0.5f - Mathf.Max(myWinCount.text.Length - 3, 0) * 0.05f);
        myLoseCount.text = me.lose.ToString();
        myLoseCount.scale = Vector3.one * (0.5f - Mathf.Max(myLoseCount.text.Length - 3, 0) * 0.05f);

        float nameScale = 0.5f;

        oppName.text = opp.name;
        // The name scale drops 0.01 for each character after the first, so an 11-character name is
        // drawn at 0.4.
        oppName.scale = Vector3.one * (nameScale - (oppName.text.Length - 1) * 0.01f);
        oppCountry.spriteName = opp.countryCode;
        oppWinCount.text = opp.win.ToString();
        oppWinCount.scale = Vector3.one * (0.5f - Mathf.Max(oppWinCount.text.Length - 3, 0) * 0.05f);
        oppLoseCount.text = opp.lose.ToString();
        oppLoseCount.scale = Vector3.one * (0.5f - Mathf.Max(oppLoseCount.text.Length - 3, 0) * 0.05f);

        // The popup closes on a timer rather than on input, so this class has no click handler.
        StartCoroutine(CoClose());
    }

    public void OnLeavePopup()
    {
    }
    
    private IEnumerator CoClose()
    {
        yield return new WaitForSeconds(2.0f);
        Scene.ClosePopup("MultiPlayReadyPopup", null);
    }
}
