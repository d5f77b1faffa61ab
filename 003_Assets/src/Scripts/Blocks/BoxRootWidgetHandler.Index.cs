using System.Collections.Generic;

public partial class BoxRootWidgetHandler
{
    /// <summary>
    /// Where box <paramref name="index"/> of this block lands when the block's root box (points[0], the box at
    /// the root's origin) sits on <paramref name="rootPoint"/>: that cell in <paramref name="gapPoint"/>, and its
    /// place in <paramref name="boardInfos"/>, or -1 when the cell is not on the board.
    /// The block keeps its shape: odd columns sit half a cell higher, so the move is made in doubled rows
    /// (2y + x%2), where a hex shift is a plain sum.
    /// </summary>
    int GetItemIndex(out Point gapPoint, List<BoardInfo> boardInfos, Point rootPoint, int index)
    {
        Point root = points[0];
        Point box = points[index];

        int x = rootPoint.x + (box.x - root.x);
        int row = DoubledRow(rootPoint) + (DoubledRow(box) - DoubledRow(root));

        gapPoint = new Point(x, (row - (x & 1)) / 2);

        Point cell = gapPoint;
        return boardInfos.FindIndex(item => item.point == cell);
    }

    static int DoubledRow(Point point)
    {
        return point.y * 2 + (point.x & 1);
    }
}
