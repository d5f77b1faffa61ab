/*
 * Builds and runs one puzzle screen in which pieces are dragged from a tray onto a board of cells.
 * LoadLevel lays out the board and obstacle cells and creates aligned root lists for each piece:
 * the movable piece, its snapping shadow, its tray copy and, for solution pieces, a hint. It then
 * packs the tray copies into a grid around initPoint. InputManager events, attached only while
 * enabled, drive a down, drag and up cycle: down lifts the nearest touched piece, drag snaps the
 * shadow to valid board points, and up either places the piece there or animates it back to its
 * tray copy. The boardInfos list is the shared board state, where a negative index marks an empty
 * cell; placing, hints, the tutorial finger, clear detection and reset all read it. In rotate mode
 * a tap turns a piece by 60 degrees, while a drag of more than 100 pixels moves it instead.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio.Linq;
using PriveLio.Diagnostics;

/// <summary>
/// 게임화면을 제어하는 스크립트
/// </summary>
public class PuzzleCtrl : MonoBehaviour
{
    /// <summary>
    /// 마우스 인풋을 캔슬할지 결정하는 델리게이트.
    /// </summary>
    public delegate bool OnInputCancle();

    /// <summary>
    /// Camera.
    /// </summary>
    public Camera           viewCamera;

    /// <summary>
    /// BoardGameObject.
    /// </summary>
    public GameObject       boardBg;
    /// <summary>
    /// 터치 발생시 이동할 GameObject.
    /// </summary>
    public GameObject       clickObject;
    /// <summary>
    /// 조각맞추기 시작전 기존에 설정된 위치를 리셋하기 위한 GameObject.
    /// </summary>
    public GameObject       initPoint;

    /// <summary>
    /// 에디트 모드 이면 True.
    /// </summary>
    public bool             isEdit;
    /// <summary>
    /// 회전 위치 설정시 사용될 오브젝트.
    /// </summary>
    public GameObject       rotatePosition;
    /// <summary>
    /// 상단 위치.
    /// </summary>
    public GameObject       topPosition;
    /// <summary>
    /// 하단 위치.
    /// </summary>
    public GameObject       bottomPosition;

    /// <summary>
    /// 마우스 인풋을 캔슬할지 결정해준다.
    /// </summary>
    public OnInputCancle    inputCancle;

    /// <summary>
    /// 튜토리얼시 선택 블록 안내에 사용되는 오브젝트.
    /// </summary>
    public GameObject       finger;
    /// <summary>
    /// 클릭금지 오브젝트.
    /// </summary>
    public GameObject       curtain;
    
    /// <summary>
    /// 상단 Y 좌표.
    /// </summary>
    private float           topY;
    /// <summary>
    /// 하단 Y 좌표.
    /// </summary>
    private float           bottomY;
    /// <summary>
    /// 좌측 X 좌표.
    /// </summary>
    private float           leftX = -6.66f;
    /// <summary>
    /// 우측 X 좌표 .
    /// </summary>
    private float           rightX = 6.66f;

    /// <summary>
    /// 생성된 보드리스트.
    /// </summary>
    private List<BoardWidgetHandler>            boardWidgets = new List<BoardWidgetHandler>();
    /// <summary>
    /// 생성된 초기보드 리스트.
    /// </summary>
    private List<BoardWidgetHandler>            initBoardWidgets = new List<BoardWidgetHandler>();
    /// <summary>
    /// 생성된 장애물 리스트.
    /// </summary>
    private List<HinderWidgetHandler>           hinderWidgets = new List<HinderWidgetHandler>();
    /// <summary>
    /// 생성된 조각맞추기 그룹.
    /// </summary>
    private List<BoxRootWidgetHandler>          boxRootWidgets = new List<BoxRootWidgetHandler>();
    /// <summary>
    /// 생성된 힌트 조각맞추기 그룹.
    /// </summary>
    private List<BoxRootWidgetHandler>          boxHintRootWidgets = new List<BoxRootWidgetHandler>();
    /// <summary>
    /// 생성된 조각맞추기 그림자 그룹.
    /// </summary>
    private List<BoxRootWidgetHandler>          boxShadowRootWidgets = new List<BoxRootWidgetHandler>();
    /// <summary>
    /// 생성된 초기 조각맞추기 그룹.
    /// </summary>
    private List<BoxRootWidgetHandler>          boxInitRootWidgets = new List<BoxRootWidgetHandler>();
    /// <summary>
    /// 생성된 보드 정보.
    /// </summary>
    private List<BoardInfo>                     boardInfos = new List<BoardInfo>();
    /// <summary>
    /// 초기 조각맞추기 정보.
    /// </summary>
    private List<BoardInfo>                     initInfos = new List<BoardInfo>();

    /// <summary>
    /// 현재 터치된 조각.
    /// </summary>
    private BoxWidgetHandler                    currentBox;
    /// <summary>
    /// 현재 터치된 조각그룹.
    /// </summary>
    private BoxRootWidgetHandler                currentRoot;
    /// <summary>
    /// 현재 필드에 보여질 조각그룹.
    /// </summary>
    private BoxRootWidgetHandler                currentShadowRoot;
    /// <summary>
    /// 현재 초기 조각맞추기 그룹.
    /// </summary>
    private BoxRootWidgetHandler                currentInitRoot;

    /// <summary>
    /// 회전상태 인가?
    /// </summary>
    private bool            isRotate;
    /// <summary>
    /// 회전 모드 인가?
    /// </summary>
    private bool            isRotateMode;
    /// <summary>
    /// 튜토리얼 상태인가?
    /// </summary>
    private bool            isTutorial;
    /// <summary>
    /// 현재 레벨.
    /// </summary>
    private Data.Level       currentlevel;

    /// <summary>
    /// 현재 플레이 시간.
    /// </summary>
    private float           playTime = 0f;
    /// <summary>
    /// 터치 발생한 카운팅.
    /// </summary>
    private int             moveCount = 0;
    /// <summary>
    /// 조각 설치를 방해하는 효과를 시작했는가?
    /// </summary>
    private bool            isBlockedGame = false;
    /// <summary>
    /// Screen position recorded on mouse-down when a rotation is pending. OnMouseDrag measures
    /// against it to decide whether the gesture has become a move, and OnMouseUp zeroes it after a
    /// rotation.
    /// </summary>
    private Vector3         downPos = Vector3.zero;

    /// <summary>
    /// Board point where the shadow was last snapped during the current drag. Null means no valid
    /// spot is held, and OnMouseUp then sends the piece back to the tray instead of placing it. It
    /// is cleared on every mouse-down.
    /// </summary>
    private Point?          lastFixedShadowPoint;

    // 터치 이벤트가 발생된 횟수
    public System.Action<int>       onMouseCount;
    /// <summary>
    /// 조각맞추기에 성공한 경우 발생되는 메소드.
    /// </summary>
    public System.Action<float, int>    onPuzzleClear;
    /// <summary>
    /// Raised at the end of every mouse-up that gets past the guards, whether the piece was placed,
    /// returned to the tray or only rotated.
    /// </summary>
    public System.Action            onChangeBoard;

    /// <summary>
    /// Returns the live list itself, so callers see, and can change, the same cell entries that
    /// placement and IsCleared use.
    /// </summary>
    public List<BoardInfo> BoardInfos
    {
        get
        {
            return boardInfos;
        }
    }

    /// <summary>
    /// Counts one move per piece root, so pieces beyond blockcount are included.
    /// </summary>
    public int GetMinMoves
    {
        get
        {
            return boxRootWidgets.Count;
        }
    }

    public int MoveCount
    {
        get
        {
            return moveCount;
        }
    }

    /// <summary>
    /// Accumulates elapsed seconds every frame while enabled. LoadLevel zeroes it only for a fresh
    /// load, so a replay keeps counting; the total is passed to onPuzzleClear.
    /// </summary>
    void Update()
    {
        playTime += Time.deltaTime;
    }

    /// <summary>
    /// Handlers are attached here and detached in OnDisable, so a disabled controller ignores input
    /// and a re-enabled one does not receive each event twice.
    /// </summary>
    void OnEnable()
    {
        InputManager.onMouseDown        += OnMouseDown;
        InputManager.onMouseDrag        += OnMouseDrag;
        InputManager.onMouseUp          += OnMouseUp;
    }

    void OnDisable()
    {
        InputManager.onMouseDown        -= OnMouseDown;
        InputManager.onMouseDrag        -= OnMouseDrag;
        InputManager.onMouseUp          -= OnMouseUp;
    }

    /// <summary>
    /// 레벨을 로드한다.
    /// 레벨을 로드하면서 게임화면을 구성 하고 조각을 설정한다.
    /// </summary>
    /// <param name="_level">Level.</param>
    public void LoadLevel(Data.Level _level, bool _isTutorial, bool _isClearPosition = false, bool _isRotateMode = false, bool _isReply = false)
    {
        ActionRecorder.SetEntryPoint("PuzzleCtrl.Loadlevel#1");

        Debugger.Assert(_level != null, "PuzzleCtrl _level != null");

        this.isTutorial    = _isTutorial;

        // A clear-position load pre-places the solution pieces on the board and sets
        // isBlockedGame. While it is set, all three mouse handlers return at once, until UseReply
        // clears it.
        if( _isClearPosition == true )
        {
            this.isBlockedGame = true;
        }
        else
        {
            this.isBlockedGame = false;
        }

        this.isRotateMode = _isRotateMode;

        // On a replay the counters keep running and currentlevel is not replaced, so the _level
        // argument is only asserted and the previous level is rebuilt.
        if( _isReply == false )
        {
            this.moveCount = 0;
            this.playTime = 0;
            this.currentlevel = _level;
        }
        
        if( this.isRotateMode == true )
        {
            // GeneratePixBlock reads rotateIndex in step with currentlevel.index, so rotate mode
            // needs it present.
            Debugger.Assert(currentlevel.rotateIndex != null, "currentlevel.rotateIndex != null");
        }

        // These are the limits Rotate uses to push a turned piece back on screen. Each is inset by
        // half a tray cell, and the horizontal pair replaces the field defaults. For example, with
        // a tray cell size of 1.0 along X, leftX becomes -5.82 and rightX becomes 5.82.
        this.topY           = this.topPosition.transform.position.y - (BlockCoordinate.initCoordinate.sizeY / 2.0f);
        this.bottomY        = this.bottomPosition.transform.position.y + (BlockCoordinate.initCoordinate.sizeY / 2.0f);
        this.leftX          = -6.32f + (BlockCoordinate.initCoordinate.sizeX / 2.0f);
        this.rightX         = 6.32f - (BlockCoordinate.initCoordinate.sizeX / 2.0f);

        // The order matters. GeneratePosition measures the board and obstacle widgets placed just
        // before it, and GenerateBlock uses the boardInfos just built. GenerateInitBoard must fill
        // initInfos before GeneratePixBlock packs the tray, and colouring runs last on the
        // finished layout. On replay GeneratePosition is skipped, so the controller keeps its
        // current offset.
        GenerateBoard();
        GenerateHinder();

        if( _isReply == false )
        {
            GeneratePosition();
        }

        GenerateBlock(_isClearPosition, _isReply);
        GenerateInitBoard();
        GeneratePixBlock(_isClearPosition);

        SetColorBlock(true);

        if( this.isTutorial == true )
        {
            StartTutorial();
        }
    }

    /// <summary>
    /// 게임보드를 생성후 위치를 조정한다.
    /// </summary>
    void GenerateBoard()
    {
        ActionRecorder.SetEntryPoint("PuzzleCtrl.GenerateBoard#1");

        this.boardInfos.Clear();

        int idx = 0;
        // The board is made of every cell of the first blockcount pieces, so those pieces define
        // its shape exactly. Each entry starts at index -1, meaning empty.
        for(int j=0; j < this.currentlevel.blockcount ; j++)
        {
            for(int k=0; k < this.currentlevel.level[j].Length; k++)
            {
                Point   point = BlockCoordinate.coordinate.IndexToPuzzle((int)this.currentlevel.level[j][k]);

                Vector3    temp = BlockCoordinate.coordinate.PuzzleToWorld(point.x, point.y);
                temp.z = 0.0f;

                {
                    BoardInfo     boardInfo = new BoardInfo();

                    boardInfo.point = new Point(point);
                    boardInfo.index = -1;

                    this.boardInfos.Add(boardInfo);
                }

                // Widgets are pooled across loads: existing ones are reused by position, and new
                // ones are created only when the list is too short. ClearBoardWidget(idx) then
                // destroys the surplus. For example, after a 30-cell level, a 24-cell level reuses
                // 24 widgets and destroys the last 6.
                if( (this.boardWidgets.Count - 1) < idx )
                {
                    BoardWidgetHandler  widget = Widget.Create<BoardWidgetHandler>();
                    this.boardWidgets.Add(widget);
                }

                this.boardWidgets[idx].transform.parent = this.boardBg.transform;
                this.boardWidgets[idx].transform.localPosition = temp;
                this.boardWidgets[idx].transform.localScale = Vector3.one * BlockCoordinate.coordinate.sizeX;
                this.boardWidgets[idx].name = "board";
                idx++;
            }
        }

        ClearBoardWidget(idx);
    }

    void GenerateInitBoard()
    {
        this.initInfos.Clear();

        int idx = 0;
        // Builds the tray grid's empty cell list with width outer and height inner, so a 3 by 2
        // tray yields (0,0),(0,1),(1,0),(1,1),(2,0),(2,1). No widgets are created here, and with
        // idx still 0 the final call removes every entry of initBoardWidgets.
        for(int width = 0 ; width < BlockCoordinate.initCoordinate.width ; width++)
        {
            for(int height = 0 ; height < BlockCoordinate.initCoordinate.height ; height++)
            {
                BoardInfo     boardInfo = new BoardInfo();

                boardInfo.point = new Point(width, height);
                boardInfo.index = -1;

                this.initInfos.Add(boardInfo);
            }
        }

        ClearInitBoardWidget(idx);
    }

    void GenerateHinder()
    {
        int idx = 0;
        // A level without obstacles skips the loop, and ClearHinderWidget(0) then removes any left
        // from the previous level. Otherwise the same pooling as for board cells applies.
        if( this.currentlevel.hinder != null )
        {
            for(int j=0; j < this.currentlevel.hinder.Length; j++)
            {
                Point   point = BlockCoordinate.coordinate.IndexToPuzzle((int)this.currentlevel.hinder[j]);

                Vector3    temp = BlockCoordinate.coordinate.PuzzleToWorld(point.x, point.y);
                temp.z = 0.0f;

                if( (this.hinderWidgets.Count - 1) < idx )
                {
                    HinderWidgetHandler  widget = Widget.Create<HinderWidgetHandler>();
                    this.hinderWidgets.Add(widget);
                }

                this.hinderWidgets[idx].transform.parent = this.boardBg.transform;
                this.hinderWidgets[idx].transform.localPosition = temp;
                this.hinderWidgets[idx].transform.localScale = Vector3.one * BlockCoordinate.coordinate.sizeX;
                this.hinderWidgets[idx].name = "hinder";
                idx++;
            }
        }

        ClearHinderWidget(idx);
    }

    void GeneratePosition()
    {
        // Despite the names, topBoard ends as the smallest Y and bottomBoard as the largest Y
        // among the board and obstacle widgets.
        float   topBoard = 9999.0f;
        float   bottomBoard = -9999.0f;

        for(int i = 0 ; i < this.boardWidgets.Count ; i++)
        {
            if( this.boardWidgets[i].transform.position.y < topBoard )
            {
                topBoard = this.boardWidgets[i].transform.position.y;
            }

            if( this.boardWidgets[i].transform.position.y > bottomBoard )
            {
                bottomBoard = this.boardWidgets[i].transform.position.y;
            }
        }

        for(int i = 0 ; i < this.hinderWidgets.Count ; i++)
        {
            if( this.hinderWidgets[i].transform.position.y < topBoard )
            {
                topBoard = this.hinderWidgets[i].transform.position.y;
            }

            if( this.hinderWidgets[i].transform.position.y > bottomBoard )
            {
                bottomBoard = this.hinderWidgets[i].transform.position.y;
            }
        }

        Vector3     current = this.transform.position;
        // gap is the offset of that span's midpoint from the controller's Y, and the controller's
        // local Y is lowered by it while X stays unchanged. For example, with the controller at y
        // 0 and cells spanning y 1 to 5, gap is 3 and the controller moves down by 3. If both
        // lists are empty, the sentinels cancel and gap equals minus the controller's Y.
        float       gap = ((topBoard - current.y) + (bottomBoard - current.y)) / 2.0f;
        
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - gap, this.transform.localPosition.z);
    }

    void GenerateBlock(bool isClearPosition, bool isReply)
    {
        // Shuffles the piece indices with a generator seeded by the level number, giving a fixed
        // per-level permutation that becomes each piece's colour value. The same level therefore
        // gets the same colours on every load, replays included. For example, three pieces start
        // as [0,1,2], and each pass moves one randomly chosen remaining entry into colorList.
        List<int>       randomList = new List<int>();

        for(int i=0 ; i < this.currentlevel.level.Length ; i++)
        {
            randomList.Add(i);
        }

        List<int>           colorList = new List<int>();

        System.Random       rng = new System.Random(this.currentlevel.num);

        while (randomList.Count > 0)
        {
            int choice = rng.Next(0, randomList.Count);

            colorList.Add(randomList[choice]);
            randomList.RemoveAt(choice);
        }

        // Each piece is anchored at its first cell, level[i][0]. The root and shadow sit at depth
        // -2, the tray copy at -3 and the hint at -1.
        for(int i = 0 ; i < this.currentlevel.level.Length ; i++)
        {
            Point       point = BlockCoordinate.coordinate.IndexToPuzzle((int)this.currentlevel.level[i][0]);

            Vector3     temp = BlockCoordinate.coordinate.PuzzleToWorld(point.x, point.y);
            temp.z = -2.0f;
            
            // The piece, shadow and tray-copy lists grow together, so one index always refers to
            // the same piece in all three. The hint list grows separately because only solution
            // pieces get hints.
            if( (this.boxRootWidgets.Count - 1) < i )
            {
                BoxRootWidgetHandler  rootWidget = Widget.Create<BoxRootWidgetHandler>();
                this.boxRootWidgets.Add(rootWidget);

                BoxRootWidgetHandler  shadowRootWidget = Widget.Create<BoxRootWidgetHandler>();
                this.boxShadowRootWidgets.Add(shadowRootWidget);

                BoxRootWidgetHandler  initRootWidget = Widget.Create<BoxRootWidgetHandler>();
                this.boxInitRootWidgets.Add(initRootWidget);
            }

            this.boxRootWidgets[i].transform.parent = this.transform;
            this.boxRootWidgets[i].transform.localPosition = temp;
            this.boxRootWidgets[i].name = "boxRoot" + i;
            this.boxRootWidgets[i].transform.localScale = Vector3.one;
            this.boxRootWidgets[i].SetData(this.gameObject, this.currentlevel.level[i], i, colorList[i], false, false, true);

            // With clear position, solution pieces (index below blockcount) are placed at their
            // anchor in boardInfos at board scale. Every other piece shrinks to tray scale, which
            // is the tray cell size over the board cell size; for example, 0.6 when tray cells are
            // 0.6 and board cells 1.0.
            if( isClearPosition == true && i < currentlevel.blockcount )
            {
                this.boxRootWidgets[i].SetValidPosition(boardInfos, point);
            }
            else
            {
                this.boxRootWidgets[i].transform.localScale = Vector3.one * (BlockCoordinate.initCoordinate.sizeX / BlockCoordinate.coordinate.sizeX);
            }
            
            this.boxShadowRootWidgets[i].transform.parent = this.transform;
            this.boxShadowRootWidgets[i].transform.localPosition = temp;
            this.boxShadowRootWidgets[i].name = "boxShadowRoot" + i;
            this.boxShadowRootWidgets[i].transform.localScale = Vector3.one;
            this.boxShadowRootWidgets[i].SetData(this.gameObject, this.currentlevel.level[i], i, colorList[i], true, false, false);

            if( isClearPosition == false || i >= currentlevel.blockcount )
            {
                this.boxShadowRootWidgets[i].transform.localScale = Vector3.one * (BlockCoordinate.initCoordinate.sizeX / BlockCoordinate.coordinate.sizeX);
            }
            
            this.boxInitRootWidgets[i].transform.parent = this.transform;

            temp.z = -3.0f;
            this.boxInitRootWidgets[i].transform.localPosition = temp;
            this.boxInitRootWidgets[i].name = "boxInitRoot" + i;
            this.boxInitRootWidgets[i].transform.localScale = Vector3.one;
            this.boxInitRootWidgets[i].SetData(this.gameObject, this.currentlevel.level[i], i, colorList[i], false, true, false);
            this.boxInitRootWidgets[i].transform.localScale = Vector3.one * (BlockCoordinate.initCoordinate.sizeX / BlockCoordinate.coordinate.sizeX);

            // Hints exist only for solution pieces and are built only on a fresh load. Each starts
            // hidden, and HintAnimation is added only once, so reused widgets do not gain a second
            // copy.
            if( this.currentlevel.blockcount > i )
            {
                if( isReply == false )
                {
                    if( (this.boxHintRootWidgets.Count - 1) < i )
                    {
                        BoxRootWidgetHandler  hintRootWidget = Widget.Create<BoxRootWidgetHandler>();
                        this.boxHintRootWidgets.Add(hintRootWidget);
                    }

                    temp.z = -1.0f;
                    this.boxHintRootWidgets[i].transform.parent = this.transform;
                    this.boxHintRootWidgets[i].transform.localPosition = temp;
                    this.boxHintRootWidgets[i].name = "boxHintRoot" + i;
                    this.boxHintRootWidgets[i].transform.localScale = Vector3.one;
                    this.boxHintRootWidgets[i].SetData(this.gameObject, this.currentlevel.level[i], i, colorList[i], true, false, false);
                    this.boxHintRootWidgets[i].gameObject.SetActive(false);   

                    if( this.boxHintRootWidgets[i].gameObject.GetComponent<HintAnimation>() == null )
                    {
                        this.boxHintRootWidgets[i].gameObject.AddComponent<HintAnimation>();
                    }
                }         
            }
            
        }

        // Trims each pooled list to this level: pieces, shadows and tray copies to the piece
        // count, and hints to blockcount.
        ClearBoxRootWidget(this.currentlevel.level.Length);
        ClearBoxHintRootWidget(this.currentlevel.blockcount);
        ClearBoxShadowRootWidget(this.currentlevel.level.Length);
        ClearBoxInitRootWidget(this.currentlevel.level.Length);
    }

    void GeneratePixBlock(bool isClearPosition = false)
    {
        // initPoint is put back at a fixed start before packing, so the centring shift applied at
        // the end of the previous load does not accumulate.
        this.initPoint.transform.localPosition = new Vector3(0, 2.78f, 0.0f);

        // Pieces are packed in the order given by currentlevel.index. rotateIndex is read at the
        // same loop position i, not at the piece index.
        for(int i = 0 ; i < this.currentlevel.index.Length ; i++)
        {
            int     idx = this.currentlevel.index[i];

            // Rotate works on the current* fields, so they point at this piece for the call and
            // are reset afterwards. On a normal rotate-mode load, the piece, shadow and tray copy
            // all turn by rotateIndex[i] steps of 60 degrees.
            if( this.isRotateMode == true && isClearPosition == false )
            {
                this.currentRoot = this.boxRootWidgets[idx];
                this.currentShadowRoot = this.boxShadowRootWidgets[idx];
                this.currentInitRoot = this.boxInitRootWidgets[idx];
                Rotate(this.currentlevel.rotateIndex[i], true);
                this.currentRoot = null;
                this.currentShadowRoot = null;
                this.currentInitRoot = null;
            }
            else if ( this.isRotateMode == true )
            {
                if( isClearPosition == true )
                {
                    this.currentRoot = this.boxRootWidgets[idx];
                    this.currentShadowRoot = this.boxShadowRootWidgets[idx];
                    this.currentInitRoot = this.boxInitRootWidgets[idx];
                    RotateOnlyInitRoot(this.boxRootWidgets[idx], this.currentlevel.rotateIndex[i]);
                    this.currentRoot = null;
                    this.currentShadowRoot = null;
                    this.currentInitRoot = null;
                }
            }

            // PixBlockPosition returns the first tray spot that IsValidPosition accepts. Its -100
            // result means the piece fitted nowhere, and the piece is then left where
            // GenerateBlock put it.
            Point     point = PixBlockPosition(this.boxInitRootWidgets[idx]);

            if( point.x != -100 )
            {
                // This call runs before the next piece's scan, so that scan sees initInfos as this
                // call leaves it.
                this.boxInitRootWidgets[idx].SetInitValidPosition(initInfos, point, true);

                Vector3 temp = BlockCoordinate.initCoordinate.PuzzleToWorld(point.x, point.y);
                temp.z = -2.0f;

                // Pre-placed solution pieces keep their board position. Only pieces headed for the
                // tray have their root and shadow parented to initPoint and moved with the tray
                // copy, with the parent set first so that temp is read in initPoint's space.
                if( isClearPosition == false || idx >= currentlevel.blockcount )
                {
                    this.boxRootWidgets[idx].transform.parent = this.initPoint.transform;
                    this.boxRootWidgets[idx].transform.localPosition = temp;
                    this.boxShadowRootWidgets[idx].transform.parent = this.initPoint.transform;
                    this.boxShadowRootWidgets[idx].transform.localPosition = temp;
                }

                this.boxInitRootWidgets[idx].transform.parent = this.initPoint.transform;
                this.boxInitRootWidgets[idx].transform.localPosition = temp;
            }
        }

        // These locals hide the fields of the same names. They collect the world-space extent of
        // every tray-copy cell, with topY ending as the smallest Y.
        float   leftX   = 9999.0f;
        float   rightX  = -9999.0f;
        float   topY    = 9999.0f;
        float   bottomY = -9999.0f;

        for(int i = 0 ; i < this.boxInitRootWidgets.Count ; i++)
        {
            for(int j = 0 ; j < this.boxInitRootWidgets[i].boxWidgets.Count ; j++)
            {
                if( this.boxInitRootWidgets[i].boxWidgets[j].transform.position.x < leftX )
                {
                    leftX = this.boxInitRootWidgets[i].boxWidgets[j].transform.position.x;
                }
                if( this.boxInitRootWidgets[i].boxWidgets[j].transform.position.x > rightX )
                {
                    rightX = this.boxInitRootWidgets[i].boxWidgets[j].transform.position.x;
                }

                if( this.boxInitRootWidgets[i].boxWidgets[j].transform.position.y < topY )
                {
                    topY = this.boxInitRootWidgets[i].boxWidgets[j].transform.position.y;
                }
                if( this.boxInitRootWidgets[i].boxWidgets[j].transform.position.y > bottomY )
                {
                    bottomY = this.boxInitRootWidgets[i].boxWidgets[j].transform.position.y;
                }
            }
        }

        // The gaps are the offset of the extent's centre from initPoint. Moving initPoint's local
        // position back by them carries every root parented to it, so with an unscaled parent the
        // packed tray ends up centred where initPoint started. For example, cells spanning x 1 to
        // 3 with initPoint at x 0 give xGap 2, and initPoint moves left by 2.
        float    xGap = ((leftX - this.initPoint.transform.position.x) + (rightX - this.initPoint.transform.position.x)) / 2.0f;
        float    yGap = ((topY - this.initPoint.transform.position.y) + (bottomY - this.initPoint.transform.position.y)) / 2.0f;

        this.initPoint.transform.localPosition = new Vector3(this.initPoint.transform.localPosition.x - xGap, this.initPoint.transform.localPosition.y - yGap, 0);

        // Unity's parent assignment keeps world positions, so every root stays where the centring
        // left it. The tray list's Count also indexes the other two lists because all three have
        // equal length.
        for( int i = 0 ; i < this.boxInitRootWidgets.Count ; i++ )
        {
            this.boxRootWidgets[i].transform.parent = this.transform;
            this.boxShadowRootWidgets[i].transform.parent = this.transform;
            this.boxInitRootWidgets[i].transform.parent = this.transform;
        }

        // SetPoints runs only after every root has its final position relative to initPoint.
        for( int i = 0 ; i < this.boxRootWidgets.Count ; i++ )
        {
            this.boxRootWidgets[i].SetPoints(this.initPoint);
            this.boxShadowRootWidgets[i].SetPoints(this.initPoint);
            this.boxInitRootWidgets[i].SetPoints(this.initPoint);
        }
    }

    Point PixBlockPosition(BoxRootWidgetHandler widget)
    {
        Debugger.Assert(widget != null, "PuzzleCtrl widget != null");

        // Scans row by row with X inner and returns the first point IsValidPosition accepts; on a
        // 3-wide tray the order is (0,0),(1,0),(2,0),(0,1) and so on. (-100,-100) is the no-fit
        // result, which GeneratePixBlock checks through its X.
        for(int i = 0 ; i < BlockCoordinate.initCoordinate.height ; i++)
        {
            for(int j = 0 ; j < BlockCoordinate.initCoordinate.width ; j++)
            {
                if( widget.IsValidPosition(this.initInfos, new Point(j, i)) == true )
                {
                    return new Point(j, i);
                }
            }
        }

        return new Point(-100, -100);
    }

    /// <summary>
    /// 남은 보드 조각을 제거한다.
    /// </summary>
    /// <param name="index">Index.</param>
    void ClearBoardWidget(int index = 0)
    {
        ActionRecorder.SetEntryPoint("PuzzleCtrl.ClearBoardWidget#1");

        // Destroys every widget from index onward and drops it from the list; the default of 0
        // empties the list. Unity defers the actual destruction until the end of the frame, but
        // the list no longer holds the entries.
        for(int i = index; i < this.boardWidgets.Count ; i++)
        {
            UnityEngine.GameObject.Destroy(this.boardWidgets[i].gameObject);
        }

        this.boardWidgets.RemoveRange(index, (this.boardWidgets.Count - index));
    }

    void ClearInitBoardWidget(int index = 0)
    {
        for(int i = index; i < this.initBoardWidgets.Count ; i++)
        {
            GameObject.Destroy(this.initBoardWidgets[i].gameObject);
        }

        this.initBoardWidgets.RemoveRange(index, (this.initBoardWidgets.Count - index));
    }

    void ClearHinderWidget(int index = 0)
    {
        for(int i = index; i < this.hinderWidgets.Count ; i++)
        {
            UnityEngine.GameObject.Destroy(this.hinderWidgets[i].gameObject);
        }

        this.hinderWidgets.RemoveRange(index, (this.hinderWidgets.Count - index));
    }

    void ClearBoxRootWidget(int index = 0)
    {
        for(int i = index; i < this.boxRootWidgets.Count ; i++)
        {
            // If the held piece is among those destroyed it is forgotten, so the input handlers
            // that test currentRoot for null stop using it. The shadow and tray-copy versions
            // below do the same for their fields.
            if(this.currentRoot == this.boxRootWidgets[i])
            {
                this.currentRoot = null;
            }

            Object.Destroy(this.boxRootWidgets[i].gameObject);
        }

        this.boxRootWidgets.RemoveRange(index, (this.boxRootWidgets.Count - index));
    }

    void ClearBoxHintRootWidget(int index = 0)
    {
        for(int i = index; i < this.boxHintRootWidgets.Count ; i++)
        {
            Object.Destroy(this.boxHintRootWidgets[i].gameObject);
        }

        this.boxHintRootWidgets.RemoveRange(index, (this.boxHintRootWidgets.Count - index));
    }

    void ClearBoxShadowRootWidget(int index = 0)
    {
        for(int i = index; i < this.boxShadowRootWidgets.Count ; i++)
        {
            if(this.currentShadowRoot == this.boxShadowRootWidgets[i])
            {
                this.currentShadowRoot = null;
            }

            Object.Destroy(this.boxShadowRootWidgets[i].gameObject);
        }

        this.boxShadowRootWidgets.RemoveRange(index, (this.boxShadowRootWidgets.Count - index));
    }

    void ClearBoxInitRootWidget(int index = 0)
    {
        for(int i = index; i < this.boxInitRootWidgets.Count ; i++)
        {
            if(this.currentInitRoot == this.boxInitRootWidgets[i])
            {
                this.currentInitRoot = null;
            }

            Object.Destroy(this.boxInitRootWidgets[i].gameObject);
        }

        this.boxInitRootWidgets.RemoveRange(index, (this.boxInitRootWidgets.Count - index));
    }

    /// <summary>
    /// 터치 발생시 이벤트를 처리한다.
    /// </summary>
    /// <param name="mousePosition">Mouse position.</param>
    void OnMouseDown(Vector3 mousePosition)
    {
        // Copying the delegate to a local before the null test means the check and the call use
        // the same value.
        var cancle = inputCancle;
        if(cancle != null && cancle())
            return;
        
        if( this.viewCamera == null || this.viewCamera.enabled == false )
        {
            return;
        }

        // Input is ignored while the curtain is up, while the scene is locked outside a tutorial,
        // and while a pre-placed board is shown.
        if( (this.curtain.activeSelf == true) && (this.isTutorial == false) )
        {
            return;
        }

        if( Scene.IsLocked == true && this.isTutorial == false )
        {
            return;
        }

        if( this.isTutorial == true && this.curtain.activeSelf == true )
        {
            return;
        }

        if( this.isBlockedGame == true )
        {
            return;
        }

        // A piece still held, for example after a lost mouse-up, is dropped first, so two pieces
        // are never carried at once.
        if( this.currentRoot != null )
        {
            OnMouseUp( mousePosition );
        }

        // 마우스다운할때 초기화한다.
        this.lastFixedShadowPoint = null;
        this.currentBox = null;

        // The ray uses Input.mousePosition rather than the parameter. Among all "_box" hits within
        // 100 units, the winner is the one whose hit point lies closest to its own object's pivot,
        // which favours the cell touched nearest its centre over camera depth.
        Ray         ray = viewCamera.ScreenPointToRay(Input.mousePosition);
        var hits = Physics.RaycastAll( ray, 100.0f );
        var range = 99999.0f;

        foreach( var hit in hits )
        {
            if( hit.collider.gameObject.CompareTag("_box") == false )
            {
                continue;
            }

            var distance = (hit.point - hit.transform.position).magnitude;
            if( range > distance )
            {
                this.currentBox = hit.collider.gameObject.GetComponent<BoxWidgetHandler>();
                range = distance;
            }
        }

        if( this.currentBox == null )
        {
            return;
        }

        // The touched cell's parent root is matched against the piece list, and that list index
        // also selects the matching shadow and tray copy.
        for(int i = 0 ; i < this.boxRootWidgets.Count ; i++)
        {
            if( this.boxRootWidgets[i] == this.currentBox.transform.parent.GetComponent<BoxRootWidgetHandler>() )
            {
                this.currentRoot = this.boxRootWidgets[i];
                this.currentShadowRoot = this.boxShadowRootWidgets[i];
                this.currentInitRoot = this.boxInitRootWidgets[i];
            }
        }

        // isPermitClick is false while OnMouseUpAnimation is returning this piece, so grabbing it
        // mid-flight is refused and the selection is dropped.
        if( this.currentRoot.isPermitClick == false )
        {
            this.currentRoot = null;
            this.currentShadowRoot = null;
            this.currentInitRoot = null;
            return;
        }

        // Called with boardInfos before the piece moves, so the drag's validity checks run against
        // the board as this call leaves it.
        this.currentRoot.RemoveLastPosition(boardInfos);

        // In rotate mode, a piece still in the tray starts as a pending rotation, while a piece
        // already on the board is always lifted for dragging.
        if( this.isRotateMode == true && this.currentRoot.isSet == false )
        {
            this.isRotate = true;
            this.downPos = mousePosition;
        }

        if( this.isRotate == false )
        {
            // To lift the piece, clickObject is placed under the cursor at depth 0, the piece is
            // parented to it, and clickObject then moves to depth -9 to bring the piece forward.
            // The offset r puts the piece's rendered centre over the cursor horizontally and its
            // lowest rendered point one unit above the cursor, so the finger does not hide it.
            Vector3     move = viewCamera.ScreenToWorldPoint(mousePosition);
            move.z = 0.0f;
            this.clickObject.transform.position = move;

            this.currentRoot.transform.parent = this.clickObject.transform;

            move.z = -9.0f;
            this.clickObject.transform.position = move;

            this.currentRoot.transform.localScale = Vector3.one;
            Vector3     r = (Scene.GetRenderBound(this.currentRoot.gameObject).center - move);
            r.y = (Scene.GetRenderBound(this.currentRoot.gameObject).min.y - move.y) - 1.0f;
            this.currentRoot.transform.localPosition = this.currentRoot.transform.localPosition - r;
        }
        else
        {
            // A pending rotation only brings the piece forward in place.
            Vector3     move = this.currentRoot.transform.localPosition;
            move.z = -9.0f;
            this.currentRoot.transform.localPosition = move;
        }
        
        this.currentRoot.SetOutline(true);
        this.currentRoot.SetShadow(true);

        // Overlap colouring now leaves out the held piece.
        SetColorBlock(false);

        StopTutorial();

        BMSoundHelper.Play("se_blockup", false, 1.0f);

        // Lifting a placed piece hides its shadow and parks it on the tray copy, so no stale
        // preview remains on the board.
        if(this.currentRoot != null && this.currentRoot.isSet == true)
        {
            this.currentShadowRoot.transform.position = this.currentInitRoot.transform.position;
            this.currentShadowRoot.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 드래그 발생시 이벤트를 처리한다.
    /// 회전 대기 중에 드래그한 거리가 큰 경우 회전을 취소하고 이동으로 전환한다.
    /// </summary>
    /// <param name="mousePosition">Mouse position.</param>
    void OnMouseDrag(Vector3 mousePosition)
    {
        if( this.viewCamera == null || this.viewCamera.enabled == false )
        {
            return;
        }

        if( (this.curtain.activeSelf == true) && (this.isTutorial == false) )
        {
            return;
        }

        if( this.currentRoot == null)
        {
            return;
        }

        if( Scene.IsLocked == true && this.isTutorial == false )
        {
            return;
        }

        if( this.isTutorial == true && this.curtain.activeSelf == true )
        {
            return;
        }

        if( this.isBlockedGame == true )
        {
            return;
        }

        // A pending rotation becomes a move once the cursor has travelled more than 100 screen
        // pixels from the down position, measured on X and Y only. The piece is then lifted
        // exactly as in OnMouseDown.
        if( this.isRotateMode == true && this.isRotate == true && Vector2.Distance(this.downPos, mousePosition) > 100.0f )
        {
            Vector3     move = viewCamera.ScreenToWorldPoint(mousePosition);
            move.z = 0.0f;
            this.clickObject.transform.position = move;

            this.currentRoot.transform.parent = this.clickObject.transform;

            move.z = -9.0f;
            this.clickObject.transform.position = move;

            this.currentRoot.transform.localScale = Vector3.one;
            Vector3     r = (Scene.GetRenderBound(this.currentRoot.gameObject).center - move);
            r.y = (Scene.GetRenderBound(this.currentRoot.gameObject).min.y - move.y) - 1.0f;
            this.currentRoot.transform.localPosition = this.currentRoot.transform.localPosition - r;

            this.isRotate = false;
        }

        // clickObject follows the cursor on every drag, carrying the piece whenever the piece is
        // parented to it.
        Vector3     worldPosition = viewCamera.ScreenToWorldPoint(mousePosition);
        worldPosition.z = -9.0f;
        this.clickObject.transform.position = worldPosition;

        // Nothing is snapped while a rotation is still pending.
        if( this.isRotate == true )
        {
            return;
        }

        // The piece's position in controller space, converted to a board point, is the candidate
        // for snapping.
        var currentRootPoint = BlockCoordinate.coordinate.WorldToPuzzle( transform.InverseTransformPoint(this.currentRoot.transform.position) );

        // 고정된 상태일때 2칸을 초과해 벗어나면 리셋
        if( this.lastFixedShadowPoint.HasValue )
        {
            Point   diffPoint = this.lastFixedShadowPoint.Value - currentRootPoint;
            int     maxRange = 2;

            bool    isReset = (Mathf.Abs(diffPoint.x) > maxRange || Mathf.Abs(diffPoint.y) > maxRange);

            if( isReset == true )
            {
                this.currentShadowRoot.gameObject.SetActive(false);
                this.currentShadowRoot.transform.position = this.currentInitRoot.transform.position;

                this.lastFixedShadowPoint = null;
            }
        }

        // 어딘가 fit한 곳이 있다면!
        if( this.currentRoot.IsValidPosition(boardInfos, currentRootPoint))
        {
            UpdateShadowPosition(currentRootPoint);
        }
    }

    /// <summary>
    /// Remembers the snapped point for OnMouseUp and shows the shadow on that point at full board
    /// scale.
    /// </summary>
    private void UpdateShadowPosition(Point currentRootPoint)
    {
        this.lastFixedShadowPoint = currentRootPoint;
        this.currentShadowRoot.gameObject.SetActive(true);

        Vector3         temp = BlockCoordinate.coordinate.PuzzleToWorld(currentRootPoint);
        temp.z = -2.0f;

        this.currentShadowRoot.transform.localPosition = temp;
        this.currentShadowRoot.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 터치가 떨어지면 조각을 제자리로 놓는 이벤트 처리가 이루어진다.
    /// </summary>
    /// <param name="mousePosition">Mouse position.</param>
    void OnMouseUp(Vector3 mousePosition)
    {
        if (viewCamera == null || viewCamera.enabled == false)
            return; 
        
        if( (this.curtain.activeSelf == true) && (this.isTutorial == false) )
        {
            return;
        }

        if( this.currentRoot == null )
        {
            return;
        }

        if( Scene.IsLocked == true && this.isTutorial == false )
        {
            return;
        }

        if( this.isTutorial == true && this.curtain.activeSelf == true )
        {
            return;
        }

        if( this.isBlockedGame == true )
        {
            return;
        }

        // A release with a rotation still pending turns the piece one 60-degree step and counts no
        // move. Any other release adds one to the local count and one to the user record's total,
        // and reports the move to QuestReporter.
        if( this.isRotate == true )
        {
            Rotate(1);

            SetColorBlock();

            this.downPos = Vector3.zero;
        }
        else
        {
            this.moveCount++;
            DataContainer<Data.Root>.Data.userdata.record.allMoveCount++;
            QuestReporter.Move();
        }
        
        // The shadow is hidden, and both it and the piece return to the controller before the
        // board point is read.
        this.currentShadowRoot.gameObject.SetActive(false);
        this.currentShadowRoot.transform.parent = transform;

        this.currentRoot.transform.parent = transform;
        this.clickObject.transform.position = Vector3.zero;

        var currentRootPoint = BlockCoordinate.coordinate.WorldToPuzzle(transform.InverseTransformPoint(this.currentRoot.transform.position));

        // A rotation always ends back in the tray, so any snapped point is dropped.
        if (this.isRotate == true)
        {
            this.lastFixedShadowPoint = null;
        }

        if ( this.lastFixedShadowPoint == null )
        {
            // With no snapped point, the piece animates back to its tray copy at tray scale. This
            // is instant after a rotation, and otherwise takes 0.2 seconds with the wrong-drop
            // sound. isSet false keeps the piece in overlap colouring.
            int     idx = boxRootWidgets.FindIndex( item => item == this.currentRoot );

            if( this.isRotate == true )
            {
                OnMouseUpAnimation( this.boxInitRootWidgets[idx], this.currentRoot, Vector3.one * (BlockCoordinate.initCoordinate.sizeX / BlockCoordinate.coordinate.sizeX), 0.0f);
            }
            else
            {
                OnMouseUpAnimation( this.boxInitRootWidgets[idx], this.currentRoot, Vector3.one * (BlockCoordinate.initCoordinate.sizeX / BlockCoordinate.coordinate.sizeX), 0.2f);

                BMSoundHelper.Play("se_blockwrong", false, 1.0f);
            }

            this.currentRoot.isSet = false;

            if( this.onChangeBoard != null )
            {
                this.onChangeBoard();
            }
        }
        else
        {
            // With a snapped point, the piece is placed on those board cells at full board scale
            // and its shadow is turned off. isSet marks it as placed, so overlap colouring skips
            // it.
            Vector3         temp2 = BlockCoordinate.coordinate.PuzzleToWorld(this.lastFixedShadowPoint.Value);
            temp2.z = -2.0f;

            this.currentRoot.SetValidPosition(boardInfos, this.lastFixedShadowPoint.Value);
            this.currentRoot.transform.localPosition = temp2;
            this.currentRoot.transform.localScale = Vector3.one;
            this.currentRoot.SetShadow(false);
            this.currentRoot.isSet = true;

            if( this.isTutorial == true )
            {
                StartTutorial();
            }

            BMSoundHelper.Play("se_blockdown", false, 1.0f);

            if( this.onChangeBoard != null )
            {
                this.onChangeBoard();
            }

            // A full board reports play time and moves through onPuzzleClear. Hints are hidden
            // only when a listener is attached.
            if( this.IsCleared() == true )
            {
                if( this.onPuzzleClear != null )
                {
                    this.onPuzzleClear(this.playTime, this.moveCount);

                    StopHintAnimation();
                }
            }
        }

        this.currentRoot.SetOutline(false);

        this.currentBox = null;
        this.currentRoot = null;

        // onMouseCount fires only for moves, not rotations. isRotate is reset last because the
        // branches above read it.
        if( this.isRotate == false && this.onMouseCount != null )
        {
            this.onMouseCount(this.moveCount);
        }

        this.isRotate = false;
    }

    void OnMouseUpAnimation(BoxRootWidgetHandler handler, BoxRootWidgetHandler rootHandler, Vector3 scale, float time, System.Action CallBack = null)
    {
        Debugger.Assert(handler != null, "PuzzleCtrl handler != null");
        Debugger.Assert(rootHandler != null, "PuzzleCtrl rootHandler != null");
        Debugger.Assert(time >= 0, "PuzzleCtrl time >= 0");
        
        // HOTween.Complete with the piece's name finishes a tween still running for it, so its
        // callback fires before this new return begins.
        HOTween.Complete(rootHandler.name);
        Vector3     localPoisition;

        // The target is the tray copy's local position, which lines up with the piece because both
        // are children of the controller when this runs.
        localPoisition = handler.transform.localPosition;

        // Clicks on the piece are refused until the tween completes. The completion callback
        // re-enables them, recolours, restarts the tutorial finger and runs the caller's callback.
        // A time of 0 makes the return effectively immediate.
        rootHandler.isPermitClick = false;

        Sequence        seq = new Sequence(new SequenceParms().Id("OnMouseUpAnimation").Id(rootHandler.name).OnComplete( delegate()
        {
            rootHandler.isPermitClick = true;

            SetColorBlock();

            if( this.isTutorial == true )
            {
                StartTutorial();
            }

            if( CallBack != null )
            {
                CallBack();
            }
        }));
        seq.Insert( 0, HOTween.To(rootHandler.transform, time, "localPosition", localPoisition));
        seq.Insert( 0, HOTween.To(rootHandler.transform, time, "localScale", scale));
        seq.Play();
    }

    void SetColorBlock(bool inclusionCurrentBlock = true)
    {
        // Every cell is first reset to white. points and boxWidgets are indexed together, so each
        // root is expected to have one cell widget per point.
        for(int i = 0 ; i < this.boxRootWidgets.Count ; i++)
        {
            for(int j = 0 ; j < this.boxRootWidgets[i].points.Count ; j++)
            {
                this.boxRootWidgets[i].boxWidgets[j].sprite.color = Color.white;
            }
        }

        // Each ordered pair of distinct unplaced pieces then calls SetOverlapColor, so n unplaced
        // pieces give n×(n-1) calls, with each pair visited in both directions. With
        // inclusionCurrentBlock false, the held piece takes no part.
        for(int i = 0 ; i < this.boxRootWidgets.Count ; i++)
        {
            if( inclusionCurrentBlock == false && this.boxRootWidgets[i] == this.currentRoot )
            {
                continue;
            }

            for(int j = 0 ; j < this.boxRootWidgets.Count ; j++)
            {
                if( inclusionCurrentBlock == false && this.boxRootWidgets[j] == this.currentRoot )
                {
                    continue;
                }

                if( this.boxRootWidgets[i].isSet == true || this.boxRootWidgets[j].isSet == true )
                {
                    continue;
                }

                if( i != j )
                {
                    this.boxRootWidgets[i].SetOverlapColor(this.boxRootWidgets[j]);
                }
            }
        }
    }

    void Rotate(int angle = 1, bool isInit = false)
    {
        // The piece first moves onto the shadow's local position. Root, shadow and tray copy are
        // then parented under rotatePosition, placed at the piece's rotateRoot, so turning
        // rotatePosition by 60×angle degrees about Z pivots all three around the same point; angle
        // 2 gives 120 degrees.
        this.currentRoot.transform.localPosition = this.currentShadowRoot.transform.localPosition;
        this.rotatePosition.transform.position = this.currentRoot.rotateRoot.transform.position;

        this.currentRoot.transform.parent = this.rotatePosition.transform;
        this.currentShadowRoot.transform.parent = this.rotatePosition.transform;
        this.currentInitRoot.transform.parent = this.rotatePosition.transform;

        this.rotatePosition.transform.localEulerAngles = new Vector3(0, 0, 60 * angle);

        // Back under the controller, each root's rotation is baked into its cell positions: cells
        // are detached, the root's angle is zeroed, and cells are reattached with zero local
        // angle. The layout stays turned while the roots and cell sprites stay upright.
        this.currentRoot.transform.parent = transform;
        this.currentShadowRoot.transform.parent = transform;
        this.currentInitRoot.transform.parent = transform;

        foreach(var box in this.currentRoot.boxWidgets)
        {
            box.transform.parent = transform;
        }

        this.currentRoot.transform.localEulerAngles = Vector3.zero;

        foreach(var box in this.currentRoot.boxWidgets)
        {
            box.transform.parent = this.currentRoot.transform;
            box.transform.localEulerAngles = Vector3.zero;
        }

        foreach( var box in this.currentShadowRoot.boxWidgets)
        {
            box.transform.parent = transform;
        }

        this.currentShadowRoot.transform.localEulerAngles = Vector3.zero;

        foreach(var box in this.currentShadowRoot.boxWidgets)
        {
            box.transform.parent = this.currentShadowRoot.transform;
            box.transform.localEulerAngles = Vector3.zero;
        }

        foreach(var box in this.currentInitRoot.boxWidgets)
        {
            box.transform.parent = transform;
        }

        this.currentInitRoot.transform.localEulerAngles = Vector3.zero;

        foreach(var box in this.currentInitRoot.boxWidgets)
        {
            box.transform.parent = this.currentInitRoot.transform;
            box.transform.localEulerAngles = Vector3.zero;
        }

        // rotatePosition is reset, so the next call starts from zero.
        this.rotatePosition.transform.localEulerAngles = Vector3.zero;

        // After a player rotation, any cell beyond the screen limits pushes the whole piece back
        // in. Horizontal pushes come in steps of 0.75 tray cell widths, with half a row added
        // upward after an odd number of steps, consistent with columns staggered by half a row;
        // vertical pushes come in whole rows. For example, with sizeX 1.0, a cell 0.68 past leftX
        // needs one 0.75 step and also rises half a row.
        if( isInit == false )
        {
            float   rotateScale = BlockCoordinate.initCoordinate.sizeX * 0.75f;
            float   stepSizeY = BlockCoordinate.initCoordinate.sizeY;

            // Cells are children of the piece, so later checks in this loop already see earlier
            // shifts. The shadow and tray copy are given the same world position each time.
            foreach(var box in this.currentRoot.boxWidgets)
            {
                if(box.transform.position.x < this.leftX)
                {
                    float     step = Mathf.Max(box.transform.position.x, this.leftX) - Mathf.Min(box.transform.position.x, this.leftX);

                    float     range = Mathf.CeilToInt(step / rotateScale) * rotateScale;

                    Vector3     temp = this.currentRoot.transform.position;

                    temp.x += range;

                    if (Mathf.CeilToInt(step / rotateScale) % 2 == 1) {

                        temp.y += stepSizeY / 2;
                        
                    }

                    this.currentRoot.transform.position = temp;
                    this.currentShadowRoot.transform.position = temp;
                    this.currentInitRoot.transform.position = temp;
                }

                if( box.transform.position.x > this.rightX)
                {
                    float     step = Mathf.Max(box.transform.position.x, this.rightX) - Mathf.Min(box.transform.position.x, this.rightX);

                    float     range = Mathf.CeilToInt(step / rotateScale) * rotateScale;

                    Vector3     temp = this.currentRoot.transform.position;

                    temp.x -= range;

                    if (Mathf.CeilToInt(step / rotateScale) % 2 == 1) {

                        temp.y += stepSizeY / 2;

                    }

                    this.currentRoot.transform.position = temp;
                    this.currentShadowRoot.transform.position = temp;
                    this.currentInitRoot.transform.position = temp;
                }

                if( box.transform.position.y < this.bottomY )
                {
                    float     step = Mathf.Max(box.transform.position.y, this.bottomY) - Mathf.Min(box.transform.position.y, this.bottomY);

                    float     range = Mathf.CeilToInt(step / stepSizeY) * stepSizeY;

                    Vector3     temp = this.currentRoot.transform.position;

                    temp.y += range;

                    this.currentRoot.transform.position = temp;
                    this.currentShadowRoot.transform.position = temp;
                    this.currentInitRoot.transform.position = temp;

                }

                if( box.transform.position.y > this.topY )
                {
                    float     step = Mathf.Max(box.transform.position.y, this.topY) - Mathf.Min(box.transform.position.y, this.topY);

                    float     range = Mathf.CeilToInt(step / stepSizeY) * stepSizeY;
                    Vector3     temp = this.currentRoot.transform.position;

                    temp.y -= range;

                    this.currentRoot.transform.position = temp;
                    this.currentShadowRoot.transform.position = temp;
                    this.currentInitRoot.transform.position = temp;
                }
            }
        }

        // Points are refreshed for all three roots only after the final position is settled.
        this.currentRoot.SetPoints(this.initPoint);
        this.currentShadowRoot.SetPoints(this.initPoint);
        this.currentInitRoot.SetPoints(this.initPoint);
    }

    void RotateOnlyInitRoot(BoxRootWidgetHandler root, int angle = 1)
    {
        // Repeats Rotate's pivot-and-bake steps for the tray copy alone. The copy is placed first
        // at the shadow's local position, and no bounds correction follows.
        this.currentInitRoot.transform.localPosition = this.currentShadowRoot.transform.localPosition;
        this.rotatePosition.transform.position = this.currentInitRoot.rotateRoot.transform.position;

        this.currentInitRoot.transform.parent = this.rotatePosition.transform;

        this.rotatePosition.transform.localEulerAngles = new Vector3(0, 0, 60 * angle);

        this.currentInitRoot.transform.parent = transform;

        foreach(var box in this.currentInitRoot.boxWidgets)
        {
            box.transform.parent = transform;
        }

        this.currentInitRoot.transform.localEulerAngles = Vector3.zero;

        foreach(var box in this.currentInitRoot.boxWidgets)
        {
            box.transform.parent = this.currentInitRoot.transform;
            box.transform.localEulerAngles = Vector3.zero;
        }

        this.rotatePosition.transform.localEulerAngles = Vector3.zero;

        this.currentInitRoot.SetPoints(this.initPoint);
    }

    /// <summary>
    /// 되돌리기 사용시 게임 보드를 리셋한다.
    /// </summary>
    public void UseReply()
    {
        // Every board cell is marked empty, and the sound played tells whether anything had been
        // placed.
        bool isBoardEmpty = true;

        for(int i = 0 ; i < this.boardInfos.Count ; i++)
        {
            if( this.boardInfos[i].index >= 0 )
            {
                isBoardEmpty = false;
            }

            this.boardInfos[i].index = -1;
        }

        if( isBoardEmpty == false )
        {
            BMSoundHelper.Play("se_blockreset", false, 1.0f);
        }
        else
        {
            BMSoundHelper.Play("se_btnclick", false, 1.0f);
        }

        // In rotate mode the whole level is rebuilt as a replay. The move count, play time and
        // current level are kept, and GeneratePosition and hint creation are skipped.
        if( DataContainer<Data.Root>.Data.currentPackage.isRotateMode == true )
        {
            LoadLevel(DataContainer<Data.Root>.Data.currentLevel, false, false, true, true);
            return;
        }

        // Otherwise input is unblocked and each piece animates back to its tray copy. nHide is
        // shared by all the callbacks, so only the last one to finish refreshes every root's
        // points, once all pieces are home.
        this.isBlockedGame = false;

        int     nHide = 0;

        for(int i = 0 ; i < this.boxRootWidgets.Count ; i++)
        {
            this.boxShadowRootWidgets[i].gameObject.SetActive(false);

            OnMouseUpAnimation(this.boxInitRootWidgets[i], this.boxRootWidgets[i], Vector3.one * (BlockCoordinate.initCoordinate.sizeX / BlockCoordinate.coordinate.sizeX), 0.2f, delegate
            {
                nHide++;

                if( this.boxRootWidgets.Count == nHide )
                {
                    for( int j = 0 ; j < this.boxRootWidgets.Count ; j++ )
                    {
                        this.boxRootWidgets[j].SetPoints(initPoint);
                        this.boxShadowRootWidgets[j].SetPoints(initPoint);
                        this.boxInitRootWidgets[j].SetPoints(initPoint);
                    }
                }
            });
        }
    }

    /// <summary>
    /// 힌트를 사용한다.
    /// 보여지지 않은 힌트중 빈자리에만 힌트를 주도록 한다.
    /// </summary>
    /// <returns><c>true</c>, if hint was used, <c>false</c> otherwise.</returns>
    public bool UseHint()
    {
        // Hints are tried in piece order, and at most one is shown per call; usedHint keeps a hint
        // from being offered twice.
        for( int i = 0 ; i < this.boxHintRootWidgets.Count ; i = i + 1 )
        {
            if( this.boxHintRootWidgets[i].usedHint == true )
            {
                continue;
            }

            bool                isValid = false;

            // The hint's first point is looked up on the board. If it is not a board cell, the
            // method stops and returns false without trying later hints.
            int                 idx = this.boardInfos.FindIndex( item => item.point == this.boxHintRootWidgets[i].points[0] );

            if( idx < 0 )
            {
                Debug.Log("Not Valid");
                return false;
            }

            // An empty cell means the piece is not there yet, so the hint is useful.
            if( this.boardInfos[idx].index < 0 )
            {
                isValid = true;
            }
            else if( this.boardInfos[idx].index >= 0 )
            {
                // An occupied cell is compared set against set: need holds the hint's cell
                // indices, and check holds every cell sharing the occupant's index. Differing
                // counts, or any mismatch after sorting, mean the wrong piece or placement, so the
                // hint is shown. Equal sets mean the piece is already right, and the next hint is
                // tried. For example, need {10,11,12} against check {10,11,19} differs at the
                // third entry.
                List<int>   need = new List<int>();

                for( int j = 0 ; j < this.boxHintRootWidgets[i].points.Count ; j++ )
                {
                    need.Add(BlockCoordinate.coordinate.PuzzleToIndex(this.boxHintRootWidgets[i].points[j]));
                }

                List<int>   check = new List<int>();

                for( int j = 0 ; j < this.boardInfos.Count ; j++ )
                {
                    if( this.boardInfos[idx].index == this.boardInfos[j].index )
                    {
                        check.Add(BlockCoordinate.coordinate.PuzzleToIndex(this.boardInfos[j].point));
                    }
                }

                if( need.Count == check.Count )
                {
                    need.Sort(delegate(int a, int b) { return a.CompareTo(b); });
                    check.Sort(delegate(int a, int b) { return a.CompareTo(b); });

                    for( int j = 0 ; j < need.Count ; j++ )
                    {
                        if( need[j] != check[j] )
                        {
                            isValid = true;
                            break;
                        }
                    }
                }
                else
                {
                    isValid = true;
                }

            }

            if( isValid == true )
            {
                this.boxHintRootWidgets[i].gameObject.SetActive(true);
                this.boxHintRootWidgets[i].usedHint = true;

                StartHintAnimation(this.boxHintRootWidgets[i]);

                return true;
            }
        }

        return false;
    }

    void StartHintAnimation(BoxRootWidgetHandler handler)
    {
        Debugger.Assert(handler != null, "PuzzleCtrl handler != null");

        // A temporary pivot at the hint's rendered centre carries it at double size, turned 90
        // degrees. Over 0.5 seconds it shrinks to normal size and turns upright, then the hint
        // returns to the controller and the pivot is destroyed.
        GameObject  go = new GameObject();
        go.transform.parent = this.transform;
        go.transform.position = Scene.GetRenderBound(handler.gameObject).center;
        handler.transform.parent = go.transform;
        go.transform.localScale = Vector3.one * 2.0f;
        go.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);

        Sequence        seq = new Sequence(new SequenceParms().OnComplete( delegate
       {
            handler.transform.parent = transform;
            Destroy(go);
       }));

        seq.Insert( 0, HOTween.To(go.transform, 0.5f, "localScale", Vector3.one));
        seq.Insert( 0, HOTween.To(go.transform, 0.5f, "eulerAngles", Vector3.zero));
        seq.Play();
    }

    /// <summary>
    /// 모든 조각이 들어 찻는가?
    /// </summary>
    /// <returns>조각이 다 들어 차면 True 아니면 False를 반환 한다.</returns>
    bool IsCleared()
    {
        // Any empty cell means the board is not cleared; an empty cell list counts as cleared.
        for( int i = 0 ; i < this.boardInfos.Count ; i++ )
        {
            if( this.boardInfos[i].index < 0 )
            {
                return false;
            }
        }

        return true; 
    }

    /// <summary>
    /// Solution on/off
    /// </summary>
    /// <param name="isShow"></param>
    public void Solution(bool isShow)
    {
        // Shows or hides every hint at once without touching usedHint.
        for (int i = 0; i < this.boxHintRootWidgets.Count; i++)
        {
            this.boxHintRootWidgets[i].gameObject.SetActive(isShow);
        }
    }

    void StopHintAnimation()
    {
        // Hides every hint. usedHint stays set, so UseHint does not offer those hints again.
        for( int i = 0 ; i < this.boxHintRootWidgets.Count ; i++ )
        {
            this.boxHintRootWidgets[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 블록들을 하나씩 숨긴다.
    /// </summary>
    public void ClearAnimation()
    {
        BMSoundHelper.Play("se_blockani", false, 1.0f);

        // Shadows are hidden, and every cell of every piece gets its isClear flag set.
        for(int i = 0 ; i < this.boxRootWidgets.Count ; i++)
        {
            this.boxShadowRootWidgets[i].gameObject.SetActive(false);

            for(int j = 0 ; j < this.boxRootWidgets[i].boxWidgets.Count ; j++)
            {
                this.boxRootWidgets[i].boxWidgets[j].isClear = true;
            }
        }
    }

    public void StartTutorial()
    {
        // Killing the finger tween first keeps only one loop running, since this method is also
        // its own completion callback.
        HOTween.Kill("StartFingerAnimation");

        this.finger.gameObject.SetActive(false);

        Vector3     beforePostion;
        Vector3     afterPosition;

        beforePostion = default(Vector3);
        afterPosition = default(Vector3);

        bool        isCheck = false;

        // The test runs inverted relative to UseHint: isValid true means the piece already sits
        // exactly on its hint cells. The first hint whose piece does not is shown and becomes the
        // target.
        for(int i = 0 ; i < boxHintRootWidgets.Count ; i++ )
        {
            bool                isValid = true;

            int                 idx = this.boardInfos.FindIndex( item => item.point == this.boxHintRootWidgets[i].points[0] );

            if( idx < 0 )
            {
                isValid = false;
            }

            if( this.boardInfos[idx].index < 0 )
            {
                isValid = false;
            }
            else if( this.boardInfos[idx].index >= 0 )
            {
                List<int>   need = new List<int>();

                for( int j = 0 ; j < this.boxHintRootWidgets[i].points.Count ; j++ )
                {
                    need.Add(BlockCoordinate.coordinate.PuzzleToIndex(this.boxHintRootWidgets[i].points[j]));
                }

                List<int>   check = new List<int>();

                for( int j = 0 ; j < this.boardInfos.Count ; j++ )
                {
                    if( this.boardInfos[idx].index == this.boardInfos[j].index )
                    {
                        check.Add(BlockCoordinate.coordinate.PuzzleToIndex(this.boardInfos[j].point));
                    }
                }

                if( need.Count == check.Count )
                {
                    need.Sort(delegate(int a, int b) { return a.CompareTo(b); });
                    check.Sort(delegate(int a, int b) { return a.CompareTo(b); });

                    for( int j = 0 ; j < need.Count ; j++ )
                    {
                        if( need[j] != check[j] )
                        {
                            isValid = false;
                        }
                    }
                }
                else
                {
                    isValid = false;
                }
            }

            if( isValid == false )
            {
                this.boxHintRootWidgets[i].gameObject.SetActive(true);
                this.boxHintRootWidgets[i].usedHint = true;

                // The finger travels from the piece's current position to its hint, at depth -50
                // so it draws in front.
                beforePostion = boxRootWidgets[i].gameObject.transform.position;
			    beforePostion.z = -50.0f;
                afterPosition = boxHintRootWidgets[i].gameObject.transform.position;
			    afterPosition.z = -50.0f;

                isCheck = true;

                break;
            }
        }

        // Each loop waits 0.2 seconds, moves linearly for one second and pauses half a second;
        // StartTutorial then re-runs and picks the target again. When every piece is in place, no
        // target is found and the finger stays hidden.
        if( isCheck == true )
        {
            this.finger.transform.position = beforePostion;
            this.finger.gameObject.SetActive(true);

            Sequence        seq = new Sequence(new SequenceParms().Id("StartFingerAnimation").OnComplete( delegate
            {
                StartTutorial();
            }));

            seq.Insert(0.2f, HOTween.To(this.finger.transform, 1.0f, new TweenParms().Prop("position", afterPosition).Ease(EaseType.Linear)));

            seq.AppendInterval(0.5f);

            seq.Play();
        }
    }

    public void StopTutorial()
    {
        // Ends the finger loop. OnMouseDown calls this when a piece is lifted, and placing a piece
        // during a tutorial restarts it.
        this.finger.gameObject.SetActive(false);
        HOTween.Kill("StartFingerAnimation");
    }

    /// <summary>
    /// 보드를 제거한다.
    /// </summary>
    public void RemoveBoard()
    {
        // Every pooled widget list is emptied from index 0 and its objects destroyed, which also
        // clears the held piece references. A later LoadLevel then creates fresh widgets.
        ClearBoxRootWidget();
        ClearBoxHintRootWidget();
        ClearBoxShadowRootWidget();
        ClearBoxInitRootWidget();
        ClearHinderWidget();
        ClearInitBoardWidget();
        ClearBoardWidget();
    }
}
