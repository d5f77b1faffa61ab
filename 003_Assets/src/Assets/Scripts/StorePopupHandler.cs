/*
 * Runs the store popup: prices for ad removal and three hint packs, the player's hint count, buy
 * and restore buttons, and a like button. OnEnterPopup subscribes OnChangedItem to
 * Wallet.itemChangedCallback and OnLeavePopup removes it, so the count label follows wallet
 * changes only while the popup is open. Each purchase or restore locks the scene with "Loading",
 * hands the work to StoreService, and unlocks in the result callback. Successful purchases are
 * reported to QuestReporter.
 */
using UnityEngine;
using BMCommon;
using Holoville.HOTween;
using PriveLio;
using Debugger = PriveLio.Diagnostics.Debugger;

public class StorePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    [SerializeField]
    tk2dCamera cam;
    [SerializeField]
    GameObject curtain;
    public GameObject removeads;
    public GameObject removeadsdisable;
    public tk2dTextMesh removeadsitemPrice;

    public tk2dTextMesh hint10itemPrice;
    public tk2dTextMesh hint55itemPrice;
    public tk2dTextMesh hint110itemPrice;
    public tk2dTextMesh hotItemPrice;
    public tk2dTextMesh bestItemPrice;

    public tk2dTextMesh hintcount;

    public GameObject restoreButton;

    /// <summary>
    /// Only the key's presence matters: once OnClickFacebookLike stores it, every later entry hides
    /// the like button instead of animating it.
    /// </summary>
    private const string FACEBOOK_LIKE_KEY = "facebook_like_key";
    [SerializeField] private Transform facebookLike = null;

    #region IPopupWnd Members

    /// <summary>
    /// Owning at least one adfree item swaps the buy button for its disabled twin; zero shows the
    /// buy button.
    /// </summary>
    public void DoDataExchange() {
        int removead = Wallet.GetItemCount("adfree");
        if(removead > 0)
        {
            removeads.SetActive(false);
            removeadsdisable.SetActive(true);
        }
        else
        {
            removeads.SetActive(true);
            removeadsdisable.SetActive(false);
        }
        SetText();
    }

    public void OnEnterPopup(object param) {
        Wallet.itemChangedCallback += OnChangedItem;

        SetItemPrice();
        if (PlayerPrefs.HasKey(FACEBOOK_LIKE_KEY) == true)
        {
            facebookLike.gameObject.SetActive(false);
        }
        else
        {
            AnimationFacebookLike();
        }

        UpdateRestoreButtonStateWithStore(Context.BMPlatform.storeType);
    }

    public void OnLeavePopup() {
        Wallet.itemChangedCallback -= OnChangedItem;
        // Puts the like button back at y -4.8, so the next AnimationFacebookLike tween to y -9.7
        // starts from the same point.
        facebookLike.localPosition = new Vector3(0, -4.8f, 10);
    }

    #endregion

    /// <summary>
    /// The hot and best labels copy the hint55 and hint110 price strings. Every label is set to
    /// text scale 5.
    /// </summary>
    void SetItemPrice() {
        removeadsitemPrice.text = ServerPrice.GetItemPrice("adfree");
        removeadsitemPrice.SetTextScale(5);

        hint10itemPrice.text = ServerPrice.GetItemPrice("hint10");
        hint10itemPrice.SetTextScale(5);

        hint55itemPrice.text = ServerPrice.GetItemPrice("hint55");
        hotItemPrice.text = hint55itemPrice.text;
        hotItemPrice.SetTextScale(5);
        hint55itemPrice.SetTextScale(5);
        hint110itemPrice.text = ServerPrice.GetItemPrice("hint110");
        bestItemPrice.text = hint110itemPrice.text;
        bestItemPrice.SetTextScale(5);
        hint110itemPrice.SetTextScale(5);

        removeadsitemPrice.Commit();
        hint10itemPrice.Commit();
        hint55itemPrice.Commit();
        hint110itemPrice.Commit();
    }

    void OnClickRestore() {
        BMSoundHelper.Play("se_btnclick");
        // The lock is released in the callback whatever the success value, so a failed restore
        // does not leave the scene locked.
        Scene.Lock("Loading");

        StoreService.ProcessRestoreAllPurchases(success => {
            Scene.Unlock();
        });
    }

    void OnClickRemoveads() {
        BMSoundHelper.Play("se_btnclick");
        // If adfree is already owned, the click does nothing and no second purchase starts.
        int removead = Wallet.GetItemCount("adfree");

        if(removead > 0)
            return;

        ShopItem item = Context.UncleBill.GetShopItemByID( "adfree" );

        Scene.Lock("Loading");

        StoreService.ProcessBuyItem(item, succese=>
        {
            Scene.Unlock();

            // On success the buttons are swapped here, the same way DoDataExchange swaps them.
            if(succese == true) {
                removeads.SetActive(false);
                removeadsdisable.SetActive(true);

                QuestReporter.PurchaseaAdfree();
                
            }
        });

    }

    void OnClickHint10() {
        BMSoundHelper.Play("se_btnclick");
        BuyHint("hint10");
    }

    void OnClickHint55() {
        BMSoundHelper.Play("se_btnclick");
        BuyHint("hint55");
    }

    void OnClickHint110() {
        BMSoundHelper.Play("se_btnclick");
        BuyHint("hint110");
    }

    /// <summary>
    /// The name is both the shop item id and the price key used in SetItemPrice. The hint label is
    /// not touched here; it updates through OnChangedItem when the wallet changes.
    /// </summary>
    void BuyHint(string name) {
        ShopItem item = Context.UncleBill.GetShopItemByID( name );

        Scene.Lock("Loading");

        StoreService.ProcessBuyItem(item, succese => {
            if (succese == true)
                QuestReporter.PurchaseHint();
            Scene.Unlock();
        });
    }

    void OnClickClose() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("StorePopup");
    }

    void OnClickFacebookLike()
    {
        BMSoundHelper.Play("se_btnclick");
        Platform.SetRecoverPoint("BlockHexaFacebookLike");

        Application.OpenURL("https://social.example/puzzle-game-page/");
        // The key is stored straight after the page opens, so the button stays hidden on later
        // visits whatever the reward popup does.
        PlayerPrefs.SetInt(FACEBOOK_LIKE_KEY, 1);
        // The reward popup's close callback refreshes the hint count label.
        Scene.ShowPopup("GiveHintPopup", GiveHintPopupHandler.KIND.FACEBOOKLIKE, data => {
            SetText();
        });
        facebookLike.gameObject.SetActive(false);
        DWATTHelper.logEvent("ClickFacebookLike", 1);
    }

    void AnimationFacebookLike()
    {
        var anim = new TweenParms()
            .Prop("localPosition", new Vector3(0,-9.7f,0))
            .Ease(EaseType.EaseInOutElastic, 0.5f);

        // A one-second elastic ease; it runs only while the like key is absent.
        HOTween.To(facebookLike, 1, anim);
    }

    void OnChangedItem(InventoryItem item, int count) {
        SetText();
    }

    void SetText()
    {
        int hintcnt = 0;
        // The "hint" wallet count is shown as "x" plus the number, for example "x12".
        hintcnt = Wallet.GetItemCount("hint");
        hintcount.text = "x"+hintcnt;
        hintcount.Commit();
    }

    void OnEscape() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("StorePopup");
    }

    /// <summary>
    /// The restore button is hidden for AmazonStore and GoogleStore and shown for every other store
    /// type.
    /// </summary>
    private void UpdateRestoreButtonStateWithStore(PlatformContext.StoreType type) {

        bool isAmazon = type == PlatformContext.StoreType.AmazonStore;
        bool isGoolgle = type == PlatformContext.StoreType.GoogleStore;

        restoreButton.SetActive(isAmazon == false && isGoolgle == false);
    }
}
