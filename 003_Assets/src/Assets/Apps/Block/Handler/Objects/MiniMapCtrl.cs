/*
 * Builds a small board view of a level under boardBg. LoadLevel destroys any previous board and
 * hinder widgets. It then places one board widget per cell listed in the level's block arrays and
 * one hinder widget per hinder index. Positions come from the shared BlockCoordinate.coordinate,
 * using the level's own width and height. UpdateBoard later repaints board widgets by their
 * position in that same creation order, and RemoveBoard tears everything down.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniMapCtrl : MonoBehaviour
{
    [SerializeField]
    private GameObject boardBg;

    private Data.Level currentlevel = null;
    private List<BoardWidgetHandler> boardWidgets = new List<BoardWidgetHandler>();
    private List<HinderWidgetHandler> hinderWidgets = new List<HinderWidgetHandler>();

    public void LoadLevel(Data.Level _level)
    {
        PriveLio.Diagnostics.Debugger.Assert(_level != null, "PuzzleCtrl _level != null");
        this.currentlevel = _level;

        ClearBoard();
        ClearHinder();

        this.GenerateBoard();
        this.GenerateHinder();
    }

    public void UpdateBoard(List<int> _boardInfos)
    {
        int count = boardWidgets.Count;

        for (int i = 0; i < _boardInfos.Count; i++)
        {
            // Entries past the last board widget are reported and skipped, and widgets beyond the
            // list's length keep their sprite. With 3 widgets and 4 entries, i = 3 asserts and is
            // ignored.
            if (i < 0 || i > count-1)
            {
                PriveLio.Diagnostics.Debugger.Assert(false, "multiplayscene boardinfo != boardwidget. i : " + i + ", widgetCount : " + count);
                continue;
            }

            // A non-negative value paints the cell grey; a negative one shows the empty background
            // sprite.
            if (_boardInfos[i] >= 0)
            {
                boardWidgets[i].sprite.spriteName = "block_grey";
            }
            else
            {
                boardWidgets[i].sprite.spriteName = "bg_block-in";
            }
        }
    }

    public void RemoveBoard()
    {
        this.currentlevel = null;
        this.ClearBoard();
        this.ClearHinder();
    }

    private void GenerateBoard()
    {
        PriveLio.Diagnostics.Debugger.Assert(this.currentlevel != null);

        int count = 0;
        // Cells are flattened across all block arrays in order, so count is the widget index that
        // UpdateBoard will later address.
        for (int i = 0; i < this.currentlevel.blockcount; i++)
        {
            for (int j = 0; j < this.currentlevel.level[i].Length; j++)
            {
                Point point = BlockCoordinate.coordinate.IndexToPuzzle((int)this.currentlevel.level[i][j], this.currentlevel.width, this.currentlevel.height);

                Vector3 pos = BlockCoordinate.coordinate.PuzzleToWorld(point.x, point.y, this.currentlevel.width, this.currentlevel.height);

                pos.z = 0f;

                // Creates a widget only when none exists at position count; after ClearBoard the
                // list is empty, so every cell gets a new one.
                if(boardWidgets.Count - 1 < count)
                {
                    var widget = Widget.Create<BoardWidgetHandler>();
                    boardWidgets.Add(widget);
                }

                boardWidgets[count].transform.parent = boardBg.transform;
                boardWidgets[count].transform.localPosition = pos;
                // Scale follows the shared coordinate's sizeX, the same factor that spaces the
                // cells.
                boardWidgets[count].transform.localScale = Vector3.one * BlockCoordinate.coordinate.sizeX;
                boardWidgets[count].name = "board";

                count++;
            }
        }
    }

    private void GenerateHinder()
    {
        PriveLio.Diagnostics.Debugger.Assert(this.currentlevel != null);

        int count = 0;

        // A level with no hinder array produces no hinder widgets.
        if (this.currentlevel.hinder != null)
        {
            for (int i = 0; i < this.currentlevel.hinder.Length; i++)
            {
                Point point = BlockCoordinate.coordinate.IndexToPuzzle((int)this.currentlevel.hinder[i], this.currentlevel.width, this.currentlevel.height);

                Vector3 pos = BlockCoordinate.coordinate.PuzzleToWorld(point.x, point.y, this.currentlevel.width, this.currentlevel.height);

                pos.z = 0f;

                if (hinderWidgets.Count - 1 < count)
                {
                    var widget = Widget.Create<HinderWidgetHandler>();
                    hinderWidgets.Add(widget);
                }

                hinderWidgets[count].transform.parent = boardBg.transform;
                hinderWidgets[count].transform.localPosition = pos;
                hinderWidgets[count].transform.localScale = Vector3.one * BlockCoordinate.coordinate.sizeX;
                hinderWidgets[count].name = "hinder";

                count++;
            }
        }
    }

    private void ClearBoard()
    {
        for(int i = 0; i < boardWidgets.Count; i++)
        {
            // Destroy only takes effect at the end of the frame, so the list is cleared as well to
            // drop the references at once.
            Destroy(boardWidgets[i].gameObject);
        }

        boardWidgets.Clear();
    }

    private void ClearHinder()
    {
        for (int i = 0; i < hinderWidgets.Count; i++)
        {
            Destroy(hinderWidgets[i].gameObject);
        }

        hinderWidgets.Clear();
    }
}
