/*
 * Runs the two-puzzle tutorial with a page counter. OnEnterPopup takes a bool: true starts at
 * intro page 0 and false starts at the first puzzle. Pages 1 and 2 load levels built in code into
 * puzzleCtrl; clearing one advances the page after a delay. Page 3 shows the clear popup, and any
 * later page reports to QuestReporter and closes. InitMapInfo overwrites the shared
 * BlockCoordinate for each tutorial level, and OnLeavePopup restores the current level's size.
 */
using UnityEngine;

using BMCommon;

public class TutorialPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    
    [SerializeField]
    tk2dCamera cam;
    [SerializeField]
    GameObject curtain;

    public GameObject page0;
    public GameObject page1;

    public tk2dTextMesh desc;
    public PuzzleCtrl puzzleCtrl;

    public GameObject skip;

    public GameObject topDown;

    public GameObject bottom;

    public GameObject bottomUp;
    public GameObject bottomDown;
    public GameObject initPoint;

    private Data.Level level1;
    private Data.Level level2;

    public BGTheme bgTheme;

	#region IPopupWnd Members

	public void DoDataExchange() {
		
	}

	/// <summary>
	/// Page 0 is the intro, 1 and 2 are puzzles, 3 is the clear popup, and 4 or more closes the
	/// tutorial. Only OnClearPopup increments it.
	/// </summary>
	int page = 0;
    public void OnEnterPopup( object param) {
        puzzleCtrl.onPuzzleClear += OnClear;

        page = (bool)param ? 0 : 1;
        SetLevel();
        SetView();
    }

    public void OnLeavePopup() {
        puzzleCtrl.onPuzzleClear -= OnClear;
        // The grid size is restored only when a current level exists; otherwise the last tutorial
        // level's size stays in BlockCoordinate.
        if(DataContainer<Data.Root>.Data.currentLevel != null) {
            BlockCoordinate.coordinate.width = DataContainer<Data.Root>.Data.currentLevel.width;
            BlockCoordinate.coordinate.height = DataContainer<Data.Root>.Data.currentLevel.height;
        }
    }

    /// <summary>
    /// Both levels are rebuilt each time the popup opens, before SetView loads either one.
    /// </summary>
    void SetLevel() {
        level1 = new Data.Level();
        level1.height = 2;
        level1.width = 3;
        level1.blockcount = 1;
        level1.num = 0;
        level1.level = new byte[1][];

        level1.level[0] = new byte[]{ 1, 3, 4, 5};

        level1.index = new byte[1];


        level2 = new Data.Level();
        level2.height = 3;
        level2.width = 3;
        level2.blockcount = 2;
        level2.num = 0;
        level2.level = new byte[3][];
        level2.level[0] = new byte[]{ 1, 3, 6, 7};
        level2.level[1] = new byte[]{ 4, 5, 8};
        level2.level[2] = new byte[]{ 0, 3};

        level2.index = new byte[]{2, 1, 0};
    }

    void InitMapInfo(Data.Level level) {
        float cellSize = 1.78f;

        BlockCoordinate.coordinate.sizeX = cellSize;
        // Row height is cellSize times 0.866: 1.78 * 0.866 ≈ 1.54.
        BlockCoordinate.coordinate.sizeY = cellSize * 0.866f;

        BlockCoordinate.coordinate.width = level.width;
        BlockCoordinate.coordinate.height = level.height;

        // Keeps x and z, moving the bottom bar to the banner anchor's y and the puzzle to y 1.
        float y = BlockBannerAnchor.GetBannerPositionY();
        bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, y, bottom.transform.localPosition.z);

        puzzleCtrl.transform.localPosition = new Vector3(puzzleCtrl.transform.localPosition.x, 1, puzzleCtrl.transform.localPosition.z);
    }

    void OnClear(float time, int move) {
        curtain.SetActive(true);
        
        puzzleCtrl.ClearAnimation();

        // The one-second delay lets the clear animation play first. The curtain stays up until
        // SetView hides it, and OnClickSkip ignores clicks while it is shown.
        Invoke("OnClearPopup", 1.0f);

    }

    void OnClearPopup() {
        page++;
        SetView();
    }

    /// <summary>
    /// Hiding the curtain and both pages first means each branch only turns on what its page needs.
    /// </summary>
    void SetView() {
        curtain.SetActive(false);
        page0.SetActive(false);
        page1.SetActive(false);


        if (page == 0) {
            page0.SetActive(true); 
        } else if (page == 1) {
            page1.SetActive(true);

            desc.text = "Move block to\nfill up the board.";


            desc.Commit();

            

            InitMapInfo(level1);
            puzzleCtrl.LoadLevel(level1, true, false,false,false);
        } else if (page == 2) {
            page1.SetActive(true);

            desc.text = "This is Fake level.\nBeware of the tricks of the\nextra blocks!";
            desc.Commit();

            InitMapInfo(level2);
            puzzleCtrl.LoadLevel(level2, true, false,false, false);

        } else if (page == 3) {
            // The clear popup's close callback advances to page 4, which reaches the final branch.
            Scene.ShowPopup("TutorialClearPopup", null, ok => {
                OnClearPopup();
            });
        }
        else {
            BlockPopupTransition.PopupAnimation(() =>
            {
                QuestReporter.Tutorial();
                Scene.ClosePopup("TutorialPopup");
            });
        }
    }


    /// <summary>
    /// From the intro page this advances to page 1, the first puzzle.
    /// </summary>
    void OnClickPlay() {
        BMSoundHelper.Play("se_btnclick");
        OnClearPopup();
    }

    void OnClickSkip() {
        if (curtain.activeSelf)
            return;

        BMSoundHelper.Play("se_btnclick");

        BlockPopupTransition.PopupAnimation(() =>
        {
            Scene.ClosePopup("TutorialPopup");
        });
    }

    #endregion
}
