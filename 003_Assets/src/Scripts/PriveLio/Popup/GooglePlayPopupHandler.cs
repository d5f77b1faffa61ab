/*
 * Runs the social platform popup with leaderboard, achievement and sign-out buttons. SetBtn and
 * the sign-in and sign-out handlers switch each button against its Off counterpart according to
 * the network and sign-in state. Leaderboard and achievement taps first lock the scene and
 * authenticate if the local user is not signed in. Then they call AchievementReporter.SyncSocial,
 * and only in its callback do they unlock, open the platform UI and report to QuestReporter.
 */
using UnityEngine;
using PriveLio;

/// <summary>
/// GooglePlayPopup.prefab 핸들러
/// </summary>
public class GooglePlayPopupHandler : MonoBehaviour, IPopupWnd
{
	#region Attributes

	[SerializeField]
	private PlaneMeshObject bg;

	[SerializeField]
	private tk2dCamera cam;

	public GameObject achievement;
	public GameObject achievementOff;
	public GameObject leaderboard;
	public GameObject leaderboardOff;
	public GameObject signIn;
	public GameObject signOut;

	#endregion // Attributes

	#region IPopupWnd Members

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		SetBtn();
	}

	public void OnLeavePopup()
	{
	}

	#endregion // IPopupWnd Members

	#region Event Handlers

	private void OnClick_Form_btn_Leaderboard()
	{
		BMSoundHelper.Play("se_btnclick");
		
		// With no network the tap ends after the click sound, without taking a lock.
		if(Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		// A signed-in user gets the sync and the UI at once. Otherwise authentication runs first,
		// and on failure the lock is released and nothing opens.
		if (Social.localUser.authenticated)
		{
			Scene.Lock("Loading");
			AchievementReporter.SyncSocial(() => {
				Scene.Unlock();
				PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
				QuestReporter.SigninPlatform();
				QuestReporter.VisitLeaderBoardOrAchievement ();
			});
		}
		else
		{
			Scene.Lock("Loading");
			PriveLio.Context.SocialPlatformBase.Authenticate((bool success) => {
				if (success)
				{
					Debug.Log("SocialInit success");
					
					AchievementReporter.SyncSocial(() => {
						Scene.Unlock();
						PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
						QuestReporter.SigninPlatform();
						QuestReporter.VisitLeaderBoardOrAchievement ();
					});
				}
				else
				{
					Scene.Unlock();
					Debug.LogWarning("SocialInit Fail");
				}
			});
		}
	}

	private void OnClick_Form_btn_Achievement()
	{
		BMSoundHelper.Play("se_btnclick");
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		if (Social.localUser.authenticated)
		{
			Scene.Lock("Loading");
			
			AchievementReporter.SyncSocial(() => {
				Scene.Unlock();
				PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
				QuestReporter.SigninPlatform();
				QuestReporter.VisitLeaderBoardOrAchievement ();
			});
		}
		else
		{
			Scene.Lock("Loading");
			
			PriveLio.Context.SocialPlatformBase.Authenticate((bool success) => {
				if (success)
				{
					Debug.Log("SocialInit success");
					
					AchievementReporter.SyncSocial(() => {
						Scene.Unlock();
						PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
						QuestReporter.SigninPlatform();
						QuestReporter.VisitLeaderBoardOrAchievement ();
					});
				}
				else
				{
					Scene.Unlock();
					Debug.LogWarning("SocialInit Fail");
				}
			});
		}
	}

	private void OnClick_Form_btn_Close()
	{
		BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("GooglePlayPopup");
	}

	private void OnClick_Form_btn_SignOut()
	{
		BMSoundHelper.Play("se_btnclick");
		PriveLio.Context.SocialPlatformBase.UnAuthenticate();
		// Shows the Off buttons and hides sign-out without waiting on UnAuthenticate; the sign-in
		// button is left as it is.
		achievement.SetActive(false);
		achievementOff.SetActive(true);
		leaderboard.SetActive(false);
		leaderboardOff.SetActive(true);
		signOut.SetActive(false);
	}
	
	private void OnClick_Form_btn_SignIn()
	{
		BMSoundHelper.Play("se_btnclick");
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		Scene.Lock("Loading");
		
		// Both results release the lock. Success shows the active buttons and sign-out, failure
		// the Off buttons.
		PriveLio.Context.SocialPlatformBase.Authenticate((bool success) => {
			if (success)
			{
				Scene.Unlock();
				achievement.SetActive(true);
				achievementOff.SetActive(false);
				leaderboard.SetActive(true);
				leaderboardOff.SetActive(false);
				signOut.SetActive(true);
			}
			else
			{
				Scene.Unlock();
				achievement.SetActive(false);
				achievementOff.SetActive(true);
				leaderboard.SetActive(false);
				leaderboardOff.SetActive(true);
				signOut.SetActive(false);
			}
		});
	}

	private void SetBtn ()
	{
		// Sign-in is always hidden here. The active buttons need both a network and an
		// authenticated user; otherwise the Off buttons show.
		signIn.SetActive (false);

		if(Application.internetReachability != NetworkReachability.NotReachable && Social.localUser.authenticated)
		{
			achievement.SetActive(true);
			achievementOff.gameObject.SetActive(false);
			leaderboard.SetActive(true);
			leaderboardOff.SetActive(false);
			signOut.SetActive(true);
		}
		else
		{
			achievement.SetActive(false);
			achievementOff.SetActive(true);
			leaderboard.SetActive(false);
			leaderboardOff.SetActive(true);
			signOut.SetActive(false);
		}
	}

	/// <summary>
	/// On resume the buttons are refreshed after 0.8 seconds through Invoke by method name, so
	/// SetBtn must keep its name.
	/// </summary>
	void OnApplicationPause (bool paused)
	{
		if (!paused)
			Invoke ("SetBtn", 0.8f);
	}
	
	/// <summary>
	/// Same as the close button, click sound included.
	/// </summary>
	private void OnEscape()
	{
		BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("GooglePlayPopup");
	}
	#endregion // Event Handlers
}
