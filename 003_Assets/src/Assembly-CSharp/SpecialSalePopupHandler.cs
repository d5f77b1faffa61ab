/*
 * Shows a sale offer that grows out of a gift icon's screen position and shrinks back to it when
 * closed or after a purchase. Show and close both kill any running tween with the form's name and
 * build a new sequence with that ID, so the two never overlap.
 */
using PriveLio;
using Holoville.HOTween;
using System;
using UnityEngine;

public class SpecialSalePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private tk2dCamera cam;
	[SerializeField]
	private GameObject curtain;
	public GameObject form;
	public Transform bgTransform;
	public tk2dTextMesh price;
	
	private Vector3 giftIconPos;


	#region IHandlerBase Members
	public void DoDataExchange (){}
	#endregion
	
	#region IPopupWnd
	public void OnEnterPopup (object param)
	{
		SetItemPrice();
		// param must be an object[] whose first element is a boxed Vector3 screen point; anything
		// else makes a cast throw.
		var paramList = (object[])param;
		giftIconPos = cam.GetComponent<Camera>().ScreenToWorldPoint((Vector3)paramList[0]);
		AnimatePopupShow();
	}
	
	public void OnLeavePopup (){}
	#endregion

	void SetItemPrice()
	{
		price.text = ServerPrice.GetItemPrice("bigthanks");
		price.SetTextScale(7);
		price.Commit();
	}

	private void Close()
	{
		BMSoundHelper.Play ("se_btnclick");
		AnimatePopupClose(()=>{
			Scene.ClosePopup("SpecialSalePopup", false);
		});
	}

	void OnClickSale()
	{
		BMSoundHelper.Play ("se_btnclick");
		ShopItem item = Context.UncleBill.GetShopItemByID ("bigthanks");
		
		Scene.Lock ("Loading");
		StoreService.ProcessBuyItem(item, (bool succese) =>
		{
			Scene.Unlock();
			if(succese)
			{
				AnimatePopupClose(()=>{
					Scene.ClosePopup("SpecialSalePopup", true);
				});
			}
		}
		);
	}
	
	public void AnimatePopupShow()
	{
		HOTween.Kill(form.name);
		form.transform.localScale = Vector3.zero;
	
		form.transform.position = giftIconPos;

		Animate(0.8f, 0.5f, Vector3.one, bgTransform.position);
	}
	
	public void AnimatePopupClose(Action callback)
	{
		HOTween.Kill(form.name);
		
		Animate(0.5f, 0.3f, Vector3.zero, giftIconPos, callback);
	}
	
	private void Animate(float amplitude, float period, Vector3 targetScale, Vector3 destPos, Action callback = null)
	{
		SequenceParms parms = null;
		// When a callback is given, it runs when the sequence completes, so the popup closes only
		// after the shrink finishes.
		if(callback == null)
			parms = new SequenceParms().Id(form.name);
		else
			parms = new SequenceParms().Id(form.name).OnComplete(()=>{ if(callback != null) callback();});
		var sequence = new Sequence(parms);

		var ease = EaseType.Linear;
		// z is forced to 0 so the form stays in the plane at z 0, whatever depth
		// ScreenToWorldPoint or bgTransform gave.
		destPos.z = 0;
		TweenParms tmp = null;
		tmp = new TweenParms().Prop("localScale", targetScale).Ease(ease, amplitude, period);
		sequence.Insert(0.0f, HOTween.To(form.transform, 0.3f, tmp));

		tmp = new TweenParms().Prop("position", destPos);
		sequence.Insert(0.0f, HOTween.To(form.transform, 0.3f, tmp));

		sequence.Play();
	}

    private void OnEscape()
    {
        Close();
    }
}
