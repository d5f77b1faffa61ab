/*
 * Grants and shows the hint reward for claimed quests. OnEnterPopup reads an object array tagged
 * "self" (one Data.Quest) or "all" (an array of complete-quest widgets). It marks each quest
 * received and saves it, credits the wallet, logs the supply and starts coClearPopupAnimation.
 * That coroutine plays the gift-opening sequence, then counts animationCount up from the old hint
 * total to the new one. OnLeavePopup requests quest sync and stops the star fades.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

using System.Security.Cryptography;

using Holoville.HOTween;
using Holoville.HOTween.Core;


using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Json;
using BMCommon;

public class QuestCompletePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]	private tk2dCamera cam;
    [SerializeField]    private GameObject curtain;

	public GameObject title;
	public GameObject desc;
	public GameObject hint;
	public GameObject gift;
	public GameObject ribbon;
	public GameObject btnRoot;
	public tk2dSprite clearstarbg;
	public tk2dSprite clearstarbg2;
	public GameObject coloredPaper;

	public tk2dTextMesh message1;
	public tk2dTextMesh message3;
	public tk2dTextMesh hintCount;

	public GameObject ribbonRoot;
	public GameObject messageRoot;

	public GameObject particle;
	public GameObject particleRoot;
	public tk2dTextMesh hintAnimationText;

	Data.Quest quest;

	/// <summary>
	/// Public so that HOTween can tween it by name; it holds the hint total shown as "x{n}" during
	/// the count-up.
	/// </summary>
	[HideInInspector] public int animationCount;


	#region IWidgetHandler
	public void DoDataExchange()
	{
	}
	#endregion

	#region IPopupWnd implementation
	public void OnEnterPopup(object param)
	{
		// Index 0 is the tag and index 1 the matching quest or widget array. Any other tag grants
		// nothing but still plays the animation.
		object[] paramList = (object[])param;
		if (((string)paramList[0]).Equals("self"))
		{
			quest = (Data.Quest)paramList[1];

			message1.text = string.Format("Completed the \"{0}\" Quest", quest.title);
			message1.Commit();

			// A count of 0 or 1 gives "Hint", while 2 and up gives "Hints".
			message3.text = quest.rewardCount <= 1 ? string.Format("{0} Hint", quest.rewardCount) : string.Format("{0} Hints", quest.rewardCount);
			message3.Commit();

			// This is read before Wallet.Gain so the counter starts at the old total: owning 5
			// with a reward of 3 shows "x5" and later counts to 8.
			animationCount = PriveLio.Wallet.GetItemCount("hint");

			hintAnimationText.text = string.Format("x{0}", animationCount);
			hintAnimationText.Commit();

			hintCount.text = string.Format("{0}", quest.rewardCount);
			hintCount.Commit();

			PriveLio.Wallet.Gain(quest.reward, quest.rewardCount, "quest");
			PriveLio.Wallet.Save();

			// 재화 로그 발송
			EconomyLog.SendEconomyLog(LOG_FROM.CLEAR_QUEST, LOG_TYPE.SUPPLY, quest.reward, quest.rewardCount);
            // A marker key is written before the quest record is saved and deleted after. If the
            // key is still present here, an earlier save did not finish, and the assert reports
            // which step set it.
            Debugger.Assert(PlayerPrefs.HasKey("save_assert_key") == false, PlayerPrefs.GetString("save_assert_key"));
            PlayerPrefs.SetString("save_assert_key", "QuestCompletePopupHandler.OnEnterPopup1");
            PlayerPrefs.Save();
			quest.record.isRecive = true;
			quest.SaveContext();
            PlayerPrefs.DeleteKey("save_assert_key");
            PlayerPrefs.Save();
		}
		else if (((string)paramList[0]).Equals("all"))
		{
			QuestCompleteWidgetHandler[] quests = (QuestCompleteWidgetHandler[])paramList[1];

			message1.text = string.Format("Completed the {0} Quests", quests.Length);
			message1.Commit();

			int totalReward = 0;
			for (int idx = 0; idx < quests.Length; idx++)
			{
				totalReward += quests[idx].data.rewardCount;
                Debugger.Assert(PlayerPrefs.HasKey("save_assert_key") == false, PlayerPrefs.GetString("save_assert_key"));
                PlayerPrefs.SetString("save_assert_key", "QuestCompletePopupHandler.OnEnterPopup2");
                PlayerPrefs.Save();
				quests[idx].data.record.isRecive = true;
				quests[idx].data.SaveContext();
                PlayerPrefs.DeleteKey("save_assert_key");
                PlayerPrefs.Save();
			}

			message3.text = totalReward <= 1 ? string.Format("{0} Hint", totalReward) : string.Format("{0} Hints", totalReward);
			message3.Commit();

			animationCount = PriveLio.Wallet.GetItemCount("hint");

			hintAnimationText.text = string.Format("x{0}", animationCount);
			hintAnimationText.Commit();

			hintCount.text = string.Format("{0}", totalReward);
			hintCount.Commit();

			// The summed total is credited under the first widget's reward item, so the array
			// needs at least one entry. QuestPopupHandler opens this popup only when it has
			// complete widgets.
			PriveLio.Wallet.Gain(quests[0].data.reward, totalReward, "quest");
			PriveLio.Wallet.Save();

			// 재화 로그 발송
			EconomyLog.SendEconomyLog(LOG_FROM.CLEAR_QUEST, LOG_TYPE.SUPPLY, quests[0].data.reward, totalReward);
		}
		StartCoroutine(coClearPopupAnimation());

		CommonAnimation.StartFadeInOutAnimation(clearstarbg, 1);
		CommonAnimation.StartFadeInOutAnimation(clearstarbg2, 1.2f);
	}
	
	public void OnLeavePopup()
	{
		// Requests a load and then a save of all quest data, then stops the fades that
		// OnEnterPopup started.
		FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_QUESTALL);
		FacebookSync.RequestMessage(SYNC_KIND.SYNC_SAVE_QUESTALL);
		CommonAnimation.StopFadeInOutAnimation(clearstarbg);
		CommonAnimation.StopFadeInOutAnimation(clearstarbg2);
	}
	#endregion

	
	void OnClickClose()
	{
		BMSoundHelper.Play("se_btnclick", false, 1.0f);
		Scene.ClosePopup("QuestCompletePopup");
	}
	
	void OnClickOk()
	{
		BMSoundHelper.Play("se_btnclick", false, 1.0f);
		Scene.ClosePopup("QuestCompletePopup");
	}

	/// <summary>
	/// The ribbon stretches in, then the gift pops and the stars follow. The gift bounces, shakes
	/// and scales to 1.2 as particles and confetti appear, then it swaps to the hint. The ribbon
	/// slides up to y 3.25 while the message grows, and the count-up starts after about 2 s of
	/// waits.
	/// </summary>
	IEnumerator coClearPopupAnimation()
	{
		BMSoundHelper.Play("se_questreward", false, 1.0f);

		// These lines reset the starting pose so that each later tween grows its object from zero
		// scale.
		ribbonRoot.transform.localPosition = new Vector3(ribbonRoot.transform.localPosition.x, 0, ribbonRoot.transform.localPosition.z);
		messageRoot.transform.localScale = Vector3.zero;
		gift.gameObject.transform.localScale =  Vector3.zero;
		clearstarbg.gameObject.transform.localScale = Vector3.zero;
		clearstarbg2.gameObject.transform.localScale = Vector3.zero;

		coloredPaper.SetActive(false);
		gift.gameObject.SetActive(true);
		hint.gameObject.SetActive(false);

		ribbon.gameObject.transform.localScale = new Vector3(0, 0.5f, 1);
		HOTween.To(ribbon.transform, 0.3f, new TweenParms()
		           .Prop("localScale", new Vector3(1, 1, 1))
		           .Ease(EaseType.EaseOutBack)
		           );
		yield return new WaitForSeconds(0.2f);

		gift.gameObject.Popup(0.5f);
		{
			yield return new WaitForSeconds(0.1f);

			clearstarbg.gameObject.Popup(0.5f);
			clearstarbg2.gameObject.Popup(0.5f);

			yield return new WaitForSeconds(0.5f);

			Sequence seq = new Sequence();
			seq.Insert(0, gift.gameObject.Bounce(0.2f, 2, 0.2f));
			seq.Insert(0, gift.gameObject.ShakeRot(1f, 7f));
			gift.transform.localRotation = Quaternion.identity;
			seq.Play();

			yield return new WaitForSeconds(0.4f);

			HOTween.To(gift.transform, 0.2f, new TweenParms()
			           .Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))
			           .Ease(EaseType.EaseInBack)
			           );
			GameObject obj = Instantiate(particle);
			obj.transform.parent = particleRoot.gameObject.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.GetComponent<ParticleEmitter>().emit = true;

			BMSoundHelper.Play("se_gethint", false, 1.0f);
			coloredPaper.SetActive(true);

			yield return new WaitForSeconds(0.1f);

			gift.gameObject.SetActive(false);
			hint.gameObject.SetActive(true);

			yield return new WaitForSeconds(0.2f);

			HOTween.To(ribbonRoot.transform, 0.3f, new TweenParms()
			           .Prop("localPosition", 
			      		new Vector3(ribbonRoot.transform.localPosition.x, 3.25f, ribbonRoot.transform.localPosition.z))
			           .Ease(EaseType.EaseOutBack)
			           );
			HOTween.To(messageRoot.transform, 0.3f, new TweenParms()
			           .Prop("localScale", Vector3.one)
			           .Ease(EaseType.EaseOutBack)
			           );

			yield return new WaitForSeconds(0.5f);

			// The target is read after Gain, so the value moves from the old total to the new one
			// over 0.3 s.
			HOTween.To(this, 0.3f, new TweenParms()
					   .Prop("animationCount", PriveLio.Wallet.GetItemCount("hint"))
	    	       		.OnUpdate(OnCountUpdateCallback)
					   );
		}
	}

	/// <summary>
	/// This runs on each tween update and redraws the counter from the current animationCount.
	/// </summary>
	void OnCountUpdateCallback()
	{
		hintAnimationText.text = string.Format("x{0}", animationCount);
		hintAnimationText.Commit();
	}

	/// <summary>
	/// Escape closes the popup like the buttons do, but without the click sound.
	/// </summary>
	void OnEscape ()
	{
		Scene.ClosePopup("QuestCompletePopup");
	}
}
