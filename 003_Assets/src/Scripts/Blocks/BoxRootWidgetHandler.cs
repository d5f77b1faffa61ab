/*
 * Builds one puzzle piece from a list of board cell indices and tracks where it sits on a shared
 * board list. SetData turns each index into a puzzle point and a world position, reuses or creates
 * child boxes to match, destroys any surplus, and picks the box nearest the piece's centre as the
 * rotation pivot. On the board list a cell's index is -1 when free and holds a piece's rootIndex
 * when taken, and the placement and validity methods all keep to that. Point i belongs to box i.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PriveLio.Diagnostics;

public partial class BoxRootWidgetHandler : MonoBehaviour, IWidget
{
	[HideInInspector]
	public byte[] subBlock;		//퍼즐 좌표

	[HideInInspector]
	public bool usedHint;

	[HideInInspector]
	public BoxWidgetHandler rotateRoot;		//회전의 중심

	[HideInInspector]
	public bool isSet;

	private GameObject parent;

	[HideInInspector]
	public List<BoxWidgetHandler> boxWidgets = new List<BoxWidgetHandler>();

	public List<Point> points = new List<Point>();

	[HideInInspector]
	public bool isPermitClick = true;		//블럭 탭 제한팩에서 사용

	[HideInInspector]
	public int rootIndex = -1;		//validPosition에 index 를 찍기 위해 사용하는이

	/// <summary>
	/// Can be called again on the same object: existing boxes are reused in list order and
	/// ClearBox(count) destroys the extras afterwards.
	/// </summary>
	public void SetData(GameObject _parent, byte[] _subBlock, int _index, int colorIndex, bool isShadow = false, bool isInitBox = false, bool isRootBox = false)
	{		
		Debugger.Assert(_parent != null, "BoxRootWidgetHandler _parent != null");
		Debugger.Assert(_subBlock != null, "BoxRootWidgetHandler _subBlock != null");
		Debugger.Assert(colorIndex >= 0, "BoxRootWidgetHandler colorIndex >= 0");

		points.Clear();

		usedHint = false;

		rootIndex = _index;

		subBlock = _subBlock;
		parent = _parent;

		isSet = false;
		isPermitClick = true;

		int count = 0;
		for (int i = 0; i < subBlock.Length; ++i)
		{
			Point point = BlockCoordinate.coordinate.IndexToPuzzle((int)subBlock[i]);
			Vector2 vector2 = BlockCoordinate.coordinate.PuzzleToWorld(point.x, point.y);

			Vector3 vec = new Vector3(vector2.x, vector2.y, -2f);
			
			points.Add(point);

			//박스가 모자르면 
			if (boxWidgets.Count - 1 < count)
			{
				BoxWidgetHandler boxWidgetHandler = Widget.Create<BoxWidgetHandler>();
				boxWidgets.Add(boxWidgetHandler);
			}

			// Placing the box under the given parent first makes position and scale local to it;
			// reparenting to this root afterwards keeps the world position.
			boxWidgets[count].transform.parent = parent.transform;
			boxWidgets[count].transform.localPosition = vec;
			boxWidgets[count].transform.localScale = Vector3.one * BlockCoordinate.coordinate.sizeX;
            
			boxWidgets[count].name = (isShadow) ? "shadow" : "box";

			if (isInitBox) boxWidgets[count].name = "initbox";
			// The tag must be set before the box's SetData, whose DoDataExchange zeroes the
			// collider of any box not tagged _box.
			boxWidgets[count].tag = (isShadow || isInitBox) ? "Untagged" : "_box";

			boxWidgets[count].SetData(colorIndex, isShadow, isInitBox);

			boxWidgets[count].transform.parent = transform;
			
			count++;
		}

		ClearBox(count);
		SetOutline(false);

		if (isInitBox || isShadow)
			SetShadow(false);


		SetRotateRoot();
		DoDataExchange();
	}

	public void DoDataExchange() {
	}
	
	/// <summary>
	/// 박스 리스트 중 회전의 중심이 될 박스 구하기 
	/// </summary>
	private void SetRotateRoot()
	{		
		//평균 위치 구하기
		int avgX = 0;
		int avgY = 0;
		for (int i = 0; i < points.Count; i++)
		{
			avgX += points[i].x;
			avgY += points[i].y;
		}

		float posX = avgX / (float)points.Count;
		float posY = avgY / (float)points.Count;

		//각 box 와 거리 구하기
		float minDist = 9999f;
		int minIndex = 0;
		for (int i = 0; i < points.Count; i++)
		{
			Point point = points[i];

			// Manhattan distance to the mean cell; ties keep the earlier box because the test is
			// strict. Example: cells (0,0),(1,0),(2,0) average (1,0) with distances 1, 0, 1, so
			// box 1 pivots; cells (0,0),(1,0) tie at 0.5, so box 0 does.
			float dist = Mathf.Abs(point.x - posX) + Mathf.Abs(points[i].y - posY);
			if (minDist > dist)
			{
				minDist = dist;
				minIndex = i;
			}
		}

		rotateRoot = boxWidgets[minIndex];
	}

	/// <summary>
	/// Destroys boxes from index onward and drops them from the list; the default 0 clears all.
	/// </summary>
	public void ClearBox(int index = 0)
	{
		for (int i = index; i < boxWidgets.Count; i++)
			UnityEngine.Object.Destroy(boxWidgets[i].gameObject);
		
		boxWidgets.RemoveRange(index, boxWidgets.Count - index);
	}

	/// <summary>
	/// Marks (isSet true) or frees (isSet false) each on-board cell under the piece plus six
	/// neighbours: x plus or minus 1 with the y offset chosen by x parity, and y plus or minus 1.
	/// Example: even gapPoint (2,3) touches (1,3), (1,2), (3,3), (3,2), (2,4) and (2,2); for odd x
	/// the side cells use y+1 and y.
	/// </summary>
	public void SetInitValidPosition (List<BoardInfo> boardInfos, Point currentRootPoint, bool isSet)
	{				
		Debugger.Assert(boardInfos != null, "BoxRootWidgetHandler boardInfos != null");

		for (int i = 0; i < points.Count; i++)
		{
			Point gapPoint;
			int index = GetItemIndex(out gapPoint, boardInfos, currentRootPoint, i);

			//인덱스를 찾아서 
			if (index >= 0)
			{
				boardInfos[index].index = (isSet) ? rootIndex : -1;

				//아이템이 있으면 인덱스 바꾸기
				int xIndex = boardInfos.FindIndex(item => item.point == new Point(gapPoint.x - 1, 	(gapPoint.x % 2 == 0) ? gapPoint.y : gapPoint.y + 1));
				if (xIndex >= 0)
					boardInfos[xIndex].index = (isSet) ? rootIndex : -1;

				int xIndex2 = boardInfos.FindIndex(item => item.point == new Point(gapPoint.x - 1, (gapPoint.x % 2 == 0) ? gapPoint.y - 1 : gapPoint.y));
				if (xIndex2 >= 0)
					boardInfos[xIndex2].index = (isSet) ? rootIndex : -1;


				int xIndex3 = boardInfos.FindIndex(item => item.point == new Point(gapPoint.x + 1, 	(gapPoint.x % 2 == 0) ? gapPoint.y : gapPoint.y + 1));
				if (xIndex3 >= 0)
					boardInfos[xIndex3].index = (isSet) ? rootIndex : -1;

				int xIndex4 = boardInfos.FindIndex(item => item.point == new Point(gapPoint.x + 1, (gapPoint.x % 2 == 0) ? gapPoint.y - 1 : gapPoint.y));
				if (xIndex4 >= 0)
					boardInfos[xIndex4].index = (isSet) ? rootIndex : -1;


				int yIndex = boardInfos.FindIndex(item => item.point == new Point(gapPoint.x, gapPoint.y + 1));
				if (yIndex >= 0)
					boardInfos[yIndex].index = (isSet) ? rootIndex : -1;

				int yIndex2 = boardInfos.FindIndex(item => item.point == new Point(gapPoint.x, gapPoint.y - 1));
				if (yIndex2 >= 0)
					boardInfos[yIndex2].index = (isSet) ? rootIndex : -1;
			}
		}		
	}


	/// <summary>
	/// Claims only the cells directly under the piece, without neighbours; off-board cells are
	/// skipped.
	/// </summary>
	public void SetValidPosition (List<BoardInfo> boardInfos, Point currentRootPoint)
	{				
		Debugger.Assert(boardInfos != null, "BoxRootWidgetHandler boardInfos != null");

		for (int i = 0; i < points.Count; i++)
		{
			Point gapPoint;
			int index = GetItemIndex(out gapPoint, boardInfos, currentRootPoint, i);

			//인덱스를 찾아서 
			if (index >= 0)
			{
				boardInfos[index].index = rootIndex;							
			}
		}		
	}

	/// <summary>
	/// Frees every cell holding rootIndex, so the previous root point is not needed; another piece
	/// with the same rootIndex would lose its cells too.
	/// </summary>
	public void RemoveLastPosition (List<BoardInfo> boardInfos)
	{
		boardInfos.ForEach(item => {
			if (item.index == rootIndex)
				item.index = -1;
		});
	}

	/// <summary>
	/// Returns false as soon as any cell is off the board or already holds an index of 0 or more,
	/// this piece's own marks included; a piece with no points returns true.
	/// </summary>
	public bool IsValidPosition (List<BoardInfo> boardInfos, Point currentRootPoint)
	{		
		Debugger.Assert(boardInfos != null, "BoxRootWidgetHandler boardInfos != null");

		for (int i = 0; i < points.Count; i++)
		{
			Point gapPoint;
			int index = GetItemIndex(out gapPoint, boardInfos, currentRootPoint, i);

			//인덱스를 찾아서 
			if (index < 0 || boardInfos[index].index >= 0)
			{
				return false;
			}
		}

		return true;
	}

	public void SetShadow(bool isShow)
	{
		for (int i = 0; i < boxWidgets.Count; i++)
			boxWidgets[i].shadow.SetActive(isShow);
	}

	public void SetOutline(bool isShow)
	{
		for (int i = 0; i < boxWidgets.Count; i++)
			boxWidgets[i].outline.SetActive(isShow);
	}


	//init 블럭에서 사용됨, points는 InitBoxInfo안에서 지워짐.
	public void SetPoints(GameObject initPoint)
	{
		// Reparents each box under initPoint just to read its local position in that space,
		// converts it into points[i], then returns it to this root; points needs at least as many
		// entries as there are boxes.
		for (int i = 0; i < boxWidgets.Count; i++)
		{
			boxWidgets[i].transform.parent = initPoint.transform;
			Point point = BlockCoordinate.initCoordinate.WorldToPuzzle(boxWidgets[i].transform.localPosition);
			points[i] = new Point(point.x, point.y);
			boxWidgets[i].transform.parent = transform;
		}
	}

	public void SetOverlapColor(BoxRootWidgetHandler targetWidget)
	{
		Debugger.Assert(targetWidget != null, "BoxRootWidgetHandler targetWidget != null");

		// Overlapping boxes turn white at alpha 100 of 255; the others keep their colour.
		for (int i = 0; i < points.Count; i++)
		{
			for (int j = 0; j < targetWidget.points.Count; j++)
			{
				if (targetWidget.points[j] == points[i])
				{
					boxWidgets[i].sprite.color = new Color32(255, 255, 255, 100);
					break;
				}
			}
		}
	}
}
