/*
 * Drives the level editor scene. On entry it subscribes its handlers to the EditLevelConditions
 * commands and to the draw control's tile count, and on leave it removes the same subscriptions.
 * Each command that changes a package hands the work to an EditGenerator, rereads the package from
 * disk with LoadPackage, picks the affected level by its 1-based index and shows it with
 * LoadLevel. The isCustom flag switches between the puzzle view, where levels are shown, and the
 * drawing view, whose board is passed to the generator as a custom map; LoadLevel does nothing
 * while the drawing view is active.
 */
using UnityEngine;
using System.IO;
using JsonFx.Json;

public class EditSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{

    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;

    public tk2dTextMesh title;
    public tk2dTextMesh currentTileCount;
    public PuzzleCtrl puzzleCtrl;
    public EditDrawCtrl editDrawCtrl;
    public EditLevelConditions conditions;
    public GameObject rotateObj;
    public GameObject doubleObj;
    public GameObject fakeObj;
    public tk2dTextMesh blockCount;
    public GameObject topDown;
    public GameObject bottom;
    public GameObject bottomUp;
    public GameObject bottomDown;
    public GameObject btnBottom;

    /// <summary>
    /// editPackage is rebuilt from the file on every reload; level stays null until one is picked,
    /// and InitMapInfo then falls back to a 9 by 6 board.
    /// </summary>
    Data.Package editPackage;
    Data.Level level;


    float time = 0f;
    bool isCustom = false;

    public GameObject customCheck;

    /// <summary>
    /// Tracks the solution toggle; LoadLevel resets it so each newly shown level starts with the
    /// solution off.
    /// </summary>
    bool isSolution = false;

    // Update is called once per frame
    void Update()
    {
    }

    EditGenerator generator = new EditGenerator();

    /// <summary>
    /// Reads the JSON stored under packageName plus _package, and a missing file gives an empty
    /// package instead of an error. Levels are renumbered 0, 1, 2 by position, so num matches the
    /// array slot after deletes or swaps, and the title shows num plus one.
    /// </summary>
    void LoadPackage(string packageName)
    {
        string s = null;
        Data.Level[] levels;
        try
        {
            s = JsonFileSystem.Read(packageName + "_package");
            levels = JsonReader.Deserialize<Data.Level[]>(s);
        }
        catch (System.IO.FileNotFoundException e)
        {
            Debug.Log(e);
            levels = new Data.Level[0];
        }

        editPackage = new Data.Package();
        editPackage.levels = levels;
        for (int i = 0; i < editPackage.levels.Length; i++)
        {
            editPackage.levels[i].num = i;
        }

        conditions.levelLength = editPackage.levels.Length;
    }

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {

        conditions.OnGeneratorLevel += OnClickGenerator;
        conditions.OnAddGeneratorLevel += OnClickAddGenerator;
        conditions.OnLevelLoad += OnClickLoad;
        conditions.OnChangeLevel += OnClickChange;
        conditions.OnDeleteLevel += OnClickDelete;
        conditions.OnShuppleIndex += OnClickShuppleIndex;
        conditions.OnOverlapCheck += OnClickOverlap;
        conditions.OnPackageOverlapBlockCheck += OnClickPackageOverlapBlock;
        conditions.OnPorting += OnClickPorting;
        editDrawCtrl.onUpdateTileCount += OnUpdateTileCount;

        InitMapInfo();

        // Flipping isCustom here and again inside OnClickEdit leaves it unchanged, but makes
        // OnClickEdit apply the matching visibility; starting from false that means the puzzle
        // view is on and the drawing view and custom check are off.
        isCustom = !isCustom;
        OnClickEdit();
    }


    public void OnLeaveScene()
    {
        conditions.OnGeneratorLevel -= OnClickGenerator;
        conditions.OnAddGeneratorLevel -= OnClickAddGenerator;
        conditions.OnLevelLoad -= OnClickLoad;
        conditions.OnChangeLevel -= OnClickChange;
        conditions.OnDeleteLevel -= OnClickDelete;
        conditions.OnShuppleIndex -= OnClickShuppleIndex;
        conditions.OnOverlapCheck -= OnClickOverlap;
        conditions.OnPackageOverlapBlockCheck -= OnClickPackageOverlapBlock;
        conditions.OnPorting -= OnClickPorting;
        editDrawCtrl.onUpdateTileCount -= OnUpdateTileCount;
    }

    void ClickBoardInfo()
    {
        Debug.Log("ClickBoardInfo");
        editDrawCtrl.GetBoard();
        editDrawCtrl.DebugBoard();
    }

    void OnEscape()
    {
        Scene.ChangeTo("IntroScene", null);
    }


    void LoadLevel()
    {
        // In drawing mode the puzzle control is inactive, so callers must switch back to the
        // puzzle view before calling this.
        if (!puzzleCtrl.gameObject.activeSelf) return;
        InitMapInfo();
        puzzleCtrl.LoadLevel(level, false, false, level.isRotate, false);
        title.text = "Level - " + (level.num + 1);
        title.Commit();
        rotateObj.SetActive(level.isRotate);
        doubleObj.SetActive(level.isDouble);
        fakeObj.SetActive(level.isFake);
        blockCount.text = "block : " + level.blockcount;
        isSolution = false;
    }

    void InitMapInfo()
    {
        float sizeX = 1.78f;
        BlockCoordinate.coordinate.sizeX = sizeX;
        BlockCoordinate.coordinate.sizeY = sizeX * 0.866f;
        BlockCoordinate.coordinate.width = level != null ? level.width : 9;
        BlockCoordinate.coordinate.height = level != null ? level.height : 6;


        float pos = BlockBannerAnchor.GetBannerPositionY();
        btnBottom.transform.localPosition = new Vector3(btnBottom.transform.localPosition.x, pos, btnBottom.transform.localPosition.z);

        bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, bottomDown.transform.parent.localPosition.y + bottomDown.transform.localPosition.y, bottom.transform.localPosition.z);
        // Centers the board vertically between the top and bottom bars. For example, topDown at y
        // 4 and bottomUp at -1 under a parent at -3 give (4 - 3 - 1) / 2 = 0. The bottom parts add
        // their parent's y because they sit under a different parent.
        float y = (topDown.transform.localPosition.y + bottomUp.transform.parent.localPosition.y + bottomUp.transform.localPosition.y) * 0.5f;



        puzzleCtrl.transform.localPosition = new Vector3(puzzleCtrl.transform.localPosition.x, y, puzzleCtrl.transform.localPosition.z);
        // The drawing control takes the same position so both views appear in the same place.
        editDrawCtrl.transform.localPosition = puzzleCtrl.transform.localPosition;
    }


    void Hint()
    {

        puzzleCtrl.UseHint();
    }

    void Solution()
    {
        isSolution = !isSolution;
        puzzleCtrl.Solution(isSolution);
    }

    void Reflash()
    {

        LoadLevel();
    }

    void ReSet()
    {
        editDrawCtrl.ReSet();
    }

    void OnClickGenerator(int index)
    {
        int[][] mapData = null;
        // In drawing mode the drawn board is sent as the map to fill; otherwise mapData stays
        // null.
        if (isCustom)
        {
            mapData = editDrawCtrl.GetBoard();
        }
        // Passes -1 as the last argument, where OnClickAddGenerator passes the zero-based index.
        generator.GeneratorLevel(conditions.packageName, conditions.levelCount, conditions.widthMin, conditions.widthMax, conditions.heightMin, conditions.heightMax, conditions.minBlockTile, conditions.maxBlockTile, conditions.blockCount, conditions.overlapBlockCount, conditions.isDouble, conditions.isRotate, conditions.isFake, conditions.fakeCount, isCustom, mapData, -1);
        LoadPackage(conditions.packageName);
        level = editPackage.levels[index - 1];
        // Setting isCustom to true and letting OnClickEdit toggle it always ends in the puzzle
        // view, which LoadLevel needs in order to show the result.
        isCustom = true;
        OnClickEdit();
        LoadLevel();
    }

    void OnClickAddGenerator(int index)
    {
        int[][] mapData = null;
        if (isCustom)
        {
            mapData = editDrawCtrl.GetBoard();
        }
        generator.GeneratorLevel(conditions.packageName, conditions.levelCount, conditions.widthMin, conditions.widthMax, conditions.heightMin, conditions.heightMax, conditions.minBlockTile, conditions.maxBlockTile, conditions.blockCount, conditions.overlapBlockCount, conditions.isDouble, conditions.isRotate, conditions.isFake, conditions.fakeCount, isCustom, mapData, index - 1);
        LoadPackage(conditions.packageName);
        level = editPackage.levels[index - 1];
        isCustom = true;
        OnClickEdit();
        LoadLevel();
    }

    void OnClickLoad(int index)
    {
        // Ignores loads before any package has been read or past the last level; with 4 levels,
        // index 5 becomes slot 4 and is rejected.
        if (editPackage == null || (index - 1) >= editPackage.levels.Length)
        {
            return;
        }
        level = editPackage.levels[index - 1];
        LoadLevel();
    }

    void OnClickChange(int index1, int index2)
    {
        generator.ChangeLevel(conditions.packageName, index1 - 1, index2 - 1);
        LoadPackage(conditions.packageName);
        level = editPackage.levels[index1 - 1];
        LoadLevel();
    }

    void OnClickDelete(int index)
    {
        generator.Delete(conditions.packageName, index - 1);
        LoadPackage(conditions.packageName);
        // With no levels left, nothing new is loaded and the previously shown level stays on
        // screen.
        if (editPackage.levels.Length == 0) return;
        // If the deleted level was the last one, the new last level is shown. With 5 levels,
        // deleting index 5 leaves 4 and shows levels[3]; deleting index 2 shows levels[1], the
        // level that moved into its place.
        if (editPackage.levels.Length - 1 < index - 1)
        {
            level = editPackage.levels[index - 2];
        }
        else
        {
            level = editPackage.levels[index - 1];
        }
        LoadLevel();
    }

    void OnClickShuppleIndex(int index)
    {
        generator.ShuppleIndex(conditions.packageName, index - 1);
        LoadPackage(conditions.packageName);
        level = editPackage.levels[index - 1];
        LoadLevel();
    }
    void OnClickOverlap()
    {
        generator.Overlap(conditions.packageName);
    }

    void OnClickPackageOverlapBlock()
    {
        generator.PackageOverlapBlock(conditions.packageName, conditions.overlapBlockCount);
    }

    void OnClickEdit()
    {
        // Each call toggles between the drawing view and the puzzle view, keeping exactly one of
        // the two controls active.
        isCustom = !isCustom;
        customCheck.SetActive(isCustom);
        puzzleCtrl.gameObject.SetActive(!isCustom);
        editDrawCtrl.gameObject.SetActive(isCustom);
    }

    void OnClickPorting()
    {
        generator.Porting(conditions.portingPackage, conditions.porting);
    }

    void OnUpdateTileCount(string tileCount)
    {
        currentTileCount.text = tileCount;
        // Commit applies the new text to the tk2d text mesh.
        currentTileCount.Commit();
    }
}
