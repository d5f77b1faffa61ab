/*
 * Provides a mouse-driven editor for a 9 by 6 puzzle grid whose cell layout comes from the shared
 * BlockCoordinate.coordinate. Holding the left button paints normal tiles and the middle button
 * paints hinders; the right button erases either kind. Each painted cell becomes an EditInfo entry
 * with its own widget under boardBg, and every change reports the tile count through
 * onUpdateTileCount. GetBoard turns the entries into a jagged int array cropped to their bounding
 * box, and DebugBoard prints the last result. A faint full-size grid is built once as a visual
 * guide.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EditDrawCtrl : MonoBehaviour {

	[HideInInspector]
	public int[][] board;
	public GameObject bottomPosition;
	public GameObject topPosition;
	public Camera viewCamera;

	public GameObject boardBg;
	public GameObject defualtboardBg;
	public Action <string> onUpdateTileCount;


	int width;
	int height;
	public bool isHinder = false;

	public BoardWidgetHandler boardWidget;
	public HinderWidgetHandler hinderWidget;
	List<BoardWidgetHandler> defaultboardWidgets = new List<BoardWidgetHandler>();

	/// <summary>
	/// Holds one entry per edited cell. The drag handlers keep at most one entry per point, either
	/// skipping or replacing an existing one.
	/// </summary>
	List<EditInfo> editInfo = new List<EditInfo>();


	public Point point = new Point();
	/// <summary>
	/// Records a painted cell and the widget shown for it; only the widget matching isHinder gets
	/// set.
	/// </summary>
	class EditInfo
	{
		public Point point = new Point();
		public bool isHinder = false;
		
		public BoardWidgetHandler boardWidget;
		public HinderWidgetHandler hinderWidget;
	}

	// Use this for initialization
	void Start () 
	{
		float sizeX = 1.78f;
		
		BlockCoordinate.coordinate.sizeX = sizeX;
		BlockCoordinate.coordinate.sizeY = sizeX * 0.866f;
		BlockCoordinate.coordinate.width = 9;
		BlockCoordinate.coordinate.height = 6;
		
		DefaultBoardMake ();
	}

	/// <summary>
	/// OnEnable runs before Start and the coordinate object is shared, so the grid settings are
	/// applied on every enable as well. Only Start builds the default guide board.
	/// </summary>
	void OnEnable(){
		float sizeX = 1.78f;
		
		BlockCoordinate.coordinate.sizeX = sizeX;
		BlockCoordinate.coordinate.sizeY = sizeX * 0.866f;
		BlockCoordinate.coordinate.width = 9;
		BlockCoordinate.coordinate.height = 6;
	}

	void Update()
	{
		// Buttons are checked while held rather than on press, so painting continues while
		// dragging. Left takes priority over right, and right over middle.
		if (Input.GetKey(KeyCode.Mouse0))
		{
			OnMouseLeftDrag(Input.mousePosition);
		}else if (Input.GetKey(KeyCode.Mouse1))
		{
			OnMouseRightDrag(Input.mousePosition);
		}else if (Input.GetKey(KeyCode.Mouse2))
		{
			OnMouseWhillDrag(Input.mousePosition);
		}
	}

	#region func
	void OnMouseLeftDrag(Vector3 mousePosition) 
	{
		Vector3 point = viewCamera.ScreenToWorldPoint (mousePosition);
		// Subtracting this object's local position makes the point relative to the board before
		// grid conversion.
		point -= this.transform.localPosition;
		
		Point xy = BlockCoordinate.coordinate.WorldToPuzzle(point);

		int removeIndex = editInfo.FindIndex(item => item.point == xy);

		if (xy.x > BlockCoordinate.coordinate.width - 1 || xy.x < 0 ||
		    xy.y > BlockCoordinate.coordinate.height - 1 || xy.y < 0) 
		{
			return;
		}
		
		// A cell that already holds a normal tile is left alone, which stops the held button from
		// recreating it every frame. A hinder in that cell is replaced instead.
		if(editInfo.Count > 0 && removeIndex >= 0)
		{
			if(editInfo[removeIndex].isHinder == false)
			{
				return;
			}
		}

		if(editInfo.Count > 0 && removeIndex >= 0
		   && editInfo[removeIndex].isHinder == true )
		{
			DeleteIndex (removeIndex);
		}

		Vector3 CorrectPoint = BlockCoordinate.coordinate.PuzzleToWorld (xy.x, xy.y);
		CorrectPoint.z = 0;

		BoardWidgetHandler board =  Widget.Create <BoardWidgetHandler>();
		board.transform.parent = boardBg.transform;
		board.transform.localPosition = CorrectPoint;
		board.transform.localScale =  Vector3.one * BlockCoordinate.coordinate.sizeX;
		board.name = "board";
		
		EditInfo info = new EditInfo ();
		info.point = xy;
		info.isHinder = false;
		info.boardWidget = board;
		editInfo.Add (info);
		
		UpdateCurrentTileCount ();
	}
	
	void OnMouseRightDrag(Vector3 mousePosition) 
	{
		Vector3 point = viewCamera.ScreenToWorldPoint (mousePosition);
		point -= this.transform.localPosition;
		
		Point xy = BlockCoordinate.coordinate.WorldToPuzzle(point);
		
		// Erases whatever entry sits at the cell. No bounds check is needed, since only listed
		// cells can match.
		if(editInfo.Count <= 0 || editInfo.FindIndex(item => item.point == xy) < 0)
		{
			return;
		}
		
		int removeIndex = editInfo.FindIndex(item => item.point == xy);
		
		DeleteIndex (removeIndex);
	}

	void OnMouseWhillDrag(Vector3 mousePosition) 
	{
		Vector3 point = viewCamera.ScreenToWorldPoint (mousePosition);
		point -= this.transform.localPosition;
		
		Point xy = BlockCoordinate.coordinate.WorldToPuzzle(point);

		int removeIndex = editInfo.FindIndex(item => item.point == xy);
		
		if (xy.x > BlockCoordinate.coordinate.width - 1 || xy.x < 0 ||
		    xy.y > BlockCoordinate.coordinate.height - 1 || xy.y < 0) 
		{
			return;
		}
		
		// This mirrors the left-button rule: an existing hinder is kept, and a normal tile is
		// swapped for a hinder.
		if(editInfo.Count > 0 && removeIndex >= 0)
		{
			if(editInfo[removeIndex].isHinder == true)
			{
				return;
			}
		}
		
		if(editInfo.Count > 0 && removeIndex >= 0
		   && editInfo[removeIndex].isHinder == false )
		{
			DeleteIndex (removeIndex);
		}
		Vector3 CorrectPoint = BlockCoordinate.coordinate.PuzzleToWorld (xy.x, xy.y);
		CorrectPoint.z = 0;
		
		HinderWidgetHandler board =  Widget.Create<HinderWidgetHandler>();
		board.transform.parent = boardBg.transform;
		board.transform.localPosition = CorrectPoint;
		board.transform.localScale =  Vector3.one * BlockCoordinate.coordinate.sizeX;
		board.name = "hinder";
		
		EditInfo info = new EditInfo ();
		info.point = xy;
		info.isHinder = true;
		info.hinderWidget = board;
		editInfo.Add (info);
		
		UpdateCurrentTileCount ();
	}
	
	/// <summary>
	/// Destroys whichever widget the entry holds, removes the entry, and reports the new count.
	/// </summary>
	void DeleteIndex(int index)
	{
		if (editInfo [index].boardWidget != null) {
			Destroy (editInfo [index].boardWidget.gameObject);
		}
		if (editInfo [index].hinderWidget != null) {
			Destroy (editInfo [index].hinderWidget.gameObject);
		}
		editInfo.RemoveAt (index);
		
		UpdateCurrentTileCount ();
	}
	
	/// <summary>
	/// Builds a faint tile for every grid cell under defualtboardBg as a guide; ReSet leaves these
	/// in place.
	/// </summary>
	void DefaultBoardMake()
	{
		for (int x = 0; x < BlockCoordinate.coordinate.width; x ++) {
			for (int y = 0; y < BlockCoordinate.coordinate.height; y ++) {
				Vector3 CorrectPoint = BlockCoordinate.coordinate.PuzzleToWorld (x, y);
				CorrectPoint.z = 0;
				
				BoardWidgetHandler board =  Widget.Create <BoardWidgetHandler>();
				defaultboardWidgets.Add (board);
				defaultboardWidgets [defaultboardWidgets.Count - 1].transform.parent = defualtboardBg.transform;
				defaultboardWidgets [defaultboardWidgets.Count - 1].transform.localPosition = CorrectPoint;
				defaultboardWidgets [defaultboardWidgets.Count - 1].transform.localScale = Vector3.one * BlockCoordinate.coordinate.sizeX;
				defaultboardWidgets [defaultboardWidgets.Count - 1].name = "board";
				
				defaultboardWidgets [defaultboardWidgets.Count - 1].sprite.color = new Color (1, 1, 1, 0.3f);
			}
		}
	}

	#endregion

	public int[][] GetBoard()
	{
		// Points are copied so that the column shift below changes only this copy, not the
		// editor's entries.
		List<EditInfo> editInfoTemp = new List<EditInfo>();
		for (int i = 0; i < editInfo.Count; i++) {
			EditInfo editInfoClass = new EditInfo();
			editInfoClass.point = new Point(editInfo[i].point.x, editInfo[i].point.y);
			editInfoClass.isHinder = editInfo[i].isHinder;
			editInfoTemp.Add (editInfoClass);
		}

		// These are sentinels for the bounding box. With no entries they yield width and height 0,
		// so an empty array is returned.
		int startX = 9999;
		int endX = -9999;
		int startY = 9999;
		int endY = -9999;
		for (int i = 0; i < editInfo.Count; i++) {
			if(editInfo [i].point.x < startX){
				startX = editInfo[i].point.x;
			}
			if(editInfo [i].point.x > endX){
				endX = editInfo[i].point.x;
			}
			if(editInfo [i].point.y < startY){
				startY = editInfo[i].point.y;
			}
			if(editInfo [i].point.y > endY){
				endY = editInfo[i].point.y;
			}
		}

		Vector3 a = BlockCoordinate.coordinate.PuzzleToWorld (startX, 0);//배열시작뒤집힘 방지
		Vector3 b = BlockCoordinate.coordinate.PuzzleToWorld (startX + 1, 0);
		// When column startX sits higher than the next column, odd columns move up one row so that
		// row indices line up. Example: cells (1,0) and (2,0) become (1,1) and (2,0), and the box
		// grows to height 2.
		if (a.y > b.y) {
			for (int i = 0; i < editInfoTemp.Count; i++) {
				if(editInfoTemp[i].point.x % 2 != 0){
					editInfoTemp[i].point = new Point(editInfoTemp[i].point.x, editInfoTemp[i].point.y + 1);
				}
			}
			
			startX = 9999;
			endX = -9999;
			startY = 9999;
			endY = -9999;
			for (int i = 0; i < editInfoTemp.Count; i++) {
				if(editInfoTemp [i].point.x < startX){
					startX = editInfoTemp[i].point.x;
				}
				if(editInfoTemp [i].point.x > endX){
					endX = editInfoTemp[i].point.x;
				}
				if(editInfoTemp [i].point.y < startY){
					startY = editInfoTemp[i].point.y;
				}
				if(editInfoTemp [i].point.y > endY){
					endY = editInfoTemp[i].point.y;
				}
			}
		}

		width = Mathf.Max(0, endX - startX + 1);
		height = Mathf.Max(0, endY - startY + 1);	
		
		// The array is indexed [x][y] from the box corner, holding 0 for a tile, -2 for a hinder
		// and -1 for an empty cell. Both it and the sizes are stored in fields for DebugBoard.
		board = new int[width][];
		for (int x = 0; x < width; x ++) {
			board[x] = new int[height];
			for (int y = 0; y < height; y ++) {
				Point point = new Point(x + startX, y + startY);				
				int index = editInfoTemp.FindIndex(item => item.point == point);
				if(index >= 0 && editInfoTemp [index].isHinder == false)
				{
					board[x][y] = 0;
				} else if(index >= 0 && editInfoTemp [index].isHinder == true)
				{
					board[x][y] = -2;
				}else {
					board[x][y] = -1;
				}
			}
		}

		return board;
	}

	public void ReSet()
	{
		// Only edited widgets are destroyed; the default guide board stays.
		for (int i = 0; i < editInfo.Count; i++) {
			if(editInfo[i].boardWidget != null)
			{
				Destroy(editInfo[i].boardWidget.gameObject);
			}
			if(editInfo[i].hinderWidget != null)
			{
				Destroy(editInfo[i].hinderWidget.gameObject);
			}
		}
		editInfo.Clear ();

		UpdateCurrentTileCount ();
	}

	public void DebugBoard()
	{
		string str = string.Empty;
		
		// Prints the last GetBoard result with the top row first. Before any GetBoard both sizes
		// are 0, so only an empty string is logged.
		for (int j = height - 1; j >= 0 ; j --) {
			str += "\n";
			for (int i = 0; i < width; i ++) {
				str += board[i][j] + " ";
			}
		}
		Debug.Log (str);
	}

	public void UpdateCurrentTileCount()
	{
		// Hinders are not counted. The total is sent as a string such as "Tile : 5".
		int tempTileCount = 0;
		for (int i = 0; i < editInfo.Count; i ++) {
			if(editInfo[i] != null && editInfo[i].isHinder == false)
			{
				tempTileCount += 1;
			}
		}

		string str = "Tile : " + tempTileCount;
		if (onUpdateTileCount != null) {
			onUpdateTileCount(str);
		}
	}
}
