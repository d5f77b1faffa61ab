/*
 * Shows a pushed gift message. OnEnterPopup stores the message, and SetPushMessage fills the
 * description, reward line, button text and reward icons from it. Pressing OK disables the button
 * and floats the "+amount" label up while fading it. When that finishes, the message is marked
 * used, and half a second later the popup closes and the message URL opens if it has one. The
 * Loading lock taken for a URL is released in that same delayed callback.
 */
using System;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;

using UnityEngine;


public class PushGiftPopupHandler : MonoBehaviour, IPopupWnd
{
	[SerializeField]
    private tk2dCamera cam;
    
    [SerializeField]
    private GameObject curtain;

	public TextMesh description;
	public tk2dTextMesh rewardInfo;
	public tk2dTextMesh btnText;
	public GameObject rewardObjectHint;
	public GameObject rewardObjectAdFree;
	public GameObject rewardObjectEtc;
	public GameObject btnClose;
	public tk2dTextMesh itemAniCount;
	public BoxCollider btnCollider;


	private PriveLio.ControlCenter.Msg msg;

	/// <summary>
	/// The rest position of the floating count, captured once so that each OK press restarts the
	/// animation from the same place.
	/// </summary>
	private Vector3 itemAniCountPos;

	/// <summary>
	/// The parsed reward amount. It stays 0 when there is no item or the amount cannot be parsed,
	/// which hides every reward icon and shows the close button.
	/// </summary>
	private int itemAmount;

	void Awake()
	{
		itemAniCountPos = itemAniCount.gameObject.transform.localPosition;
	}

    public void DoDataExchange()
    {
    }

	public void OnEnterPopup(object param)
    {
		msg = (PriveLio.ControlCenter.Msg)param;
		Debugger.Assert(msg != null, "PushMessagePopupHandler.OnEnterPopup : message is null");

		SetPushMessage();
    }

    public void OnLeavePopup()
    {
    }
    
    private void OnClickClose()
	{
		BMSoundHelper.Play ("se_btnclick", false);
        Scene.ClosePopup("PushGiftPopup", null);
    }

    private void OnEscape()
    {
        OnClickClose();
    }
    
    private void OnClickOK()
	{
		BMSoundHelper.Play ("se_btnclick", false);

		// Disabled so that further presses cannot restart the sequence. SetPushMessage is what
		// enables it again.
		btnCollider.enabled = false;
		SequenceParms parm = new SequenceParms();

		if( !string.IsNullOrEmpty(msg.url) )
		{
			Scene.Lock("Loading");
		}

		// Runs once the 1 s sequence has ended; the popup itself closes 0.5 s after that.
		parm.OnComplete(() => {
			PriveLio.ControlCenter.UseMessage(msg);
			TaskManager.DoSecondsAfter( ()=>{

				// 끝나면 창을 닫는다.
				Scene.ClosePopup("PushGiftPopup", null);
				
				
				if( !string.IsNullOrEmpty(msg.url) )
				{
					Application.OpenURL(msg.url);
					Platform.SetRecoverPoint("PushPopup");
					Scene.Unlock();
				}
				
				

			}, 0.5f );
			
		});

		itemAniCount.gameObject.SetActive( itemAmount>0 );

		Vector3 landPos = itemAniCountPos;
		itemAniCount.gameObject.transform.localPosition = itemAniCountPos;
		itemAniCount.color = Color.white;
		// The count rises one unit over 1 s and fades to transparent during the second half.
		landPos.y = itemAniCountPos.y + 1f;
		
		Sequence seq = new Sequence (parm);
		seq.Insert (0f, HOTween.To (itemAniCount.gameObject.transform, 1f, new TweenParms ().Prop ("localPosition", landPos)));
		seq.Insert (0.5f, HOTween.To (itemAniCount, 0.5f, new TweenParms ().Prop ("color", new Color (1f, 1f, 1f, 0f))));
		seq.Play();

    }

	void SetPushMessage()
	{
		// With neither an item nor a description, the texts and icons keep whatever they held, and
		// the button collider is not enabled here.
		if( string.IsNullOrEmpty( msg.item ) && string.IsNullOrEmpty( msg.desc) )
		{
			return;
		}

		bool isHintReward = "hint".Equals(msg.item);
		bool isAdFreeReward = "adfree".Equals(msg.item);
		bool isEtcReward = !(isHintReward || isAdFreeReward);

		// 응답결과를 표시
		Debugger.Log ("ControlCenter.ShowMessage - "+ msg.idx);

		string descText = WWW.UnEscapeURL(msg.desc);
		string tempAmount = string.Empty;

		itemAmount=0;

		// 보상 버튼에 대한 메시지 출력
		if( !string.IsNullOrEmpty( msg.item ) )
		{
			try{
				// A non-numeric amount throws here and leaves itemAmount at 0, but the reward text
				// below still uses the raw string.
				itemAmount = Convert.ToInt32(msg.amount);
				Debugger.Assert(itemAmount>0,"ControlCenter.ShowMessage amount is Zero");

				descText += (!string.IsNullOrEmpty( msg.desc) )? "\n" : string.Empty;
				tempAmount += itemAmount;
			}
			catch( Exception e)
			{
				Debugger.LogError("PushMessagePopup.SetPushMessage " + e.ToString() );
			}

			if (isHintReward) {
				// For example, amount "3" gives "x3 Hints", while "1", or an amount that failed to
				// parse, gives the singular.
				rewardInfo.text = "x" + msg.amount + " " + ( itemAmount <=1 ? "Hint" : "Hints");
			} else if (isAdFreeReward) {
				rewardInfo.text = "ad free!";
			} else {
				rewardInfo.text = "x" + msg.amount + " " + msg.item;
			}

			itemAniCount.text = "+" + msg.amount;
		}
		
		// 참가버튼에 대한 메시지 출력
		if (!string.IsNullOrEmpty (msg.url)) {
			btnText.text = "JOIN NOW";
		} else {
			btnText.text = "OK";
		}

		rewardObjectHint.SetActive ( isHintReward && itemAmount > 0 );
		rewardObjectAdFree.SetActive ( isAdFreeReward && itemAmount > 0 );
		rewardObjectEtc.SetActive ( isEtcReward && itemAmount > 0 );
		btnClose.SetActive (itemAmount <= 0);

		// Kept hidden until OnClickOK shows it, which happens only for a positive amount.
		itemAniCount.gameObject.SetActive (false);

		description.text = descText;
		btnCollider.enabled = true;
	}
}
