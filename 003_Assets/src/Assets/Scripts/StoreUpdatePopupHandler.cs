/*
 * Tells the player a new version exists and offers to open the store. On entry the description
 * names the store: AppStore gets one name, and every other store type falls back to the other. The
 * update button opens the store through UncleBill and closes the popup. Closing does the same
 * without opening the store.
 */
using UnityEngine;
using GalriZo;
using Holoville.HOTween;
using PriveLio;

public class StoreUpdatePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    const string APP_NAME = "Block! Hexa";
    public tk2dTextMesh description;
    public GameObject curtain;
    #region IPopupWnd implementation

    public void DoDataExchange() {
    }

    public void OnEnterPopup(object param) {
        UpdateDescription();
    }

    public void OnLeavePopup() {
    }

    #endregion

    void UpdateDescription() {
        if(Context.BMPlatform.storeType == PlatformContext.StoreType.AppStore) {
            description.text =
                string.Format ("New version is now available!\nUpdate from {0}\n& enjoy {1} more!",
                    "App Store",
                    APP_NAME);
        } else {
            description.text =
                string.Format ("New version is now available!\nUpdate from {0}\n& enjoy {1} more!",
                    "Google Play",
                    APP_NAME);
        }
    }

    void OnClickUpdateNow(tk2dUIItem item) {
        BMSoundHelper.Play("se_btnclick");
        PriveLio.Store.UncleBill.OpenStore(null, false);

        Scene.ClosePopup("StoreUpdatePopup");
    }

    void OnCloseUpdatePopup() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("StoreUpdatePopup");
    }
}
