/*
 * Drives the title screen of a puzzle game: it prepares saved data on entry, unlocks packages and
 * modes, sets buttons and badges, and sends each button to a scene, popup, store page or social
 * service. The scene framework calls DoDataExchange to set up data and queue popups, then
 * OnEnterScene, where wallet and theme callbacks are registered that OnLeaveScene removes again.
 * SetUIAndData is the shared refresh path: it runs at setup and again whenever a wallet item
 * changes, so purchases unlock content while the screen is open. Every persistent save is wrapped
 * in a "save_assert_key" marker written to PlayerPrefs before and removed after, so an unfinished
 * save is reported by label at the next assertion. On Apple builds a coroutine compares the store
 * version with the running one and may queue an update prompt.
 */
using System;
using System.Collections;
using PriveLio;
using PriveLio.Diagnostics;
using static PriveLio.ControlCenter;
using UnityEngine;
using static DataBuilder;
using PriveLio.Store;
using PriveLio.Context;

public class IntroSceneHandler : MonoBehaviour, IGameScene, IHandlerBase {
	/// <summary>
	/// tk2d camera whose Unity Camera converts the gift icon's world position to screen coordinates
	/// for the sale popup.
	/// </summary>
	[SerializeField] tk2dCamera cam;
	[SerializeField] GameObject curtain;
	public tk2dTextMesh txtDataSet;
	public GameObject logoRoot, bottomRoot;
	public GameObject btnQuick, btnPlay;
	public BoxCollider btnEdit;
	public GameObject btnMoreGame, btnReview, gameCenter, googlePlay;
	public GameObject rotateLock, rotateNewBadge, rotateNotiBadge;
	public GameObject dailyLock, dailyNewBadge, dailyNotiBadge;
	public GameObject bigThanks;
	public GameObject datasyncNotiBadge;
	/// <summary>
	/// Theme-aware objects registered with BMTheme while the scene is active and unregistered when
	/// it is left.
	/// </summary>
	public BMThemeBase[] themeObjects;
	public GameObject btnMultiPlay;
	/// <summary>
	/// Bottom-row buttons that are repositioned in a fixed 3-unit spacing on Amazon builds, where
	/// the multiplayer button is hidden.
	/// </summary>
	public Transform[] bottomButtons;
	/// <summary>
	/// One-shot request to open the daily puzzle popup on the next intro setup; DoDataExchange
	/// clears it after queuing the popup.
	/// </summary>
	public static bool isDaily;
	/// <summary>
	/// True while a Google Play Games sign-in started from the multiplayer button is pending, so
	/// repeated taps do not start a second one.
	/// </summary>
	private bool isAuthenticating;

	void Start()
	{
		// Picks which social button (Game Center, Google Play or neither) is visible for the store
		// this build targets.
		UpdateGameServiceButtonWithStoreType(Platform.Info.storeType);
	}
	
  public void DoDataExchange()
  {
    // Transition and history are set before any popup is queued, so going back from the intro does
    // not return to earlier scenes.
    Scene.TransitionName = "HexagonSpotlight";
    Scene.ClearHistory();

    // A first launch runs the tutorial branch; every later launch runs the version and data-sync
    // checks instead.
    if(DataContainer<Data.Root>.Data.tutorialdata.record.isFirst)
    {
        Scene.QueuePopup("TutorialPopup", true);
        
        // Marker pattern: assert no marker is left from an earlier save, write a label, save the
        // record, then delete the label; a label still present names the save that did not finish.
        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.DoDataExchange.tutorialData.isFirst");
        PlayerPrefs.Save();

        DataContainer<Data.Root>.Data.tutorialdata.record.isFirst = false; 
        DataContainer<Data.Root>.Data.tutorialdata.SaveContext();

        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.DoDataExchange.options.currentversion1");
        PlayerPrefs.Save();

        // The current bundle version is stored on first launch so the "version changed" notice
        // below does not fire for a fresh install.
        DataContainer<Data.Root>.Data.options.record.currentVersion = NativeInterface.GetBundleVersion().ToString();
        DataContainer<Data.Root>.Data.options.SaveContext();
        
        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.DoDataExchange.userdata.isFirstVersion1");
        PlayerPrefs.Save();

        DataContainer<Data.Root>.Data.userdata.record.isFirstVersion = true;
        DataContainer<Data.Root>.Data.userdata.SaveContext();
        
        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        // These keys exist only to suppress the "new" badges; SetSubBtn shows those badges while a
        // key is missing, so new users never see them.
        PlayerPrefs.SetString("NewDailyMode", "true");
        PlayerPrefs.SetString("NewRotateMode", "true");
        PlayerPrefs.Save();

        // Marking the sync flag here means a fresh install never gets the data-sync notice queued
        // in the else branch.
        PlayerPrefs.SetString("FIREBASE_IMMIGRATION", "1");
        PlayerPrefs.Save();
    }
    else
    {
        QuestReporter.Crown();
        // A stored version that differs from the bundle version means an update was installed:
        // show the notice, store the new version, rerun the quest reports and clear
        // isFirstVersion.
        if(DataContainer<Data.Root>.Data.options.record.currentVersion != NativeInterface.GetBundleVersion().ToString())
        {
            Scene.QueuePopup("NoticePopup");

            Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
            PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.DoDataExchange.options.currentversion2");
            PlayerPrefs.Save();

            DataContainer<Data.Root>.Data.options.record.currentVersion = NativeInterface.GetBundleVersion().ToString();
            DataContainer<Data.Root>.Data.options.SaveContext();
            
            PlayerPrefs.DeleteKey("save_assert_key");
            PlayerPrefs.Save();

            QuestReporter.Crown();
            QuestReporter.Quest();
            
            Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
            PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.DoDataExchange.userdata.isFirstVersion2");
            PlayerPrefs.Save();

            DataContainer<Data.Root>.Data.userdata.record.isFirstVersion = false;
            DataContainer<Data.Root>.Data.userdata.SaveContext();
            
            PlayerPrefs.DeleteKey("save_assert_key");
            PlayerPrefs.Save();
        }

        // Shown once for players who lack the flag; the flag is written only in the popup's close
        // callback, so closing the app before then shows it again next launch.
        if( PlayerPrefs.GetString("FIREBASE_IMMIGRATION", string.Empty) == string.Empty)
        {
            Scene.QueuePopup("DataSyncNoticePopup", null, (parm)=>{
                PlayerPrefs.SetString("FIREBASE_IMMIGRATION", "1");
                PlayerPrefs.Save();
            });
        }        
    }

    // Daily reward is queued before SetUIAndData, so the attendance popup is queued ahead of the
    // daily puzzle popup queued below.
    DailyReward();
    SetUIAndData();

    if(IntroSceneHandler.isDaily)
    {
      Scene.QueuePopup("DailyPuzzlePopup");
      IntroSceneHandler.isDaily = false;
    }

    // Only Apple builds check the store version here.
    if(PriveLio.Context.BMPlatform.storeType == PlatformContext.StoreType.AppleStore)
    {
        StartCoroutine(AppleVersionCheck());
    }
  }

  public void OnEnterScene(object param)
  {
    // Cross promotion is shown and hidden for every store except Amazon; OnLeaveScene repeats the
    // same check so show and hide stay paired.
    if( PriveLio.Context.BMPlatform.storeType != PlatformContext.StoreType.AmazonStore)
    {
    	CrossPromotionManager.Instance.Show("IntroScene", CP_Mode.ROLLING);
    }
    
    PriveLio.MultiPlayer.MyMatch.SetActive(new PriveLio.MultiPlayer.GPGS.MyMultiGPGS101());
		RegisterThemeObjects();
		// Must be matched by the removal in OnLeaveScene; without it each visit would add another
		// handler and refresh the UI once per visit on every item change.
		Wallet.itemChangedCallback += OnChangedItem;
		bigThanks.SetActive(false);

		// Delayed slightly so the promotion load and any sale popup start after the scene has
		// entered.
		Invoke("LoadPromotion", 0.1f);
		
		// Push messages are shown one at a time by a coroutine only when some are waiting.
		if(Director.pushMessages.Count > 0)
		{
			StartCoroutine(CoShowPushMessage());
		}
		// Purchase quests are checked one second after entry from items already in the wallet.
		Invoke("CheckPurchaseQuestClear", 1.0f);

		InvalidateABText();
  }

  public void OnLeaveScene()
  {
    PriveLio.Context.AdManager.BannerReload();
    
    if( PriveLio.Context.BMPlatform.storeType != PlatformContext.StoreType.AmazonStore)
    {
    	CrossPromotionManager.Instance.Hide();
    }
    
 		UnregisterThemeObjects();
    Wallet.itemChangedCallback -= OnChangedItem;
  }

	#region UI Setting

  /// <summary>
  /// Order matters: buttons and layout first, then the star total is refreshed on UnLockReporter
  /// before SyncPackage and SetSubBtn use unlock rules in the same pass.
  /// </summary>
  private void SetUIAndData()
  {
    SetBtn();
    SetPlayPosition();
    UnLockReporter.starCount = DataContainer<Data.Root>.Data.StarCount();

    SyncPackage();
    SetSubBtn();
		bigThanks.SetActive(IsAvailableThanks() ? true : false);
  }

  private void SetPlayPosition()
  {
      // Only the y coordinate follows the banner anchor; x and z of the bottom row keep their
      // scene values.
      float y = BlockBannerAnchor.GetBannerPositionY();
          bottomRoot.transform.localPosition = new Vector3(bottomRoot.transform.localPosition.x, y, bottomRoot.transform.localPosition.z);
  }

	/// <summary>
	/// Wallet change callback; any item change redoes the full refresh, so a bought unlock item
	/// takes effect without leaving the scene.
	/// </summary>
	private void OnChangedItem(InventoryItem item, int count)
	{
		SetUIAndData();
	}

	#endregion

	#region OnClick

	private void OnClickQuick()
	{
    BMSoundHelper.Play("se_btnclick", false, 1f);
    // Finds the package whose name matches the saved quick-play name; FindIndex returns -1 when
    // none matches, for example after a package was renamed.
    int index = System.Array.FindIndex(DataContainer<Data.Root>.Data.packages, (package)=>{ return package.name.Equals(DataContainer<Data.Root>.Data.options.record.quickPackageName); });
    Debugger.Assert(index >= 0, "intro scene package index is out of range" + index.ToString() + ", pack name : " + DataContainer<Data.Root>.Data.options.record.quickPackageName);
    // On a missing package the first package is used, but the level index saved with the old
    // package is still applied to it.
    if(index < 0)
    {
        DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[0];   
    }
    else
    {
        DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[index];
    }
    DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[DataContainer<Data.Root>.Data.options.record.quickLevelIndex];
    // Quick play always starts a regular level, neither daily nor time attack.
    Scene.ChangeTo("PlayScene", new PlaySceneHandler.PlaySceneParameter{isDaily = false, isTimeAttack = false});
  }

	private void OnClickPlay()
	{
    BMSoundHelper.Play("se_btnclick", false, 1f);
    Scene.ChangeTo("PackageScene", false);
	}

	private void OnClickMultiPlay()
	{
		DWATTHelper.logEvent("OnClickMultiPlay", new object[]{"1"});

		BMSoundHelper.Play("se_btnclick", false, 1f);
		// Nothing happens when offline; online, the first level of the first package is set as the
		// current level before matching.
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
      DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[0];
      DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.packages[0].levels[0];

      Platform.SetRecoverPoint("MultiPlay");
      AdManager.SkipInterstitial(60.0f);

      // The guard sits after the data setup, so a second tap while sign-in is pending only repeats
      // that setup.
      if(isAuthenticating) return;

      if(!GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
      {
        isAuthenticating = true;
        Platform.SetRecoverPoint("social");
        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((success) => {
          // The flag is cleared on both outcomes so a failed sign-in can be retried; matching
          // starts only on success.
          isAuthenticating = false;
          if(success) MultiPlayMatch();
        });
      }
      else
      {
          MultiPlayMatch();
      }
    }
	}

	private void OnClickDaily()
	{
    BMSoundHelper.Play("se_btnclick", false, 1f);
    // Cheat or editor builds open the daily popup at once, skipping the star checks and badge
    // bookkeeping below.
    if(Profile.IsEnableCheat || DefineHelper.IsEditor)
    {
        Scene.QueuePopup("DailyPuzzlePopup");
    		SetSubBtn();
        return;
    }

    QuestReporter.FirstDaily();

		int totalStarCount = DataContainer<Data.Root>.Data.StarCount();
    if(!PlayerPrefs.HasKey("NewDailyMode"))
    {
        PlayerPrefs.SetString("NewDailyMode", "true");
        PlayerPrefs.Save();
    }

		// Below dailyUnlockCount stars the unlock info popup is shown instead, and no badge keys
		// are written.
		if(totalStarCount < SingletonMonoBehaviour<Director>.Instance.dailyUnlockCount)
		{
	      Scene.QueuePopup("DailyUnLockPackagePopup");
			return;
		}
		// Each DailyNewBadge key records that the player opened daily after reaching a threshold;
		// SetSubBtn lights the daily notification badge while a reached threshold's key is
		// missing, so this click clears it.
		if(totalStarCount >= SingletonMonoBehaviour<Director>.Instance.dailyUnlockCount && !PlayerPrefs.HasKey("DailyNewBadge1"))
		{
			PlayerPrefs.SetString("DailyNewBadge1", "true");
			PlayerPrefs.Save();
		}
		if(totalStarCount >= SingletonMonoBehaviour<Director>.Instance.dailyHardUnlockCount && !PlayerPrefs.HasKey("DailyNewBadge2"))
		{
			PlayerPrefs.SetString("DailyNewBadge2", "true");
			PlayerPrefs.Save();
		}
		if(DataContainer<Data.Root>.Data.userdata.record.isRotateLocked == false && !PlayerPrefs.HasKey("DailyNewBadge3"))
		{
			PlayerPrefs.SetString("DailyNewBadge3", "true");
			PlayerPrefs.Save();
		}
		if(totalStarCount >= SingletonMonoBehaviour<Director>.Instance.dailyNormalUnlockCount && !PlayerPrefs.HasKey("DailyNewBadge4"))
		{
			PlayerPrefs.SetString("DailyNewBadge4", "true");
			PlayerPrefs.Save();
		}

      Scene.QueuePopup("DailyPuzzlePopup");
  		SetSubBtn();
	}

	private void OnClickRotatePlay()
	{
    BMSoundHelper.Play("se_btnclick", false, 1f);
    QuestReporter.FirstRotate();

    if(!PlayerPrefs.HasKey("NewRotateMode"))
    {
        PlayerPrefs.SetString("NewRotateMode", "true");
        PlayerPrefs.Save();
    }

		// Only deploy builds enforce the rotate lock; other builds open rotate mode directly.
		if(DefineHelper.IsDeploy)
		{
            bool isCheat = Profile.IsEnableCheat;
			if(!isCheat && DataContainer<Data.Root>.Data.userdata.record.isRotateLocked)
			{
			  // Closing the unlock popup reruns SetSubBtn, since the popup may have unlocked the
			  // mode.
			  Scene.QueuePopup("RotateUnLockPackagePopup", null, (isOk)=>{
				SetSubBtn();
			  });
			}
			else
			{
				Scene.ChangeTo("PackageScene", true);
				
				Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
				PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.OnClickRotatePlay");
				PlayerPrefs.Save();

				// Clearing isFirstOpenedRotate hides the rotate notification badge that SetSubBtn
				// shows on the next refresh.
				DataContainer<Data.Root>.Data.userdata.record.isFirstOpenedRotate = false;
				DataContainer<Data.Root>.Data.userdata.SaveContext();

				PlayerPrefs.DeleteKey("save_assert_key");
				PlayerPrefs.Save();
			}
		}
		else
		{
			Scene.ChangeTo("PackageScene", true);
		}
	}

	private void OnClickEdit()
	{
		// Cheat builds use the edit button to add 100 hints; in other builds it does nothing.
		bool isCheat = Profile.IsEnableCheat;

	  if(isCheat)
	  {
	    Wallet.Gain("hint", 100, null);
	  }
	}

	private void OnClickSetting()
	{
		BMSoundHelper.Play("se_btnclick", false, 1f);
		// Settings may change lock or badge state, so the sub buttons are redrawn when the popup
		// closes.
		Scene.QueuePopup("SettingPopup", null, (isOK)=>{
		  SetSubBtn();
		});
	}

	private void OnClickMail()
	{
		BMSoundHelper.Play("se_btnclick", false, 1f);
		// A recover point is set before leaving the app for the feedback mail.
		Platform.SetRecoverPoint("help");
		BMCommon.Share.SendFeedback();
	}

	private void OnClickReview()
	{
		BMSoundHelper.Play("se_btnclick", false, 1f);
		// Opening the store page counts as reviewing: the quest is reported and isOpendReview is
		// saved, then SetBtn redraws the buttons.
		PriveLio.Store.UncleBill.OpenStore(null, true);
		
		QuestReporter.FiveStar();

		Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
		PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.OnClickReview");
		PlayerPrefs.Save();

		DataContainer<Data.Root>.Data.tutorialdata.record.isOpendReview = true;
	    DataContainer<Data.Root>.Data.tutorialdata.SaveContext();
		
		PlayerPrefs.DeleteKey("save_assert_key");
		PlayerPrefs.Save();

	    SetBtn();
	}

	/// <summary>
	/// Opens the developer's store listing in the browser and logs the visit.
	/// </summary>
	private void OnClickMoreGame()
	{
		BMSoundHelper.Play("se_btnclick", false, 1f);
		Platform.SetRecoverPoint("feed");
		Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID_PLACEHOLDER");
		
		DWATTHelper.logEvent("MoreGames", new object[]{"1", ""});
	}

	private void OnClickStore()
	{
		BMSoundHelper.Play("se_btnclick", false, 1f);
		// Closing the store popup may offer a video ad through OnCloseStorePopup.
		Scene.QueuePopup("StorePopup", null, OnCloseStorePopup);
	}

	private void OnClickGooglePlay()
	{
		BMSoundHelper.Play("se_btnclick", false, 1f);
		Scene.QueuePopup("GooglePlayPopup");
	}

	private void OnClickGameCenter()
	{
		BMSoundHelper.Play("se_btnclick", false, 1f);
	  // Game Center button opens the leaderboard, not achievements, and does nothing offline.
	  if(Application.internetReachability == NetworkReachability.NotReachable) return;
	  ShowSocial(false);
	}

	#endregion

  #region Promotion Thanks

  private void LoadPromotion()
  {
    // On a successful load while the offer applies, the sale popup opens once per install: the
    // "bigthanks" key is written before the popup so it never auto-opens again.
    Director.LoadPromotion((success)=>{
      if(success && IsAvailableThanks())
      {
        if(!PlayerPrefs.HasKey("bigthanks") && IsAvailableThanks())
        {
          PlayerPrefs.SetString("bigthanks", "true");
            PlayerPrefs.Save();

        	ShowSalePopup();
        }
        
        // The gift icon is updated whenever the load succeeds, whether or not the popup was shown.
        bigThanks.SetActive(IsAvailableThanks()? true : false);
      }
    });
  }

  private void ShowSalePopup()
  {
    if(IsAvailableThanks())
    {
      // The gift icon's screen position is passed to the popup in a two-element array whose second
      // slot is null.
      Vector3 giftIconScreenPos  = cam.GetComponent<Camera>().WorldToScreenPoint(bigThanks.gameObject.transform.position);
      Scene.QueuePopup("SpecialSalePopup", new object[] { giftIconScreenPos, null }, (isOK) =>
        {
          // Only a boxed true counts as a purchase; null, non-bool or false results leave the gift
          // icon as it is.
          if (isOK != null && isOK.GetType() == typeof(bool) && (bool)isOK)
          {
            // After a purchase, packages are synced, the gift icon hidden and both purchase quests
            // reported.
            SyncPackage(); // 구매될 유료상품 동기화 함.
            bigThanks.SetActive(false);
            
            QuestReporter.PurchaseHint();
            QuestReporter.PurchaseaAdfree();
          }
        });
    }
  }

  /// <summary>
  /// The offer applies only if the player is not flagged as rich, a promotion plan exists and is
  /// active, the current scene is IntroScene, and no "bigthanks" item is held.
  /// </summary>
  private bool IsAvailableThanks()
  {
    bool isRich = false;
    isRich = PriveLio.Store.UncleBill.IsRich;

    if(isRich) return false;

    int itemCount = 0;
    itemCount = Wallet.GetItemCount("bigthanks");
    if(BMCommon.PromotionPlanner.CurrentPlan != null && BMCommon.PromotionPlanner.CurrentPlan.IsActive && Scene.CurrentScene().name.Equals("IntroScene")
    && itemCount <= 0)
    {
      return true;
    }
    return false;
  }
  private IEnumerator CoShowPushMessage()
	{
		// Walks the list from the end so that RemoveAt(i) on a shown message never shifts the
		// index of a message not yet visited.
		for(int i=Director.pushMessages.Count-1; i>-1; i--)
		{
			Msg msg = Director.pushMessages[i];
			if(msg == null) continue;
			// Messages with a missing title, description, item or amount, or an amount that is not
			// a whole number of at least 1, are skipped and stay in the list.
			if(string.IsNullOrEmpty(msg.title) || string.IsNullOrEmpty(msg.desc)
				|| string.IsNullOrEmpty(msg.item) || string.IsNullOrEmpty(msg.amount)) continue;

			int amount = 0;
			if(int.TryParse(msg.amount, out amount) == false || amount < 1) continue;

			bool clicked = false;
			// The close callback removes the message; because the loop waits until clicked, i
			// still holds this message's index when the callback runs.
			Scene.QueuePopup("PushGiftPopup", msg, (obj)=>{
				Director.pushMessages.RemoveAt(i);
				clicked = true;
			});

			while(!clicked) yield return null;
		}
	}
  #endregion

	#region Lock & Unlock
	/// <summary>
	/// Unlocks locked packages and the rotate mode from purchases and unlock rules, saving each
	/// change immediately.
	/// </summary>
	private void SyncPackage()
	{
    	for(int i=0; i<DataContainer<Data.Root>.Data.packages.Length; ++i)
    	{
      		Data.Package package = DataContainer<Data.Root>.Data.packages[i];
			// Packages from a later content update than this build's PlannerBuild number are left
			// untouched.
			if(package.updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber) continue;

      		// Holding "unlock_all_packages" unlocks every eligible package regardless of its own
      		// rules.
      		if(Wallet.GetItemCount("unlock_all_packages") > 0 && package.record.isLocked)
      		{
      			Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
      			PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.SyncPackage1");
      			PlayerPrefs.Save();

		        package.record.isLocked = false;
		        package.SaveContext();

		        PlayerPrefs.DeleteKey("save_assert_key");
      			PlayerPrefs.Save();
      		}

	      	// A package with an IAP id unlocks only when the store knows the product and the
	      	// wallet holds at least one of it.
	      	if(package.iap != null && package.record.isLocked 
	        	&& PriveLio.Context.UncleBill.GetInventoryItemByID(package.iap) != null
	        	&& Wallet.GetItemCount(package.iap) > 0)
	      	{
	      			Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
	      			PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.SyncPackage2");
	      			PlayerPrefs.Save();

					package.record.isLocked = false;
			        package.SaveContext();

			        PlayerPrefs.DeleteKey("save_assert_key");
	      			PlayerPrefs.Save();
	      	}

      	// Remaining locked packages: no unlock condition means unlock at once; otherwise unlock
      	// when UnLockReporter.IsSatisfy passes, and only this path sets isNewUnlock.
      	if(package.record.isLocked)
		{
	        if(package.unLockCondition == null)
	        {
	          // 별점 개수로 퍼즐해금이 아닌 패키지
	        	Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
	  			PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.SyncPackage3");
	  			PlayerPrefs.Save();

	          	package.record.isLocked = false;
	    		package.SaveContext();
				
				PlayerPrefs.DeleteKey("save_assert_key");
	  			PlayerPrefs.Save();
	        }
	        else
	        {
          	  if(UnLockReporter.IsSatisfy(package))
          	  {
	  			Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
	  			PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.SyncPackage4");
	  			PlayerPrefs.Save();

	            package.record.isLocked = false;
	            package.record.isNewUnlock = true;
	            package.SaveContext();
		          	
				PlayerPrefs.DeleteKey("save_assert_key");
	  			PlayerPrefs.Save();
	          }
	        }
	    }
    }

    // The unlock-all item also removes the rotate lock.
    if(Wallet.GetItemCount("unlock_all_packages") > 0 && DataContainer<Data.Root>.Data.userdata.record.isRotateLocked)
    {
		Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
		PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.SyncPackage5");
		PlayerPrefs.Save();

      DataContainer<Data.Root>.Data.userdata.record.isRotateLocked = false;
      DataContainer<Data.Root>.Data.userdata.SaveContext();

		PlayerPrefs.DeleteKey("save_assert_key");
		PlayerPrefs.Save();
    }
  }

  /// <summary>
  /// First lifts the rotate and daily locks when their conditions are now met and saves them, then
  /// sets lock icons and badges from the updated state.
  /// </summary>
  private void SetSubBtn()
  {
    if(DataContainer<Data.Root>.Data.userdata.record.isRotateLocked)
    {
      // Rotate unlocks by owning the "rotatemode" item or by reaching rotateUnlockCount stars,
      // whichever comes first.
      if(Wallet.GetItemCount("rotatemode") > 0 ||
        DataContainer<Data.Root>.Data.StarCount() >= SingletonMonoBehaviour<Director>.Instance.rotateUnlockCount)
      {
  		Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
  		PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.SetSubBtn1");
  		PlayerPrefs.Save();

        DataContainer<Data.Root>.Data.userdata.record.isRotateLocked = false;
        DataContainer<Data.Root>.Data.userdata.SaveContext();

		PlayerPrefs.DeleteKey("save_assert_key");
		PlayerPrefs.Save();
      }
    }

    if(DataContainer<Data.Root>.Data.userdata.record.isDailyLocked)
    {
      // Daily unlocks only by stars; for example with dailyUnlockCount 30, a total of 30 stars
      // clears the lock and 29 keeps it.
      if(DataContainer<Data.Root>.Data.StarCount() >= SingletonMonoBehaviour<Director>.Instance.dailyUnlockCount)
      {
  		Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
  		PlayerPrefs.SetString("save_assert_key", "IntroSceneHandler.SetSubBtn2");
  		PlayerPrefs.Save();

        DataContainer<Data.Root>.Data.userdata.record.isDailyLocked = false;
        DataContainer<Data.Root>.Data.userdata.SaveContext();

		PlayerPrefs.DeleteKey("save_assert_key");
		PlayerPrefs.Save();
      }
    }

    if(DataContainer<Data.Root>.Data.userdata.record.isRotateLocked)
    {
    	rotateLock.SetActive(true);
		rotateNotiBadge.SetActive(false);
    }
    else
    {
    	rotateLock.SetActive(false);
		if(DataContainer<Data.Root>.Data.userdata.record.isFirstOpenedRotate) rotateNotiBadge.SetActive(true);
		else rotateNotiBadge.SetActive(false);
    }

    // The rotate "new" badge shows only while the mode is still locked and the NewRotateMode key
    // has never been written.
    if(!PlayerPrefs.HasKey("NewRotateMode"))
    {
	    if(DataContainer<Data.Root>.Data.userdata.record.isRotateLocked)
	    {
	        rotateNewBadge.SetActive(true);
	    }
	    else
	    {
	        rotateNewBadge.SetActive(false);
	    }
    }
    else rotateNewBadge.SetActive(false);

    // The daily notification badge starts hidden and is switched on below only by one of the
    // checks that follow.
    dailyNotiBadge.SetActive(false);
    if(DataContainer<Data.Root>.Data.userdata.record.isDailyLocked)
    {
      dailyLock.SetActive(true);
    }
    else
    {
      dailyLock.SetActive(false);
    }

    if(!PlayerPrefs.HasKey("NewDailyMode"))
    {
      dailyNewBadge.SetActive(true);
    }
    else
    {
      dailyNewBadge.SetActive(false);

      // The four checks light the badge when a daily threshold or the rotate unlock has been
      // reached but the matching DailyNewBadge key, written in OnClickDaily, is still missing.
      if(DataContainer<Data.Root>.Data.StarCount() >= SingletonMonoBehaviour<Director>.Instance.dailyUnlockCount && !PlayerPrefs.HasKey("DailyNewBadge1") && !DataContainer<Data.Root>.Data.userdata.record.isDailyLocked)
      {
      	dailyNotiBadge.SetActive(true);
      }
      else if(DataContainer<Data.Root>.Data.StarCount() >= SingletonMonoBehaviour<Director>.Instance.dailyHardUnlockCount && !PlayerPrefs.HasKey("DailyNewBadge2") && !DataContainer<Data.Root>.Data.userdata.record.isDailyLocked)
      {
      	dailyNotiBadge.SetActive(true);
      }
      else if(DataContainer<Data.Root>.Data.userdata.record.isRotateLocked == false && !PlayerPrefs.HasKey("DailyNewBadge3") && !DataContainer<Data.Root>.Data.userdata.record.isDailyLocked)
      {
	      	dailyNotiBadge.SetActive(true);
      }
      else if(DataContainer<Data.Root>.Data.StarCount() >= SingletonMonoBehaviour<Director>.Instance.dailyNormalUnlockCount && !PlayerPrefs.HasKey("DailyNewBadge4") && !DataContainer<Data.Root>.Data.userdata.record.isDailyLocked)
      {
      	dailyNotiBadge.SetActive(true);
      }

      // Fallback when no threshold badge applies: with daily unlocked by stars, light the badge if
      // no DailyNotiBadge date is stored or the stored day is before today.
      if(dailyNotiBadge.activeSelf == false && DataContainer<Data.Root>.Data.StarCount() >= SingletonMonoBehaviour<Director>.Instance.dailyUnlockCount)
      {
      	string dt = PlayerPrefs.GetString("DailyNotiBadge", "NONE");
      	if(dt.Equals("NONE")) dailyNotiBadge.SetActive(true);
      	else
      	{
      		// Both sides are whole days, since today is formatted to a date first; for example a
      		// stored day one day before today gives ts.Days of 1 and lights the badge, the same
      		// day gives 0.
      		TimeSpan ts = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")) - DateTime.Parse(dt);
      		if(ts.Days > 0) 
      			dailyNotiBadge.SetActive(true);
      		else 
      			dailyNotiBadge.SetActive(false);
      	}
      }
    }

		// The data-sync badge stays until a DATA_SYNC_BADGE key exists.
		if(PlayerPrefs.HasKey("DATA_SYNC_BADGE"))
		{
			datasyncNotiBadge.SetActive(false);
		}
		else
		{
			datasyncNotiBadge.SetActive(true);
		}
  }
	#endregion

  #region SocialHandle

  /// <summary>
  /// Default shows achievements; the Game Center button passes false for the leaderboard.
  /// </summary>
  private void ShowSocial(bool showAchievements = true)
  {
    if (Social.localUser.authenticated)
    {
      // The loading lock is held during the social sync and released in every callback path,
      // including a failed sign-in.
      Scene.Lock("Loading");
      AchievementReporter.SyncSocial(()=>{
        Scene.Unlock();
        if(showAchievements)
        {
          SocialPlatformBase.ShowAchievementsUI();
        }
        else
        {
          SocialPlatformBase.ShowLeaderboardUI();
        }
        QuestReporter.SigninPlatform();
        QuestReporter.VisitLeaderBoardOrAchievement();
      });
    }
    else
    {
      Scene.Lock("Loading");
      // If not signed in, sign in first, then take the same sync and show path as an existing
      // session.
      PriveLio.Context.SocialPlatformBase.Authenticate((success) =>
      {
        if (success)
        {
          Debug.Log("SocialInit success");

          AchievementReporter.SyncSocial(()=>{
            Scene.Unlock();
            if(showAchievements)
            {
              PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
            }
            else
            {
              PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
            }
            QuestReporter.SigninPlatform();
            QuestReporter.VisitLeaderBoardOrAchievement();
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
  #endregion

  #region Daily Reward
  /// <summary>
  /// The attendance popup is queued only when BlockAlarm reports a reward is due; closing it
  /// registers the next alarm.
  /// </summary>
  private void DailyReward()
  {
    if (BlockAlarm.IsValidDailyReward() == false) return;
    Scene.QueuePopup("AttendPopup", null, (result) => { OnCloseAttendPopup(); });
  }

  private void OnCloseAttendPopup()
  {
    BlockAlarm.RegisterAlarm();
  }
  #endregion End DailyReward

  #region Buttons

  private void SetBtn()
  {
	// The quick play button appears only once a quick-play package name has been saved.
	if(string.IsNullOrEmpty(DataContainer<Data.Root>.Data.options.record.quickPackageName))
	{
		btnQuick.SetActive(false);
	}
	else
	{
		btnQuick.SetActive(true);
	}

	bool isAmazon = PriveLio.Context.BMPlatform.storeType == PlatformContext.StoreType.AmazonStore;

	if(isAmazon)
	{
		btnMultiPlay.SetActive(false);

		for(int i=0; i<bottomButtons.Length; ++i)
		{
			// x = 3i - 3, so buttons sit at x -3, 0, 3 and so on, with fixed y and z.
			bottomButtons[i].localPosition = new Vector3(((float)i*3.0f) - 3, 0.92f, -2);
		}
	}
	else
	{
		btnMultiPlay.SetActive(true);
	}
  }

  /// <summary>
  /// Back key handler: always asks to exit through a popup.
  /// </summary>
  private void OnEscape()
  {
    Scene.QueuePopup("ExitPopup");
  }



  #endregion

  #region UncleBill

  /// <summary>
  /// Reports purchase quests from items already held: adfree once, and the hint quest once if any
  /// of the three hint packs is owned.
  /// </summary>
  private void CheckPurchaseQuestClear()
  {
    int itemCount = 0;
    itemCount = Wallet.GetItemCount("adfree");
    if(itemCount > 0)
    {
      QuestReporter.PurchaseaAdfree();
    }
    string[] hints = {"hint10", "hint55", "hint110"};
    foreach(string itemId in hints)
    {
      if(Wallet.GetItemCount(itemId) > 0)
      {
        QuestReporter.PurchaseHint();
        break;
      }
    }
    
  }
 
  #endregion

  #region Config

  /// <summary>
  /// After the level set toggle finishes, the new data set suffix is saved under "DataSet" and the
  /// data set label is refreshed.
  /// </summary>
  private void OnClickDataSelector(tk2dUIItem item)
  {
    SingletonMonoBehaviour<LevelSetRoot>.Instance.Toggle(()=>{
      PlayerPrefs.SetString("DataSet", DataContainer<Data.Root>.GetPostfix());
      InvalidateABText();
    });
 }

  /// <summary>
  /// The data set label is always hidden here.
  /// </summary>
  private void InvalidateABText()
  {
    txtDataSet.gameObject.SetActive(false);
  }

  private void DidClearSocialQuest()
  {
    QuestReporter.SigninPlatform();
    QuestReporter.SigninFacebook();
  }

  #endregion


  #region BMTheme
  private void RegisterThemeObjects()
  {
    foreach(BMThemeBase o in themeObjects)
    {
      BMTheme.Instance.Register(o);
    }
  }

  private void UnregisterThemeObjects()
  {
    foreach(BMThemeBase o in themeObjects)
    {
      BMTheme.Instance.Unregister(o);
    }
  }
  #endregion

  #region MULTI PLAY
  /// <summary>
  /// The screen stays locked until matching ends; success changes scene, failure logs and unlocks.
  /// </summary>
  void MultiPlayMatch()
  {
    Scene.Lock("Loading...");
    PriveLio.MultiPlayer.MyMatch.Open(0, (success)=>
    {
      if (success)
      {
        Scene.ChangeTo("MultiPlayScene", null);
      }
      else
      {
        Debugger.Log("Match Fail");
        Scene.Unlock();
      }
    });
  }
  #endregion


  #region videoads

  void OnCloseStorePopup(object obj)
  {
	  // A video offer follows the store popup only while store-type video rewards remain;
	  // accepting it plays the ad.
	  if(PlaySceneHandler.IsAvailableVideoAdTimes(PlaySceneHandler.VIDEO_REWARD_TYPE.STORE))
	  {
	    VideoAdsPopupHandler.ShowVideoPopup(VideoAdsPopupHandler.ZONE.STORE_POPUP, (isOK)=>
	    {
	    	if((bool)isOK) ShowVideoAds();
	    });
	  }
  }

  void ShowVideoAds()
  {
    // Offline shows the connection failure popup and plays nothing.
    if(Application.internetReachability == NetworkReachability.NotReachable)
      {
          Scene.ShowPopup("ConnectFailPopup", null, null);
      return;
    }
    if(PriveLio.Context.AdManager.IsPossibleToShowVideo())
    {
      Platform.SetRecoverPoint("videoad");
      PriveLio.Context.AdManager.ShowVideo("StorePopup", (success) =>
      {
        if (success)
        {
           // The reward is queued through MainThreadKeeper rather than run directly inside the ad
           // callback.
           MainThreadKeeper.AddQueue(ShowVideoSuccessCallback);
        }
      }, 0);
    }
  }

  void ShowVideoSuccessCallback()
  { 
    // Grants the video hint through GiveHintPopup, logs completion and records the used store
    // video reward.
    Scene.ShowPopup("GiveHintPopup", GiveHintPopupHandler.KIND.VIDEOAD_HINT1, null);
    DWATTHelper.logEvent("UseVideoAds", new object[]{"Complete", ""});
    
    PlaySceneHandler.SetVideoAdsInfo(PlaySceneHandler.VIDEO_REWARD_TYPE.STORE);
  }
  #endregion
  
	/// <summary>
	/// Store types not listed leave both social buttons as set in the scene.
	/// </summary>
	void UpdateGameServiceButtonWithStoreType( PlatformContext.StoreType type )
	{
		switch ( type )
		{
		case PlatformContext.StoreType.AppleStore:
			gameCenter.SetActive(true);
			googlePlay.SetActive(false);
			break;
		case PlatformContext.StoreType.GoogleStore:
			gameCenter.SetActive(false);
			googlePlay.SetActive(true);
			break;
		case PlatformContext.StoreType.AmazonStore:
			gameCenter.SetActive(false);
			googlePlay.SetActive(false);
			break;
		}
		
	}

    /// <summary>
    /// Google Play variant of the version check: reads the store page and finds the text after
    /// "Current Version".
    /// </summary>
    IEnumerator GoogleVersionCheck()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)            
			yield break;
		
		string url = string.Format("https://play.google.com/store/apps/details?id={0}&hl=en", PriveLio.Context.BMPlatform.bundleIdentifier);
		
		WWW www = new WWW(url);
		
        yield return www;

		Debug.Log("Store URL : " + url);
		        
		if (www.error == null)
		{
			// 구글의 html 코드 StringBuilder 를 이용하기 때문에 문자열에 공백이 없음
			int versionIndex = www.text.IndexOf("Current Version");
			
			// Takes 100 characters from that label, removes HTML tags, then drops every character
			// outside the kept set, leaving the version digits and dots.
			string storeVersionStr = www.text.Substring(versionIndex, 100);
			storeVersionStr = System.Text.RegularExpressions.Regex.Replace(storeVersionStr, @"<[^>]*>", String.Empty);
			storeVersionStr = System.Text.RegularExpressions.Regex.Replace(storeVersionStr, @"[^Z.0-9가-힣]", String.Empty);			
					
			// Only major.minor is compared; for example running "1.4.2" against store "1.5.0"
			// gives "1.4" and "1.5" and asks for an update.
			string[] deliveryVersion = Application.version.Split('.');
			string deliveryVersionStr = string.Format("{0}.{1}", deliveryVersion[0], deliveryVersion[1]);
			
			string[] storeVersion = storeVersionStr.Split('.');
			string storeVersionFormatStr = string.Format("{0}.{1}", storeVersion[0], storeVersion[1]);
						
			if (deliveryVersionStr != storeVersionFormatStr)
			{	
				// 이후에 팝업 창 띄우고 패치 진행
				ShowStoreUpdatePopup();
			}
			else
			{
				// With matching versions the stored prompt time is cleared, so the next mismatch
				// prompts at once.
				if(PlayerPrefs.HasKey("SHOW_UPDATEPOPUP_TIME"))
				{
					PlayerPrefs.DeleteKey("SHOW_UPDATEPOPUP_TIME");
				}
			}
		}
	}

	
	/// <summary>
	/// Prompts at most once per calendar day: the first time, or once the stored day is a day or
	/// more in the past.
	/// </summary>
	void ShowStoreUpdatePopup()
	{
		string timeStr = PlayerPrefs.GetString("SHOW_UPDATEPOPUP_TIME", "NONE");
				
		if(timeStr.Equals("NONE"))
		{
			Scene.QueuePopup("StoreUpdatePopup");
		}
		else
		{
			TimeSpan ts = DateTime.Now - DateTime.Parse(timeStr);
			if(ts.Days > 0) 
				Scene.QueuePopup("StoreUpdatePopup");
		}
		
		// The date is rewritten on every call, even when no popup was queued, and stored without a
		// time so the comparison counts from that day's midnight.
		PlayerPrefs.SetString("SHOW_UPDATEPOPUP_TIME", DateTime.Now.ToString("yyyy/MM/dd"));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Shape for deserializing the iTunes lookup JSON: a count and a results array.
	/// </summary>
	public class AppInfo
	{
	    public int resultCount;
	    public Result[] results;
	}
		
	/// <summary>
	/// One lookup result; only its version string is read.
	/// </summary>
	public class Result
	{
		public string version;
	}	
	
	
	
	IEnumerator AppleVersionCheck()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)            
			yield break;
		
		string url = string.Format("http://itunes.apple.com/lookup?bundleId={0}", PriveLio.Context.BMPlatform.bundleIdentifier);
		
		WWW www = new WWW(url);
		
		yield return www;
		
		Debug.Log("Store URL : " + url);
		
		if (www.error == null)
		{        
			Debug.Log("www.error not error");
			string jsonString = www.text;
			
			AppInfo map = JsonFx.Json.JsonReader.Deserialize<AppInfo>(jsonString);
			Result[] results = map.results;
			// An empty results array means the app was not found and nothing more happens.
			if(results.Length < 1) yield break;

      // Versions that match exactly, or an empty store version, go to the else branch that clears
      // the stored prompt time.
      if(results[0].version.Equals(string.Empty) == false && results[0].version.Equals(Application.version) == false)
      {
				string[] deliveryVersion = Application.version.Split('.');
				string deliveryVersionStr = string.Format("{0}.{1}", deliveryVersion[0], deliveryVersion[1]);
				
				deliveryVersion = results[0].version.Split('.');
				string storeVersionStr = string.Format("{0}.{1}", deliveryVersion[0], deliveryVersion[1]);
				
				// Differences below major.minor are ignored; for example running "2.3.1" with
				// store "2.3.4" gives "2.3" on both sides, so no prompt and the stored time stays.
				if(deliveryVersionStr != storeVersionStr)
				{
					ShowStoreUpdatePopup();
				}
      }
			else
			{
				if(PlayerPrefs.HasKey("SHOW_UPDATEPOPUP_TIME"))
				{
					PlayerPrefs.DeleteKey("SHOW_UPDATEPOPUP_TIME");
				}
			}
		}
		
	}

  
  void Update () {}
}
