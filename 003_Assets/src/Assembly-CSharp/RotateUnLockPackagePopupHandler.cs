/*
 * Offers the rotate mode for purchase, showing its server price and the number of stars the player
 * still lacks. Buying locks the scene under "Loading" until the store reports back.
 */
using UnityEngine;
using Data;
using PriveLio;

public class RotateUnLockPackagePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
		private Camera cam;

	[SerializeField]
		private GameObject curtain;

	public tk2dTextMesh itemPrice;
	public tk2dTextMesh starCount;

	#region IHandlerBase implementation
	public void DoDataExchange ()
	{
	}
	#endregion

	#region IPopupWnd implementation
	public void OnEnterPopup (object param)
	{
		itemPrice.text = ServerPrice.GetItemPrice("rotatemode");
		itemPrice.Commit();
		itemPrice.SetTextScale(7);

		// Shows the stars still needed: with an unlock count of 30 and 12 stars held, it shows 18.
		starCount.text = string.Format("{0}", SingletonMonoBehaviour<Director>.Instance.rotateUnlockCount - DataContainer<Data.Root>.Data.StarCount());
		starCount.Commit ();
	}
		
	public void OnLeavePopup ()
	{
	}
	#endregion

	private void OnClick_buy()
	{
		BMSoundHelper.Play ("se_btnclick");

		ShopItem item = Context.UncleBill.GetShopItemByID ("rotatemode");

		Scene.Lock ("Loading");
		StoreService.ProcessBuyItem(item , (bool succese) =>
			{
				// The scene is unlocked before the result is checked, so a failed purchase also
				// unlocks. Only success closes the popup with true.
				Scene.Unlock();
				if(succese)
					Scene.ClosePopup("RotateUnLockPackagePopup", true);
			}
		);
	}
		
    private void OnClick_close()
    {
		BMSoundHelper.Play ("se_btnclick");
		Scene.ClosePopup("RotateUnLockPackagePopup", false);
    }

    private void OnEscape()
    {
		Scene.ClosePopup("RotateUnLockPackagePopup", false);
    }
}
