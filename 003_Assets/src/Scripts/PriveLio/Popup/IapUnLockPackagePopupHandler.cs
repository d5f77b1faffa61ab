/*
 * Handles the popup that offers to unlock the current package by in-app purchase. OnEnterPopup
 * caches the package and shows its name, the stars still missing and the store price. A buy tap
 * looks up the shop item and runs the purchase under a scene lock. On success it unlocks and saves
 * the package record, then closes with true.
 */
using UnityEngine;
using PriveLio;
using BMCommon;
using Diagnostics = PriveLio.Diagnostics;

/// <summary>
/// IapUnLockPackagePopup.prefab 핸들러
/// </summary>
public class IapUnLockPackagePopupHandler : MonoBehaviour, IPopupWnd
{
	#region Attributes

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh nameText;

	public tk2dTextMesh starCount;

	public tk2dTextMesh itemPrice;

	private Data.Package data;

	#endregion // Attributes

	#region IPopupWnd Members

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		data = DataContainer<Data.Root>.Data.currentPackage;
		
		nameText.text = data.display;
		
		// Missing stars are the unlock target as an integer minus the current star count; a target
		// of 30 with 22 stars shows 8.
		starCount.text = string.Format("{0}", System.Convert.ToInt32(data.unLockTarget) - DataContainer<Data.Root>.Data.StarCount());
		starCount.Commit();
		
		string price = ServerPrice.GetItemPrice(data.iap);
		itemPrice.text = price;
		itemPrice.Commit();
		
		itemPrice.SetTextScale(7);
	}

	public void OnLeavePopup()
	{
	}

	#endregion // IPopupWnd Members

	#region Event Handlers

	private void OnClick_buy()
	{
		BMSoundHelper.Play("se_btnclick");

		if (DataContainer<Data.Root>.Data.currentPackage.iap == null)
			return;

		ShopItem item = Context.UncleBill.GetShopItemByID(DataContainer<Data.Root>.Data.currentPackage.iap);

		Scene.Lock("Loading");
		
		StoreService.ProcessBuyItem(item, (bool succese) => {
			Scene.Unlock();
			
			if (succese)
			{
				// A marker key brackets the record save. It must be absent on entry, is set to
				// name this call, and is deleted once SaveContext returns, so a leftover marker
				// flags a save that did not finish.
				Diagnostics.Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
				PlayerPrefs.SetString("save_assert_key", "IapUnLockPackagePopupHandler.OnClick_buy");
				PlayerPrefs.Save();
				
				data.record.isLocked = false;
				data.record.isNewUnlock = true;
				data.SaveContext();
				
				PlayerPrefs.DeleteKey("save_assert_key");
				PlayerPrefs.Save();
				
                Scene.ClosePopup("IapUnLockPackagePopup", true);
			}
		});
	}

	private void OnClick_close()
	{
		BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("IapUnLockPackagePopup", false);
	}
	
	private void OnEscape()
	{
        Scene.ClosePopup("IapUnLockPackagePopup", false);
	}
	#endregion // Event Handlers
}
