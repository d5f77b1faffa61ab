/*
 * Asks whether to retry a time-attack game. OK closes the popup with true and logs a retry event.
 * When a video ad is available and the network is reachable, the ad plays first. Its callback then
 * queues the retry on MainThreadKeeper whatever the success value.
 */
using UnityEngine;
using PriveLio;

public class TimeAttackRetryPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

	#region IPopupWnd implementation

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
	}

	#endregion

    void HandleOnClickOKButton()
    {
        BMSoundHelper.Play("se_btnclick");
        System.Action retryAction = () => {

            Scene.ClosePopup("TimeAttackRetryPopup", true );
            DWATTHelper.logEvent("TimeAttack", "Retry", string.Empty);
        };

        // If either check fails, the ad is skipped and the retry runs at once.
        if (VideoAdsPopupHandler.IsAvailableShowVideo() == false) {
            retryAction();
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable) {
            retryAction();
            return;
        }

        Context.AdManager.ShowVideo ("TimeAttack", success => {
            MainThreadKeeper.AddQueue(retryAction);
        }, 0);
    }

    void HandleOnClickCloseButton()
    {
        BMSoundHelper.Play("se_btnclick");
        // Closing with false declines the retry.
        Scene.ClosePopup("TimeAttackRetryPopup", false);    
    }

    void OnEscape () {
        HandleOnClickCloseButton();
    }
}
