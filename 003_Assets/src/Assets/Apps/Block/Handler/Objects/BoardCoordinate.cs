/*
 * Converts between a cell's linear index, its column/row Point and a local position on a grid
 * whose odd columns are raised by half a row. Indices run row-major, so on a width-5 board index 7
 * is (2,1). PuzzleToWorld and WorldToPuzzle are inverses that centre the grid on the origin.
 * Contains checks a Point against the instance's width and height.
 */
using UnityEngine;


public class BoardInfo
{
    public Point point = new Point();
    public int index = -1;
}


public class Coordinate
{
    public int width = 5;
    public int height = 5;
    public float sizeX = 1f;
    public float sizeY = 0.866f;


    public bool Contains(Point point)
    {
        if (point.x < 0)
        {
            return false;
        }
        if (point.x >= this.width)
        {
            return false;
        }
        if (point.y < 0)
        {
            return false;
        }
        if (point.y >= this.height)
        {
            return false;
        }
        return true;
    }    

    public Point IndexToPuzzle(int index)
    {
        Point point;
        point.x = index % this.width;
        point.y = index / this.width;

        return point;
    }

    /// <summary>
    /// Same split as the overload above, but against the given width; _height is not read.
    /// </summary>
    public Point IndexToPuzzle(int _index, int _width, int _height)
    {
        Point _point;
        _point.x = _index % _width;
        _point.y = _index / _width;

        return _point;
    }

    public int PuzzleToIndex(int x, int y)
    {
        return x + y * this.width;
    }

    public int PuzzleToIndex(Point point)
    {
        return this.PuzzleToIndex(point.x, point.y);
    }

    public Point WorldToPuzzle(Vector3 position)
    {
        Point point;
        // Inverts PuzzleToWorld. With width 5 and sizeX 1, x -0.75 gives -0.75/0.75 + 2.5 - 0.5 =
        // 1. The column's parity is needed first because odd columns are shifted up by sizeY/2
        // before the row is rounded. The result can fall outside the board, so check it with
        // Contains.
        point.x = (int)Mathf.Round((position.x / (this.sizeX * 0.75f)) + ((float)this.width / 2f) - 0.5f);
        if ((point.x % 2) == 0)
        {
            point.y = (int)Mathf.Round((position.y / this.sizeY) + ((float)this.height / 2f) - 0.5f);
        }
        else
        {
            point.y = (int)Mathf.Round(((position.y - (this.sizeY / 2f)) / this.sizeY) + ((float)this.height / 2f) - 0.5f);
        }
        return point;
    }

    public Vector3 PuzzleToWorld(Point point)
    {
        return this.PuzzleToWorld(point.x, point.y);
    }

    public Vector3 PuzzleToWorld(int x, int y)
    {
        Vector3 vector;
        // Columns sit 0.75*sizeX apart and are centred on the origin: with width 5 and sizeX 1,
        // column 0 lands at (0 - 2.5 + 0.5) * 0.75 = -1.5.
        vector.x = ((x - (this.width / 2f)) + 0.5f) * this.sizeX * 0.75f;
        if ((x % 2) == 0)
        {
            vector.y = ((y - (this.height / 2f)) + 0.5f) * this.sizeY;
        }
        else
        {
            vector.y = (((y - (this.height / 2f)) + 0.5f) * this.sizeY) + (this.sizeY / 2f);
        }
        vector.z = 0;
        return vector;
    }

    /// <summary>
    /// Uses the passed board size in place of width and height, while sizeX and sizeY still come
    /// from this instance.
    /// </summary>
    public Vector3 PuzzleToWorld(int _x, int _y, int _width, int _height)
    {
        Vector3 vector;
        vector.x = ((_x - (_width / 2f)) + 0.5f) * this.sizeX * 0.75f;
        if ((_x % 2) == 0)
        {
            vector.y = ((_y - (_height / 2f)) + 0.5f) * this.sizeY;
        }
        else
        {
            vector.y = (((_y - (_height / 2f)) + 0.5f) * this.sizeY) + (this.sizeY / 2f);
        }
        vector.z = 0;
        return vector;
    }
}
