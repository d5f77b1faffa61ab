/*
 * Shows the current package's levels as pages of a horizontal scroller and lets the player open
 * one to play. DoDataExchange picks a package if none is set, unlocks its first level, sizes the
 * pager and restores the saved page. The pager then calls OnUpdateLevel for each slot to bind or
 * hide its widget. The replay button appears only for a cleared package that is not already being
 * replayed. Confirming a replay through two popups marks every level as replaying, which hides the
 * button again. Levels, packages and the current selection all live in the shared
 * DataContainer<Data.Root> data.
 */
using UnityEngine;

public class LevelSceneHandler : MonoBehaviour, IGameScene, IScrollLevel, IHandlerBase, IScrollPage
{
    [SerializeField]
    tk2dCamera cam;

    [SerializeField]
    GameObject curtain;

    public tk2dTextMesh title;
    public tk2dUIScrollPage pager;
    public tk2dUIScrollableArea scrollableArea;
    public GameObject bottom;

    [Header("topleft.replay")]
    public GameObject objReplayButton;


    /// <summary>
    /// group is the number of level slots per page and is the only one of these three constants
    /// used here; it equals width × height (4 × 5 = 20).
    /// </summary>
    [Header("")]
    public const int width = 4;
    public const int height = 5;
    public const int group = 20;


    #region IScrollPageClient

    public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        PriveLio.Diagnostics.Debugger.Assert(scrollPage != null, "LevelSceneHandler OnChangedPage");
        PriveLio.Diagnostics.Debugger.Assert(page != null, "LevelSceneHandler OnChangedPage");
    }
	
    public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        PriveLio.Diagnostics.Debugger.Assert(scrollPage != null, "LevelSceneHandler OnUpdatePage");
        PriveLio.Diagnostics.Debugger.Assert(page != null, "LevelSceneHandler OnUpdatePage");
    }
    #endregion

    #region IScrollPageLevelClient

    /// <summary>
    /// Hides any slot past the end of the package's level list and passes the matching level data
    /// to the slot's LevelWidgetHandler otherwise.
    /// </summary>
    public void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
    {
        PriveLio.Diagnostics.Debugger.Assert(scrollPage != null, "LevelSceneHandler OnUpdateLevel");
        PriveLio.Diagnostics.Debugger.Assert(level != null, "LevelSceneHandler OnUpdateLevel");

        // Example: with 45 levels, a slot whose levelIndex is 47 is disabled, so the last page
        // shows only its five real levels.
        if (levelIndex >= DataContainer<Data.Root>.Data.currentPackage.levels.Length)
        {
            enable = false;
            return;
        }

        enable = true;

        LevelWidgetHandler handler = level.GetComponent<LevelWidgetHandler>();
        handler.SetData(DataContainer<Data.Root>.Data.currentPackage.levels[levelIndex]);
    } 
    #endregion
    
    #region IGameScene
    
    public void DoDataExchange()
    {
        // Falls back to the first package so the rest of this method and the other handlers can
        // read currentPackage.
        if (DataContainer<Data.Root>.Data.currentPackage == null)
        {
            DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[0];
        }

        // The first level is kept unlocked and saved, so a package always has at least one
        // playable level.
        if (DataContainer<Data.Root>.Data.currentPackage.levels[0].record.locked)
        {
            DataContainer<Data.Root>.Data.currentPackage.levels[0].record.locked = false;
            DataContainer<Data.Root>.Data.currentPackage.levels[0].SaveContext();
        }

        #region initialize paging
        
        Data.Package package = DataContainer<Data.Root>.Data.currentPackage;

        // This is ceiling division by 20. For example, 45 levels give 45 % 20 = 5, which is not
        // zero, so 45 / 20 + 1 = 3 pages. Exactly 40 levels give 2 pages.
        int pageCount = DataContainer<Data.Root>.Data.currentPackage.levels.Length % (group) != 0 ?
                        DataContainer<Data.Root>.Data.currentPackage.levels.Length / group + 1 :
                        DataContainer<Data.Root>.Data.currentPackage.levels.Length / group;

        pager.PageCount = pageCount;
        // Reopens the page stored in the package record rather than the first page.
        pager.ChangePage(package.record.page, false, 0.5f);

        title.text = DataContainer<Data.Root>.Data.currentPackage.display;
        title.Commit();
        
        #endregion
    }
    
    public void OnEnterScene(object param)
    {
		SetBottomPosition ();
        UpdateReplayButtonStatus();
    }

    [ContextMenu("FakeProcess.Clear Current Levels")]
    void ClearCurrentLevels()
    {
        var package = DataContainer<Data.Root>.Data.currentPackage;

        for (int i = 0; i < DataContainer<Data.Root>.Data.currentPackage.levels.Length; i ++)
        {
            DataContainer<Data.Root>.Data.currentPackage.levels[i].record.isClear = true;
            DataContainer<Data.Root>.Data.currentPackage.levels[i].record.isReplaying = false;
            DataContainer<Data.Root>.Data.currentPackage.levels[i].SaveContext();
        }

        package.record.isClear = true;
        package.SaveContext();

        pager.Invalidate();
        UpdateReplayButtonStatus();
    }

    /// <summary>
    /// The getter is true only when at least one cleared level has isReplaying set; uncleared
    /// levels are skipped. The setter writes isReplaying = true to every level and saves each one.
    /// </summary>
    private bool IsReplaying
    {
        get
        {
            for (int i = 0; i < DataContainer<Data.Root>.Data.currentPackage.levels.Length; i ++)
            {
                var levelContext = DataContainer<Data.Root>.Data.currentPackage.levels[i];
                if (levelContext.record.isClear == false)
                {
                    continue;
                }

                if (levelContext.record.isReplaying == true)
                {
                    return true;
                }
            }

            return false;
        }

        set
        {
            for (int i = 0; i < DataContainer<Data.Root>.Data.currentPackage.levels.Length; i++)
            {
                var levelContext = DataContainer<Data.Root>.Data.currentPackage.levels[i];
                levelContext.record.isReplaying = true;
                levelContext.SaveContext();
            }
        }
    }

    /// <summary>
    /// The button is shown only when the package record is cleared and no cleared level is
    /// replaying.
    /// </summary>
    private void UpdateReplayButtonStatus()
    {
        bool isPackageClear = DataContainer<Data.Root>.Data.currentPackage.record.isClear;
        bool isReplaying = this.IsReplaying;

        if (isPackageClear == false || isReplaying)
        {
            this.objReplayButton.SetActive(false);
        }
        else
        {
            this.objReplayButton.SetActive(true);
        }
    }

    public void OnLeaveScene()
    {        
    }
    
    #endregion
    
    void OnClick_Form_AnchorTC_ScrollableArea_Horizontal()
    {
    }

   	/// <summary>
   	/// When there is no current package it returns with false. Otherwise the flag passed to
   	/// PackageScene follows the package's isRotateMode.
   	/// </summary>
   	void OnClick_Form_back()
    {
        BMSoundHelper.Play("se_btnclick");

        PriveLio.Diagnostics.Debugger.Assert(DataContainer<Data.Root>.Data.currentPackage != null, "currentPackage : null");
        if (DataContainer<Data.Root>.Data.currentPackage == null)
        {
            Scene.ChangeTo("PackageScene", false);
            return;
        }
        else
        {
            if (DataContainer<Data.Root>.Data.currentPackage.isRotateMode)
            {
                Scene.ChangeTo("PackageScene", true);
            }
            else
            {
                Scene.ChangeTo("PackageScene", false);
            }
            return;
        }
    }

    void OnClickQuest()
    {
        BMSoundHelper.Play("se_btnclick");

        BlockPopupTransition.PopupAnimation(() =>
        {
            Scene.ShowPopup("QuestPopup");
        });
    }

    /// <summary>
    /// Runs two popups in a chain. Saying yes on PackageResetPopup queues PackageResetConfirmPopup,
    /// and only a second yes starts the replay. The replay marks the levels, redraws the widgets,
    /// hides the button and jumps to page 0.
    /// </summary>
    void HandleOnClickReplayButton()
    {
        System.Action<object> onConfirmAnswer = (confirm) =>
        {
            if ((bool)confirm)
            {
                this.IsReplaying = true;
                this.pager.Invalidate();
                this.UpdateReplayButtonStatus();
                this.pager.ChangePage(0, false, 0.5f);
            }
        };

        System.Action<object> onResetAnswer = (confirm) =>
        {
            if ((bool)confirm)
            {
                Scene.QueuePopup("PackageResetConfirmPopup", null, onConfirmAnswer);
            }
        };

        Scene.ShowPopup("PackageResetPopup", null, onResetAnswer);
    }

	/// <summary>
	/// Moves the bottom bar to the banner's Y position and keeps its X and Z.
	/// </summary>
	void SetBottomPosition(){
		float bannerPositionY = BlockBannerAnchor.GetBannerPositionY ();
		bottom.transform.localPosition = new Vector3 (bottom.transform.localPosition.x, bannerPositionY, bottom.transform.localPosition.z);
	}

    #region IScrollLevel

    public void OnClick_stage(LevelWidgetHandler handler)
    {
        PriveLio.Diagnostics.Debugger.Assert(handler != null, "LevelSceneHandler OnClick_stage");

        // A locked level ignores the tap unless the cheat profile is enabled.
        if (PriveLio.Profile.IsEnableCheat == false)
        {
            if (handler.data.record.locked == true)
            {
                return;
            }
        }

        BMSoundHelper.Play("se_btnclick");

        // The chosen level is stored in the shared data before the scene change. The PlayScene
        // parameter marks the game as neither daily nor time attack.
        DataContainer<Data.Root>.Data.currentLevel = handler.data;
        Scene.ChangeTo("PlayScene", new PlaySceneHandler.PlaySceneParameter
            {
                isDaily = false, isTimeAttack = false
            });
    }

    /// <summary>
    /// Same destination rule as the back button, but without the click sound or the null check.
    /// </summary>
    void OnEscape()
    {
        if (DataContainer<Data.Root>.Data.currentPackage.isRotateMode)
        {
            Scene.ChangeTo("PackageScene", true);
        }
        else
        {
            Scene.ChangeTo("PackageScene", false);
        }
    }

    #endregion
}
