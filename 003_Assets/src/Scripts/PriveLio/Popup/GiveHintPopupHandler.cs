/*
 * Shows the reward popup that grants free hints for an ad view or a Facebook like, and animates
 * the gift opening. OnEnterPopup reads the param as a KIND and sets the texts. It stores the
 * current hint count in animationCount, then grants the hints, saves the wallet and requests a
 * hint-count sync save. coClearPopupAnimation then plays a timed series of tweens. It ends by
 * tweening animationCount from the old count to the new one, and OnCountUpdateCallback writes each
 * step to the label. OnLeavePopup stops the two star-background fades started on entry.
 */
using System.Collections;
using BMCommon;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// GiveHintPopup.prefab 핸들러
/// </summary>
public class GiveHintPopupHandler : MonoBehaviour, IPopupWnd
{
	#region Attributes

	[SerializeField]
	private tk2dCamera cam;

	[SerializeField]
	private GameObject curtain;
	
	#endregion // Attributes

	/// <summary>
	/// Reward sources. AD and any value outside the named cases fall to the default text and a
	/// one-hint grant.
	/// </summary>
	public enum KIND
	{
		AD,				// 보상형 전면광고 보기
		VIDEOAD_HINT1,	// 보상형 동영상 보기 (힌트 1개)
		VIDEOAD_HINT2,	// 보상형 동영상 보기 (힌트 2개)
		FACEBOOKLIKE,	// 페이스북 Like
	}

	#region IPopupWnd Members
	public GameObject title;
	public GameObject desc;
	public GameObject hint;
	public GameObject gift;
	public GameObject ribbon;
	public GameObject btnRoot;
	public tk2dSprite clearstarbg;
	public tk2dSprite clearstarbg2;
	public GameObject coloredPaper;
	public GameObject ribbonRoot;
	public GameObject messageRoot;
	public GameObject particle;
	public GameObject particleRoot;
	public tk2dTextMesh hintAnimationText;
	public tk2dTextMesh ribbonHintCountText;
	public tk2dTextMesh titleText;
	public tk2dTextMesh messageText;
	/// <summary>
	/// Hint count shown in the label. The count tween addresses this field by its name string, so
	/// renaming it breaks the animation.
	/// </summary>
	[HideInInspector]public int animationCount;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		titleText.text = "SURPRISE GIFT";
		messageText.text = "Thank you for watching\nour advertisement!";
		ribbonHintCountText.text = "1";
		
		// The param must be a boxed KIND; a null param throws on this unboxing cast.
		switch((KIND)param)
		{
		case KIND.VIDEOAD_HINT1:
			titleText.text = "You got 1 hint!";
			messageText.text = "Thank you for enjoying\nBlock Hexa Puzzle!";
			break;
		case KIND.VIDEOAD_HINT2:
			titleText.text = "You got 2 hints!";
			messageText.text = "Thank you for enjoying\nBlock Hexa Puzzle!";
			ribbonHintCountText.text = "2";
			break;
		case KIND.FACEBOOKLIKE:
			titleText.text = "You got 5 hints!";
			messageText.text = "Thank you for liking us on Facebook!";
			ribbonHintCountText.text = "5";
			break;
		default:
			titleText.text = "SURPRISE GIFT";
			messageText.text = "Thank you for watching\nour advertisement!";
			break;
		}
		
		// Read before the grant below, so the label starts at the old count. With 3 hints and
		// VIDEOAD_HINT2 it shows x3 and later counts up to x5.
		animationCount = PriveLio.Wallet.GetItemCount("hint");
		hintAnimationText.text = string.Format("x{0}", animationCount);
		hintAnimationText.Commit();
		
		if ((KIND)param == KIND.FACEBOOKLIKE)
		{
			PriveLio.Wallet.Gain("hint", 5, "ads");
		}
		else if ((KIND)param == KIND.VIDEOAD_HINT2)
		{
			PriveLio.Wallet.Gain("hint", 2, "ads");
		}
		else
		{
			PriveLio.Wallet.Gain("hint", 1, "ads");
		}
		PriveLio.Wallet.Save();
		// The wallet is saved before the hint-count sync save is requested; no callback is taken.
		FacebookSync.RequestMessage(SYNC_KIND.SYNC_SAVE_HINTCOUNT);
		
		StartCoroutine(coClearPopupAnimation());
		CommonAnimation.StartFadeInOutAnimation(clearstarbg, 1);
		CommonAnimation.StartFadeInOutAnimation(clearstarbg2, 1.2f);
	}

	public void OnLeavePopup()
	{
		CommonAnimation.StopFadeInOutAnimation(clearstarbg);
		CommonAnimation.StopFadeInOutAnimation(clearstarbg2);
	}

	#endregion // IPopupWnd Members

	#region Event Handlers

	private void OnClickGet()
	{
		BMSoundHelper.Play("se_btnclick");

		DWATTHelper.logEvent("CustomEvent", "SURPRISEGIFT", string.Empty);
		
        Scene.ClosePopup("GiveHintPopup");
	}
	
	private IEnumerator coClearPopupAnimation()
	{
		BMSoundHelper.Play("se_questreward");
		// Puts the animated parts at their start: ribbon lowered to y 0, message, gift and star
		// backgrounds scaled to zero, confetti hidden.
		ribbonRoot.transform.localPosition = new Vector3(ribbonRoot.transform.localPosition.x, 0, ribbonRoot.transform.localPosition.z);
		messageRoot.transform.localScale = Vector3.zero;
		gift.gameObject.transform.localScale = Vector3.zero;
		clearstarbg.gameObject.transform.localScale = Vector3.zero;
		clearstarbg2.gameObject.transform.localScale = Vector3.zero;
		coloredPaper.SetActive(false);

		gift.gameObject.SetActive(true);
		hint.gameObject.SetActive(false);
		
		ribbon.gameObject.transform.localScale = new Vector3(0,0.5f,1);
		HOTween.To (ribbon.transform, 0.3f, new TweenParms ().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
		
		yield return new WaitForSeconds(0.2f);
		
		gift.gameObject.Popup(0.5f);
		
		yield return new WaitForSeconds(0.1f);
		
		clearstarbg.gameObject.Popup(0.5f);
		clearstarbg2.gameObject.Popup(0.5f);
		
		yield return new WaitForSeconds(0.5f);
		
		Sequence seq = new Sequence ();
		seq.Insert (0, gift.gameObject.Bounce(0.2f, 2));
		seq.Insert (0, gift.gameObject.ShakeRot(1, 7));
		// Rotation is reset after the tweens are inserted but before Play, so the shake starts
		// from upright.
		gift.transform.localRotation = Quaternion.identity;
		seq.Play ();
		
		yield return new WaitForSeconds(0.4f);
		
		HOTween.To (gift.transform, 0.2f, new TweenParms ().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Ease(EaseType.Linear));
		
		// Each time the animation runs, a fresh particle copy is parented under particleRoot at
		// its origin and set emitting.
		GameObject p = GameObject.Instantiate(particle);
		p.transform.parent = particleRoot.gameObject.transform;
		p.transform.localPosition = Vector3.zero;
		p.GetComponent<ParticleEmitter>().emit = true;

		BMSoundHelper.Play("se_gethint");
		
		coloredPaper.SetActive(true);
		
		yield return new WaitForSeconds(0.1f);

		gift.gameObject.SetActive(false);
		hint.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(0.2f);

		HOTween.To (ribbonRoot.transform, 0.3f, new TweenParms ().Prop("localPosition", new Vector3(ribbonRoot.transform.localPosition.x, 3.25f, ribbonRoot.transform.localPosition.z)).Ease(EaseType.EaseOutBack));
		HOTween.To (messageRoot.transform, 0.3f, new TweenParms ().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
		
		yield return new WaitForSeconds(0.5f);
		
		// The wallet count, which now includes the grant, is the tween target, and each update
		// redraws the label.
		HOTween.To (this, 0.3f, new TweenParms ().Prop ("animationCount", PriveLio.Wallet.GetItemCount("hint")).OnUpdate(OnCountUpdateCallback));
	}

	private void OnCountUpdateCallback()
	{
		hintAnimationText.text = string.Format("x{0}", animationCount);
		hintAnimationText.Commit();
	}

	private void OnEscape()
	{
		OnClickGet();
	}
	#endregion // Event Handlers
}
