/*
 * Generates puzzle levels on a six-neighbour grid, where odd columns sit half a cell higher than
 * even ones, and edits the JSON package files that store those levels. GeneratorLevel checks its
 * settings and then builds each requested level: it makes a board of random size or copies a
 * custom board, splits the board's empty-cell count into random block sizes, and grows each block
 * tile by tile on a scratch copy. While a block grows, the empty area must stay in no more regions
 * than it had before the first block. A finished board is rejected when too many of its blocks
 * share a shape; otherwise it becomes a Data.Level whose cells are stored as x + y*width, and Save
 * appends or inserts it into the package. The other public methods load a package, then reorder,
 * delete, reshuffle, check or merge its levels, renumber num and write the file back. The steps
 * share the width, height, board, copyBoard and vacancyGroup fields, so they depend on the order
 * in which GeneratorLevel calls them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.IO;
using JsonFx.Json;
using Data;

/// <summary>
/// Every public method overwrites packageName, and generation rewrites all board fields. Nothing
/// carries over from one call to the next except what is written to the package file.
/// </summary>
public class EditGenerator
{
    public EditGenerator()
    {
    }
    /// <summary>
    /// Base name of the package. Reads go through JsonFileSystem with "_package" appended, and
    /// writes go to Assets/Data/text/&lt;name&gt;_package.txt.
    /// </summary>
    private string packageName;
    /// <summary>
    /// Size of the current board: width is the number of columns (the outer array) and height the
    /// number of rows (the inner array). Copy, VacancyGroup and the conversion methods all read
    /// these two fields instead of the array lengths.
    /// </summary>
    private int width = 5;
    private int height = 5;
    /// <summary>
    /// Inclusive ranges for random board sizes. Init adds 1 to each upper bound because
    /// Random.Range on ints excludes its maximum.
    /// </summary>
    private int widthMin = 5;
    private int widthMax = 5;
    private int heightMin = 5;
    private int heightMax = 5;
    /// <summary>
    /// Inclusive range of tiles per block. Both real and fake blocks draw their sizes from it.
    /// </summary>
    private int minBlockTile = 4;
    private int maxBlockTile = 6;
    private int blockCount = 4;
    /// <summary>
    /// IsTwoEqualsBlock rejects a level when some block has more than this many identical blocks
    /// after it. With 999, a level needs over a thousand blocks before the check can fire.
    /// </summary>
    private int overlapBlockCount = 999;
    /// <summary>
    /// Number of cells Init marks as -1 holes. It is also subtracted from the cell counts in the
    /// size checks.
    /// </summary>
    private int shapeCount = 0;
    /// <summary>
    /// The most empty regions allowed while blocks are placed. GeneratorBoard sets it from the
    /// board before the first block.
    /// </summary>
    private int vacancyPermitCount = 1;
    private bool isDouble;
    private bool isRotate;
    private bool isFake;
    private bool isCustomBoard;
    /// <summary>
    /// Number of decoy blocks that ConvertLevel appends after the real ones when isFake is set.
    /// </summary>
    private int fakeCount;
    /// <summary>
    /// Number of empty cells that the blocks must cover exactly. InitBlockCountGroup makes the
    /// block sizes sum to this value.
    /// </summary>
    private int totalBoardCount;
    /// <summary>
    /// Indexed [x][y]. Cells equal to 0 are filled with blocks, and any other value is copied onto
    /// the board unchanged.
    /// </summary>
    private int[][] customBoard;
    /// <summary>
    /// Committed board. A cell holds 0 when empty, -1 for an Init hole, 1..blockCount for a placed
    /// block, or whatever non-zero value the custom board gave it.
    /// </summary>
    private int[][] board;
    /// <summary>
    /// Scratch board on which GeneratorBlock grows one block. It is copied into board only when the
    /// block succeeds.
    /// </summary>
    private int[][] copyBoard;
    /// <summary>
    /// Tile counts of the blocks, in the order they will be placed. They sum to totalBoardCount.
    /// </summary>
    private List<int> blockCountGroup = new List<int>();
    List<Data.Level> generatorLevels = new List<Data.Level>();
    /// <summary>
    /// Result of the most recent VacancyGroup call. GetStartCellPoint reads it right after
    /// refreshing it.
    /// </summary>
    List<List<Point>> vacancyGroup = new List<List<Point>>();
    /*
     *  PackageName 패키지 이름
     *  levelCount 만들어 질 레벨의 총 개수
     *  widthMin width가 소속될 최소 범위
     *  widthMax width가 소속될 최대 범위
     *  heightMin height가 소속될 최소 범위
     *  heightMax height가 소속될 최대 범위
     *  minBlockTile 블럭 하나당 최소 타일의 개수
     *  maxBlockTile 블럭 하나당 최대 타일의 개수
     *  blockCount 만들어 질 블럭의 수
     *  overlapBlockCount 허용 중복 블록 개수
     *  isDouble 모양 두배?
     *  isRotate 회전 여부
     *  isFake 오답 블록 생성여부
     *  fakeCount 오답 블록 개수
     *  isCustomBoard 커스텀 보드 사용여부
     *  customBoard 커스텀 보드
     *  index 삽입 할 위치(기본 최후미 = -1)
     */
    public void GeneratorLevel(string _packageName, int _levelCount, int _widthMin, int _widthMax, int _heightMin, int _heightMax, int _minBlockTile, int _maxBlockTile, int _blockCount, int _overlapBlockCount, bool _isDouble, bool _isRotate, bool _isFake, int _fakeCount, bool _isCustomBoard, int[][] _customBoard, int index = -1)
    {
        // Clearing first keeps levels from an earlier call out of this run's Save.
        generatorLevels.Clear();
        packageName = _packageName;
        this.widthMin = _widthMin;
        this.widthMax = _widthMax;
        this.heightMin = _heightMin;
        this.heightMax = _heightMax;
        this.minBlockTile = _minBlockTile;
        this.maxBlockTile = _maxBlockTile;
        this.blockCount = _blockCount;
        this.overlapBlockCount = _overlapBlockCount;
        isDouble = _isDouble;
        isRotate = _isRotate;
        isFake = _isFake;
        fakeCount = _fakeCount;
        customBoard = _customBoard;
        isCustomBoard = _isCustomBoard;

        // A negative fakeCount would make ConvertLevel allocate fewer slots than blockCount, so it
        // stops here.
        if (isFake && fakeCount < 0)
        {
            Debug.LogError("fakeCount 0");
            return;
        }
        if (string.IsNullOrEmpty(packageName))
        {
            Debug.LogError("Fill PackageName");
            return;
        }
        // For random boards, the settings are rejected when no size in the range can be covered.
        // Example with 4 blocks of 4..6 tiles (16 to 24 tiles): a 4x4 to 4x5 range gives 16 to 20
        // cells and passes. A 5x5 minimum has 25 cells, more than 24, and fails.
        if (!isCustomBoard)
            if (maxBlockTile * blockCount < _widthMin * _heightMin - shapeCount || minBlockTile * blockCount > _widthMax * _heightMax - shapeCount)
            {
                Debug.LogError("Not Invalide");
                return;
            }
        if (isCustomBoard)
        {
            blockCountGroup.Clear();
            // GetLength(0) on a jagged array is its outer length, which is the column count.
            // Height comes from the first column only, so every column must be at least that long.
            width = customBoard.GetLength(0);
            height = customBoard[0].Length;
            totalBoardCount = 0;

            // Only zero cells count, because only they can receive block tiles.
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (customBoard[i][j] == 0)
                        totalBoardCount++;
                }
            }
            // The same bound as for random boards, applied to the one fixed count. For example, 18
            // free cells with 4 blocks of 4..6 tiles fits inside 16..24 and passes.
            if (maxBlockTile * blockCount < totalBoardCount || minBlockTile * blockCount > totalBoardCount)
            {
                Debug.LogError("Not Invalide");
                return;
            }
        }
        /* 전체레벨생성 _levelCount 반복하며 수행 */
        int failedRounds = 0;
        for (int z = 0; z < _levelCount; z++)
        {
            // 성공여부 bool
            bool isSuccess = false;
            /* 각 레벨에 기능에 반복하며 수행 100번 수행해도 실패시 -1 (100번째 실패시 중단) */
            for (int i = 0; i < 100; i++)
            {
                /*  1. 게임판을 생성하고 생성된 게임판이 생성가능한 블록의 개수보다 적으면 다시 생성 */
                if (isCustomBoard)
                {
                    // The size check in CostomInit repeats the one above with the same values, so
                    // this step only resets the board.
                    if (!CostomInit())
                        continue;
                }
                else
                {
                    // Init fails when the random size it picked cannot be covered. That costs an
                    // attempt and a new size is drawn next time.
                    if (!Init())
                        continue;
                }
                /*  2. 블록의 개수는 랜덤하게 생성되지만 총 합은 보드의 블록의 총 합과 일치함.
                * *랜덤하게 보드의 블록의 값을 줄여가며 모든 블록에 한개 이상의 타일이 배정되어 있는 상태를 만듬 */
                InitBlockCountGroup();
                /*  3. 블록의 그룹들을 순차적으로 돌면서 조건을 충족하는 보드를 만든다 */
                if (GeneratorBoard())
                {
                    // Passing null makes the check read the just-built board through ConvertLevel.
                    // When isFake is set, the freshly drawn fake blocks are compared too.
                    if (IsTwoEqualsBlock(null))
                    {
                        continue;
                    }

                    /* 5. 검증이 끝난 후 만든 레벨을 Data.Level의 형식으로 컨버트한다. */
                    generatorLevels.Add(ConvertData());
                    isSuccess = true;
                    break;
                }
                /*  모든 과정을 수행해도 만들 수 없는경우(애러 판정) z-- 한다. */
            }
            // After 100 failed attempts, z-- repeats the same level slot. Returning after 100 such
            // rounds skips Save, so every level built in this call is lost.
            if (!isSuccess)
            {
                if (++failedRounds >= 100)
                {
                    Debug.LogError("Not Invalide");
                    return;
                }
                z--;
            }
        }
        // Save runs only when all _levelCount levels were produced. It writes them at index, or at
        // the end when index is -1.
        Save(index);
    }
    /// <summary>
    /// Copies customBoard into a new board so that placed blocks never write into customBoard. Each
    /// attempt then starts from the original layout.
    /// </summary>
    private bool CostomInit()
    {
        blockCountGroup.Clear();

        if (maxBlockTile * blockCount < totalBoardCount || minBlockTile * blockCount > totalBoardCount)
            return false;

        // Rows are new arrays, which is why later writes to board leave customBoard untouched.
        board = new int[width][];
        for (int i = 0; i < width; i++)
        {
            board[i] = new int[height];
            for (int j = 0; j < height; j++)
            {
                board[i][j] = (customBoard[i][j]);
            }
        }

        return true;
    }
    /// <summary>
    /// Picks a random size, rejects it if the blocks cannot cover it exactly, and then builds a
    /// zeroed board with shapeCount holes.
    /// </summary>
    private bool Init()
    {
        blockCountGroup.Clear();
        // Random.Range(int, int) excludes its maximum, so the +1 makes the range inclusive. For
        // example, widthMin 4 and widthMax 6 can yield 4, 5 or 6.
        width = Random.Range(widthMin, widthMax + 1);
        height = Random.Range(heightMin, heightMax + 1);

        // The holes are taken away from the cells the blocks must fill.
        totalBoardCount = (width * height - shapeCount);

        // Example with 4 blocks of 4..6 tiles: a 4x4 board (16 cells) passes, and a 3x3 board (9
        // cells) fails because 4*4 = 16 > 9.
        if (maxBlockTile * blockCount < totalBoardCount || minBlockTile * blockCount > totalBoardCount)
            return false;

        board = new int[width][];
        for (int i = 0; i < width; i++)
        {
            board[i] = new int[height];
            for (int j = 0; j < height; j++)
            {
                board[i][j] = (0);
            }
        }

        // Marks shapeCount different empty cells as -1. A hit on an already marked cell undoes the
        // step with i-- and draws again, so shapeCount must stay below width*height or the loop
        // cannot finish.
        for (int i = 0; i < shapeCount; i++)
        {
            int x = Random.Range(0, width);
            int y = Random.Range(0, height);
            if (board[x][y] == 0)
            {
                board[x][y] = -1;
            }
            else
            {
                i--;
            }
        }
        return true;
    }

    private void InitBlockCountGroup()
    {
        // Appends to blockCountGroup and relies on Init or CostomInit having cleared it earlier in
        // the same attempt.
        int initCount = 0;
        /*  1. count만큼 블록의 개수를 만든다. */
        for (int i = 0; i < blockCount; i++)
        {
            // First draw: each block gets an independent size in [minBlockTile, maxBlockTile].
            // Their sum rarely matches the board yet.
            int subCount = Random.Range(minBlockTile, maxBlockTile + 1);
            blockCountGroup.Add(subCount);
            initCount += subCount;
        }
        int tryCount = 0;
        while (true)
        {
            // Visits the blocks in turn, and each pass rewrites one block's size.
            int index = tryCount % blockCount;

            /*  2. [개수 1] 블럭그룹의 총합이 보드의 총합보다 클 경우 블럭그룹 개수를 바꾸어준다. */
            if (initCount > totalBoardCount)
            {
                initCount -= blockCountGroup[index];
                int randomInt = Random.Range(minBlockTile, blockCountGroup[index] + 1);
                blockCountGroup[index] = randomInt;
                initCount += randomInt;
                /*  2. [개수 2] 블럭그룹의 총합이 보드의 총합보다 작을 경우 블럭그룹 개수를 바꾸어준다. */
            }
            else if (initCount < totalBoardCount)
            {
                initCount -= blockCountGroup[index];
                int randomInt = Random.Range(blockCountGroup[index], maxBlockTile + 1);
                blockCountGroup[index] = randomInt;
                initCount += randomInt;
            }
            /*  2. [개수 3] 블럭그룹의 총합이 보드의 총합과 같을 경우 블럭그룹 생성을 중단한다. */
            else
            {
                break;
            }
            tryCount++;
        }
        // Shuffles the sizes so that blocks are placed in random order. ShuppleList empties the
        // list it is given, so its result must be assigned back.
        blockCountGroup = ShuppleList<int>(blockCountGroup);
    }
    /// <summary>
    /// Places blocks in blockCountGroup order, giving them ids 1, 2, 3 and so on. It reports false
    /// when the board cannot be finished within the try limit.
    /// </summary>
    private bool GeneratorBoard()
    {
        int failCount = 0;
        /* 게임판 그룹 갯수 체크 */
        vacancyPermitCount = VacancyGroup(board).Count;
        /*  1. blockCountGroup 횟수만큼 수행하면서 보드를 생성한다. */
        for (int i = 0; i < blockCountGroup.Count; i++)
        {
            /* 일정 이상 실패하면 생성 실패로 판단 */
            failCount++;
            if (failCount > 1000)
            {
                return false;
            }
            // A failed GeneratorBlock leaves board untouched, and i-- retries the same block from
            // a new random start. A success commits the scratch board through a copy, so board and
            // copyBoard never share rows.
            if (GeneratorBlock(i + 1, blockCountGroup[i]))
            {
                board = Copy(copyBoard);
            }
            else
            {
                i--;
            }
        }
        return true;
    }

    /* 같은 레벨 2개가 생성되있는지 확인 */
    private bool IsTwoEqualsBlock(byte[][] _level = null)
    {
        // The blocks are copied so that the normalising step below does not change the arrays of a
        // stored level.
        byte[][] blocks;
        if (_level == null)
            blocks = Copy2(ConvertLevel());
        else
        {
            blocks = Copy2(_level);
        }
        // Subtracts each block's first index from all of its cells, so equal shapes in different
        // places compare equal. For example, with width 5, block {7, 8, 12} and block {13, 14, 18}
        // both become {0, 1, 5}. ConvertLevel lists cells in ascending order, so results start at
        // 0. Byte subtraction wraps modulo 256.
        for (int i = 0; i < blocks.GetLength(0); i++)
        {
            byte a = blocks[i][0];
            for (int j = 0; j < blocks[i].Length; j++)
            {
                blocks[i][j] -= a;
            }
        }
        // For each block, counts the identical blocks after it and returns true as soon as that
        // count exceeds overlapBlockCount. With a limit of 1, three equal blocks give block 0 a
        // count of 2 and fail the level, while two equal blocks pass.
        for (int i = 0; i < blocks.Length; i++)
        {
            int count = 0;
            for (int j = i + 1; j < blocks.Length; j++)
            {
                if (isSameArray(blocks[i], blocks[j]))
                {
                    count++;
                }
                if (count > overlapBlockCount)
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Inverse of the x + y*width index used in the level data. For example, with width 5, index 17
    /// gives x 2 and y 3.
    /// </summary>
    public Point IndexToPuzzle(int index)
    {
        Point p;
        p.x = index % width;
        p.y = index / width;
        return p;
    }
    /// <summary>
    /// Order matters: the same cells listed in a different order compare as different.
    /// </summary>
    private bool isSameArray(byte[] array1, byte[] array2)
    {
        if (array1.Length != array2.Length)
        {
            return false;
        }
        for (int i = 0; i < array1.Length; i++)
        {
            if (array1[i] != array2[i])
            {
                return false;
            }
        }
        return true;
    }
    /*
     * 총 6가지 방향으로 움직이는 5개의 노드 중 하나 선정하여 블록의 형태를 만듬.
     */
    private bool GeneratorBlock(int blockIndex, int count)
    {
        // Grows the block on a fresh copy, so a failed attempt leaves board as it was.
        // GeneratorBoard copies copyBoard back only on success.
        copyBoard = Copy(board);

        // Growth frontier: tiles of this block that may still have an empty neighbour. A new tile
        // can attach to any of them.
        List<Point> startPointList = new List<Point>();
        /*  1. Vacancy그룹에서 가장 작은 그룹의 포인트를 추가 */
        Point start = GetStartCellPoint(board);
        startPointList.Add(start);
        /*  2. 블록을 생성(pointList.count나 복제한 boardfmf Swqpdlgkf 6방향 랜덤배치)하여 count만큼 만든다.  */
        copyBoard[start.x][start.y] = blockIndex;
        // A one-tile block is already complete, so only the region rule is checked.
        if (count == 1)
        {
            // If placing the tile splits the empty area into more regions than at the start, the
            // block fails. For example, with a baseline of 1, a tile that cuts the board in two
            // gives 2 > 1, and GeneratorBoard retries the block.
            if (VacancyGroup(copyBoard).Count > vacancyPermitCount)
            {
                return false;
            }
            return true;
        }
        int tileCount = 1;
        int tryCount = 0;
        while (true)
        {
            // Counts grow rounds for this block. After 1000 rounds the attempt fails instead of
            // looping on.
            tryCount++;
            /* 무한 루프 방지 */
            if (tryCount > 1000)
            {
                return false;
            }
            // A random frontier tile is grown from, so the block spreads in every direction rather
            // than as a line.
            int index = Random.Range(0, startPointList.Count);
            List<Direction> directionList = new List<Direction>();
            directionList.Add(Direction.U);
            directionList.Add(Direction.D);
            directionList.Add(Direction.LU);
            directionList.Add(Direction.LD);
            directionList.Add(Direction.RU);
            directionList.Add(Direction.RD);
            // Shuffled order, so the first empty neighbour found lies in a random direction.
            directionList = ShuppleList<Direction>(directionList);
            bool isSuccess = false;
            // Tries the directions one by one and stops at the first that places a tile. Each
            // round adds at most one tile.
            for (int i = 0; i < directionList.Count; i++)
            {
                /*  3. UP */
                if (directionList[i] == Direction.U)
                {
                    /*  3-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].y + 1 < height)
                    {
                        /*  3-2. 움직일 위치의 타일이 비어있을 경우   */
                        if (copyBoard[startPointList[index].x][startPointList[index].y + 1] == 0)
                        {
                            // U is (x, y+1) and D is (x, y-1) in every column. Only the four
                            // diagonal directions depend on the column's parity.
                            copyBoard[startPointList[index].x][startPointList[index].y + 1] = blockIndex;
                            startPointList.Add(new Point(startPointList[index].x, startPointList[index].y + 1));
                            isSuccess = true;
                        }
                    }
                }
                /*  4. DOWN */
                if (directionList[i] == Direction.D)
                {
                    /*  4-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].y - 1 >= 0)
                    {
                        /*  4-2. 움직일 위치의 타일이 비어있을 경우   */
                        if (copyBoard[startPointList[index].x][startPointList[index].y - 1] == 0)
                        {
                            copyBoard[startPointList[index].x][startPointList[index].y - 1] = blockIndex;
                            startPointList.Add(new Point(startPointList[index].x, startPointList[index].y - 1));
                            isSuccess = true;
                        }
                    }
                }
                /*  5. LU */
                if (directionList[i] == Direction.LU)
                {
                    /*  5-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].x - 1 >= 0)
                    {
                        /*  5-2. 움직일 곳이 맨 윗줄일 때 */
                        if (startPointList[index].x % 2 != 0 && startPointList[index].y == height - 1)
                        {
                            // In an odd column on the top row, LU would reach y+1 = height,
                            // outside the board, so the direction is skipped. From an even column
                            // the LU target stays on the same row, so the top row is allowed
                            // there.
                            continue;
                        }
                        /*  5-3. 움직일 가로가 짝수 일 때   */
                        if (startPointList[index].x % 2 == 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (copyBoard[startPointList[index].x - 1][startPointList[index].y] == 0)
                            {
                                // LU from an even column is (x-1, y), and from an odd column it is
                                // (x-1, y+1). For example, from (2,3) it is (1,3), and from (3,3)
                                // it is (2,4).
                                copyBoard[startPointList[index].x - 1][startPointList[index].y] = blockIndex;
                                startPointList.Add(new Point(startPointList[index].x - 1, startPointList[index].y));
                                isSuccess = true;
                            }
                        }
                        /*  5-3. 움직일 가로가 홀수 일 때   */
                        if (startPointList[index].x % 2 != 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (copyBoard[startPointList[index].x - 1][startPointList[index].y + 1] == 0)
                            {
                                copyBoard[startPointList[index].x - 1][startPointList[index].y + 1] = blockIndex;
                                startPointList.Add(new Point(startPointList[index].x - 1, startPointList[index].y + 1));
                                isSuccess = true;
                            }
                        }
                    }
                }
                /*  6. LD */
                if (directionList[i] == Direction.LD)
                {
                    /*  6-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].x - 1 >= 0)
                    {
                        /*  6-2. 움직일 곳이 맨 아래줄일 때 */
                        if (startPointList[index].x % 2 == 0 && startPointList[index].y == 0)
                        {
                            // In an even column on the bottom row, LD would reach y-1 = -1, so the
                            // direction is skipped.
                            continue;
                        }
                        /*  6-3. 움직일 가로가 짝수 일 때   */
                        if (startPointList[index].x % 2 == 0)
                        {
                            /*  6-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (copyBoard[startPointList[index].x - 1][startPointList[index].y - 1] == 0)
                            {
                                // LD from an even column is (x-1, y-1), and from an odd column it
                                // is (x-1, y). For example, from (2,3) it is (1,2), and from (3,3)
                                // it is (2,3).
                                copyBoard[startPointList[index].x - 1][startPointList[index].y - 1] = blockIndex;
                                startPointList.Add(new Point(startPointList[index].x - 1, startPointList[index].y - 1));
                                isSuccess = true;
                            }
                        }
                        /*  6-5. 움직일 가로가 홀수 일 때   */
                        if (startPointList[index].x % 2 != 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (copyBoard[startPointList[index].x - 1][startPointList[index].y] == 0)
                            {
                                copyBoard[startPointList[index].x - 1][startPointList[index].y] = blockIndex;
                                startPointList.Add(new Point(startPointList[index].x - 1, startPointList[index].y));
                                isSuccess = true;
                            }
                        }
                    }
                }
                /*  7. RU */
                if (directionList[i] == Direction.RU)
                {
                    /*  7-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].x + 1 < width)
                    {
                        /*  7-2. 움직일 곳이 맨 윗줄일 때 */
                        if (startPointList[index].x % 2 != 0 && startPointList[index].y == height - 1)
                        {
                            // Same top-row rule as LU: from an odd column, RU moves up one row.
                            continue;
                        }
                        /*  7-3. 움직일 가로가 짝수 일 때   */
                        if (startPointList[index].x % 2 == 0)
                        {
                            /*  7-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (copyBoard[startPointList[index].x + 1][startPointList[index].y] == 0)
                            {
                                // RU from an even column is (x+1, y), and from an odd column it is
                                // (x+1, y+1), mirroring LU.
                                copyBoard[startPointList[index].x + 1][startPointList[index].y] = blockIndex;
                                startPointList.Add(new Point(startPointList[index].x + 1, startPointList[index].y));
                                isSuccess = true;
                            }
                        }
                        /*  7-3. 움직일 가로가 홀수 일 때   */
                        if (startPointList[index].x % 2 != 0)
                        {
                            /*  7-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (copyBoard[startPointList[index].x + 1][startPointList[index].y + 1] == 0)
                            {
                                copyBoard[startPointList[index].x + 1][startPointList[index].y + 1] = blockIndex;
                                startPointList.Add(new Point(startPointList[index].x + 1, startPointList[index].y + 1));
                                isSuccess = true;
                            }
                        }
                    }
                }
                /*  8 RD */
                if (directionList[i] == Direction.RD)
                {
                    /*  5-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].x + 1 < width)
                    {
                        /*  8-2. 움직일 곳이 맨 아래줄일 때 */
                        if (startPointList[index].x % 2 == 0 && startPointList[index].y == 0)
                        {
                            // Same bottom-row rule as LD: from an even column, RD moves down one
                            // row.
                            continue;
                        }
                        /*  8-3. 움직일 가로가 짝수 일 때   */
                        if (startPointList[index].x % 2 == 0)
                        {
                            /*  8-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (copyBoard[startPointList[index].x + 1][startPointList[index].y - 1] == 0)
                            {
                                // RD from an even column is (x+1, y-1), and from an odd column it
                                // is (x+1, y), mirroring LD.
                                copyBoard[startPointList[index].x + 1][startPointList[index].y - 1] = blockIndex;
                                startPointList.Add(new Point(startPointList[index].x + 1, startPointList[index].y - 1));
                                isSuccess = true;
                            }
                        }
                        /*  8-3. 움직일 가로가 홀수 일 때   */
                        if (startPointList[index].x % 2 != 0)
                        {
                            /*  8-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (copyBoard[startPointList[index].x + 1][startPointList[index].y] == 0)
                            {
                                copyBoard[startPointList[index].x + 1][startPointList[index].y] = blockIndex;
                                startPointList.Add(new Point(startPointList[index].x + 1, startPointList[index].y));
                                isSuccess = true;
                            }
                        }
                    }
                }
                /*  6. 성공했을 경우 개수 증가(no일 경우 횟수 증가) */
                if (isSuccess)
                {
                    // The region check runs after every tile. One tile that splits the free space
                    // is enough to reject the whole block.
                    tileCount++;
                    if (VacancyGroup(copyBoard).Count > vacancyPermitCount)
                    {
                        return false;
                    }
                    break;
                }
            }
            /*  6. 실패했을 경우 n번 횟수 증가 */
            if (!isSuccess)
            {
                // A frontier tile with no empty neighbour in any direction is dropped. Its cell
                // stays part of the block.
                startPointList.RemoveAt(index);
            }
            //블럭이 더 이상 생성 불가능
            if (startPointList.Count == 0)
            {
                // The frontier emptied before the block reached its size, so the block is boxed in
                // and the attempt fails.
                return false;
            }
            /*  실제로 보드에 블록을 만드는 과정 */
            if (tileCount == count)
            {
                // With rotation on, the block's bounding box must be at most 4 cells wide in both
                // x and y.
                if (isRotate)
                {
                    // Sentinels that any real cell index replaces on its first match.
                    int minX = 9999;
                    int maxX = -9999;
                    int minY = 9999;
                    int maxY = -9999;
                    // Scans the whole scratch board for this block's id to find its extent.
                    for (int i = 0; i < copyBoard.GetLength(0); i++)
                    {
                        for (int j = 0; j < copyBoard[i].Length; j++)
                        {
                            if (copyBoard[i][j] == blockIndex)
                            {
                                minX = Mathf.Min(minX, i);
                                maxX = Mathf.Max(maxX, i);
                                minY = Mathf.Min(minY, j);
                                maxY = Mathf.Max(maxY, j);
                            }
                        }
                    }
                    // A span of 4 means 5 cells. For example, tiles in columns 2 through 6 give 6
                    // - 2 = 4, and the block is rejected.
                    if ((maxX - minX >= 4) || (maxY - minY >= 4))
                        return false;
                }
                // The block is complete, and GeneratorBoard will copy copyBoard into board.
                return true;
            }
        }
    }
    /// <summary>
    /// 빈공간의 그룹을 만들어준다. ['0']
    /// </summary>
    List<List<Point>> VacancyGroup(int[][] _copyBoard)
    {
        //빈공간 생성
        bool[][] resultBoard = new bool[width][];
        // Flood-fills the zero cells into connected regions, using the same six neighbours and
        // edge rules as block growth. resultBoard starts true for each empty cell and is cleared
        // as the cell joins a region, so every empty cell lands in exactly one group.
        for (int i = 0; i < width; i++)
        {
            resultBoard[i] = new bool[height];
            for (int j = 0; j < height; j++)
            {
                resultBoard[i][j] = (_copyBoard[i][j] == 0) ? true : false;
            }
        }
        /* Grouping 초기화 */
        vacancyGroup.Clear();
        // Clear empties the list returned by the previous call before a new list replaces it. A
        // result must be used before VacancyGroup is called again.
        vacancyGroup = new List<List<Point>>();
        // Scans row by row from the bottom, so groups appear in the order of their lowest-leftmost
        // cell. GetStartCellPoint breaks ties by this order.
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (resultBoard[x][y])
                {
                    List<Point> group = new List<Point>();
                    group.Add(new Point(x, y));
                    resultBoard[x][y] = false;
                    // group doubles as a breadth-first queue: appended neighbours raise
                    // group.Count, so the loop also visits them.
                    for (int r = 0; r < group.Count; r++)
                    {
                        /* 다음줄 예외처리 */
                        if (group[r].y + 1 < height)
                        {
                            //U
                            if (resultBoard[group[r].x][group[r].y + 1])
                            {
                                resultBoard[group[r].x][group[r].y + 1] = false;
                                group.Add(new Point(group[r].x, group[r].y + 1));
                            }
                        }
                        /* 이전줄 예외처리 */
                        if (group[r].y - 1 >= 0)
                        {
                            //D
                            if (resultBoard[group[r].x][group[r].y - 1])
                            {
                                resultBoard[group[r].x][group[r].y - 1] = false;
                                group.Add(new Point(group[r].x, group[r].y - 1));
                            }
                        }
                        // The LU and LD checks use the same parity offsets and edge skips as
                        // GeneratorBlock. Two empty cells are in one region only if a block could
                        // grow from one to the other.
                        if (group[r].x - 1 >= 0)
                        {
                            //LU
                            if (!(group[r].x % 2 != 0 && group[r].y == height - 1))
                            {
                                if (group[r].x % 2 == 0)
                                {
                                    if (resultBoard[group[r].x - 1][group[r].y])
                                    {
                                        resultBoard[group[r].x - 1][group[r].y] = false;
                                        group.Add(new Point(group[r].x - 1, group[r].y));
                                    }
                                }
                                if (group[r].x % 2 != 0)
                                {
                                    if (resultBoard[group[r].x - 1][group[r].y + 1])
                                    {
                                        resultBoard[group[r].x - 1][group[r].y + 1] = false;
                                        group.Add(new Point(group[r].x - 1, group[r].y + 1));
                                    }
                                }
                            }
                        }
                        if (group[r].x - 1 >= 0)
                        {
                            //LD
                            if (!(group[r].x % 2 == 0 && group[r].y == 0))
                            {
                                if (group[r].x % 2 == 0)
                                {
                                    if (resultBoard[group[r].x - 1][group[r].y - 1])
                                    {
                                        resultBoard[group[r].x - 1][group[r].y - 1] = false;
                                        group.Add(new Point(group[r].x - 1, group[r].y - 1));
                                    }
                                }
                                if (group[r].x % 2 != 0)
                                {
                                    if (resultBoard[group[r].x - 1][group[r].y])
                                    {
                                        resultBoard[group[r].x - 1][group[r].y] = false;
                                        group.Add(new Point(group[r].x - 1, group[r].y));
                                    }
                                }
                            }
                        }
                        // The RU and RD checks mirror the left-side ones with x+1.
                        if (group[r].x + 1 < width)
                        {
                            //RU
                            if (!(group[r].x % 2 != 0 && group[r].y == height - 1))
                            {
                                if (group[r].x % 2 == 0)
                                {
                                    if (resultBoard[group[r].x + 1][group[r].y])
                                    {
                                        resultBoard[group[r].x + 1][group[r].y] = false;
                                        group.Add(new Point(group[r].x + 1, group[r].y));
                                    }
                                }
                                if (group[r].x % 2 != 0)
                                {
                                    if (resultBoard[group[r].x + 1][group[r].y + 1])
                                    {
                                        resultBoard[group[r].x + 1][group[r].y + 1] = false;
                                        group.Add(new Point(group[r].x + 1, group[r].y + 1));
                                    }
                                }
                            }
                        }
                        if (group[r].x + 1 < width)
                        {
                            //RD
                            if (!(group[r].x % 2 == 0 && group[r].y == 0))
                            {
                                if (group[r].x % 2 == 0)
                                {
                                    if (resultBoard[group[r].x + 1][group[r].y - 1])
                                    {
                                        resultBoard[group[r].x + 1][group[r].y - 1] = false;
                                        group.Add(new Point(group[r].x + 1, group[r].y - 1));
                                        continue;
                                    }
                                }
                                if (group[r].x % 2 != 0)
                                {
                                    if (resultBoard[group[r].x + 1][group[r].y])
                                    {
                                        resultBoard[group[r].x + 1][group[r].y] = false;
                                        group.Add(new Point(group[r].x + 1, group[r].y));
                                    }
                                }
                            }
                        }
                    }
                    // The finished group holds every empty cell reachable from its first cell.
                    vacancyGroup.Add(group);
                }
            }
        }
        // Returns the field itself, not a copy.
        return vacancyGroup;
    }
    /*
     * 2차원 배열 복사
     */
    private int[][] Copy(int[][] _copyBoard)
    {
        // Sizes the copy from the width and height fields, not from the source arrays. The source
        // must be at least width by height.
        int[][] returnValue = new int[width][];
        for (int i = 0; i < width; i++)
        {
            returnValue[i] = new int[height];
            for (int j = 0; j < height; j++)
            {
                returnValue[i][j] = _copyBoard[i][j];
            }
        }
        return returnValue;
    }
    private byte[][] Copy2(byte[][] _copyBoard)
    {
        // Unlike Copy, it takes each row's length from the source, so blocks of different sizes
        // copy correctly.
        byte[][] returnValue = new byte[_copyBoard.GetLength(0)][];
        for (int i = 0; i < returnValue.GetLength(0); i++)
        {
            returnValue[i] = new byte[_copyBoard[i].Length];
            for (int j = 0; j < returnValue[i].Length; j++)
            {
                returnValue[i][j] = _copyBoard[i][j];
            }
        }
        return returnValue;
    }
    /*
     *빈 공간 그룹에 있는 랜덤한 점을 반환함
     */
    private Point GetStartCellPoint(int[][] _board)
    {
        // Called for its side effect: it refreshes the vacancyGroup field that the rest of this
        // method reads. At least one empty cell must exist. GeneratorBoard only places blocks
        // while tiles remain, and the sizes sum to the empty-cell count.
        VacancyGroup(_board);
        List<Point> list = new List<Point>();
        /*  1. 가장 개수가 작은 그룹을 찾아냄 */
        int index = 0;
        // Finds the smallest region, keeping the first one on ties because the comparison is
        // strict. Starting there fills small pockets early, since a pocket left smaller than every
        // remaining block could never be covered.
        for (int i = 0; i < vacancyGroup.Count; i++)
        {
            if (vacancyGroup[index].Count > vacancyGroup[i].Count)
            {
                index = i;
            }
        }
        /*  2. 찾아낸 그룹의 포인트를 리스트에 담음 */
        for (int i = 0; i < vacancyGroup[index].Count; i++)
        {
            list.Add(vacancyGroup[index][i]);
        }
        // Any cell of that region can be the start. Random.Range excludes list.Count, so the index
        // is always valid.
        return list[Random.Range(0, list.Count)];
    }
    /// <summary>
    /// Removes random items from the input one by one, so the input list ends empty and the
    /// returned list holds the same items in random order.
    /// </summary>
    private List<T> ShuppleList<T>(List<T> suppleTarget)
    {
        //Shuppling하여 배열에있던 개체를 상이하게함.
        List<T> result = new List<T>();
        while (suppleTarget.Count > 0)
        {
            int index = Random.Range(0, suppleTarget.Count);
            result.Add(suppleTarget[index]);
            suppleTarget.RemoveAt(index);
        }
        return result;
    }

    /*
     * 2차원 배열을 Debug.Log로 출력한다.
     */
    private void PrintBoard(int[][] _board = null)
    {
        // Prints the block sizes, then the board with its top row first, so y grows upward as in
        // the level layout.
        if (_board == null)
            _board = board;
        string debugString = string.Empty;
        for (int i = 0; i < blockCountGroup.Count; i++)
        {
            debugString += blockCountGroup[i] + " : ";
        }
        for (int i = height - 1; i >= 0; i--)
        {
            debugString += "\n";
            for (int j = 0; j < width; j++)
            {
                debugString += _board[j][i] + " ";
            }
        }
        Debug.Log(debugString);
    }
    /// <summary>
    /// Loads the current package as a list. A missing package becomes an empty list, so Save can
    /// create a new package file.
    /// </summary>
    private List<Data.Level> GetLevels()
    {
        string pack = null;
        try
        {
            // Reads by name without an extension, while every writer here adds ".txt" under
            // Assets/Data/text.
            pack = JsonFileSystem.Read(packageName + "_package");
            Data.Level[] list = JsonReader.Deserialize<Data.Level[]>(pack);
            /* 패키지 데이터(주어진 패키지 이름의 스테이지 내용)을 List<Level>의 형식으로 리턴 */
            return list.ToList();
        }
        catch (FileNotFoundException ex)
        {
            // Only FileNotFoundException is caught; any other read or parse error propagates to
            // the caller.
            Debug.Log(ex);
            return new List<Data.Level>();
        }
    }
    /*
     * package이름, index1, index2를 받아 index1과 index2의 Level을 교환하여 Package.txt에 저장.
     */
    public void ChangeLevel(string _packageName, int index1, int index2)
    {
        // Rebuilds the list with the two entries exchanged. For example, A,B,C with indexes 0 and
        // 2 becomes C,B,A, and equal indexes leave the order unchanged.
        packageName = _packageName;
        List<Data.Level> generatorLevel = new List<Data.Level>();
        List<Data.Level> generatorLevel2 = GetLevels();

        /* Level Change */
        for (int i = 0; i < generatorLevel2.Count; i++)
        {
            if (i == index1)
            {
                generatorLevel.Add(generatorLevel2[index2]);
            }
            else if (i == index2)
            {
                generatorLevel.Add(generatorLevel2[index1]);
            }
            else
            {
                generatorLevel.Add(generatorLevel2[i]);
            }
        }
        // num is reset to each level's position after every reorder, so stored numbers always run
        // 0, 1, 2 and so on.
        for (int i = 0; i < generatorLevel.Count; i++)
        {
            generatorLevel[i].num = i;
        }
        string jsonString = JsonWriter.Serialize(generatorLevel);
        // Overwrites the whole package file with the new list.
        File.WriteAllText(@"Assets/Data/text/" + packageName + "_package.txt", jsonString);
    }
    /// <summary>
    /// Copies every level except the one at index. An index outside the list removes nothing, but
    /// the file is still renumbered and rewritten.
    /// </summary>
    public void Delete(string _packageName, int index)
    {
        packageName = _packageName;
        List<Data.Level> generatorLevel2 = GetLevels();
        List<Data.Level> generatorLevel = new List<Data.Level>();

        for (int i = 0; i < generatorLevel2.Count; i++)
        {
            if (i == index)
                continue;
            generatorLevel.Add(generatorLevel2[i]);
        }
        for (int i = 0; i < generatorLevel.Count; i++)
        {
            generatorLevel[i].num = i;
        }
        string jsonString = JsonWriter.Serialize(generatorLevel);
        File.WriteAllText(@"Assets/Data/text/" + packageName + "_package.txt", jsonString);
    }
    public void ShuppleIndex(string _packageName, int index)
    {
        packageName = _packageName;
        List<Data.Level> generatorLevel = GetLevels();

        // Copies the order into a new list because ShuppleList consumes the list it is given.
        List<byte> list1 = new List<byte>();
        for (int i = 0; i < generatorLevel[index].index.Length; i++)
        {
            list1.Add(generatorLevel[index].index[i]);
        }
        /* Index 셔플 */
        generatorLevel[index].index = ShuppleList<byte>(list1).ToArray();

        /* Rotate 셔플 */
        if (generatorLevel[index].isRotate)
        {
            // One new rotation per block in 0..5. Random.Range excludes 6, so each value names one
            // of six steps.
            List<byte> list2 = new List<byte>();
            for (int i = 0; i < generatorLevel[index].level.Length; i++)
            {
                list2.Add((byte)Random.Range(0, 6));
            }
            generatorLevel[index].rotateIndex = list2.ToArray();
        }
        string jsonString = JsonWriter.Serialize(generatorLevel);
        File.WriteAllText(@"Assets/Data/text/" + packageName + "_package.txt", jsonString);
    }
    /// <summary>
    /// Merges this run's generatedLevels into the stored package and writes the result.
    /// </summary>
    private void Save(int index)
    {
        List<Data.Level> generatorLevel = GetLevels();
        /* 새로운 저장은 -1 삽입은 0~n */
        if (index != -1)
        {
            // index + i keeps new levels in generation order. For example, with 10 stored levels,
            // index 3 and two new levels, they land at 3 and 4, and the old levels 3..9 move to
            // 5..11. An index past the end makes Insert throw.
            for (int i = 0; i < generatorLevels.Count; i++)
            {
                generatorLevel.Insert(index + i, generatorLevels[i]);
            }
        }
        else
        {
            for (int i = 0; i < generatorLevels.Count; i++)
            {
                generatorLevel.Add(generatorLevels[i]);
            }
        }
        // Renumbers so that num matches each level's new position after the insert or append.
        for (int i = 0; i < generatorLevel.Count; i++)
        {
            generatorLevel[i].num = i;
        }

        string jsonString = JsonWriter.Serialize(generatorLevel);
        File.WriteAllText(@"Assets/Data/text/" + packageName + "_package.txt", jsonString);
    }
    /// <summary>
    /// Loads the package twice and compares every ordered pair, so each duplicate pair is logged
    /// twice, as "i : j" and "j : i".
    /// </summary>
    public void Overlap(string _packageName)
    {
        packageName = _packageName;

        List<Data.Level> generatorLevel = GetLevels();
        List<Data.Level> generatorLevel2 = GetLevels();
        for (int i = 0; i < generatorLevel.Count; i++)
        {
            for (int j = 0; j < generatorLevel2.Count; j++)
            {
                if (i == j)
                {
                    continue;
                }
                if (isSame(generatorLevel[i].level, generatorLevel2[j].level))
                {
                    Debug.Log(i + " : " + j);
                }
            }
        }
    }
    /// <summary>
    /// Levels count as the same only with the same number of blocks and identical cell lists in the
    /// same order. Unlike IsTwoEqualsBlock, nothing is normalised, so a shifted copy does not
    /// match.
    /// </summary>
    bool isSame(byte[][] level1, byte[][] level2)
    {
        if (level1.GetLength(0) == level2.GetLength(0))
        {
            for (int i = 0; i < level1.GetLength(0); i++)
            {
                if (!level1[i].SequenceEqual(level2[i]))
                    return false;
            }
            return true;
        }
        else return false;
    }

    /* 일정 매수 초과 블럭의 레벨을 찾아냄(선정된 레벨 번호를 출력) */
    public void PackageOverlapBlock(string _packageName, int _overlapBlockCount)
    {
        // Lists the levels of a package whose block shapes repeat more often than the given
        // threshold.
        packageName = _packageName;
        // Sets the threshold that IsTwoEqualsBlock reads. GeneratorLevel replaces it again on its
        // next run.
        overlapBlockCount = _overlapBlockCount;
        List<Data.Level> generatorLevel = GetLevels();
        string res = string.Empty;
        for (int i = 0; i < generatorLevel.Count; i++)
        {
            width = generatorLevel[i].width;
            // Passing the stored blocks means ConvertLevel and the board fields are not used for
            // the comparison.
            if (IsTwoEqualsBlock(generatorLevel[i].level))
            {
                // Level numbers are logged 1-based, one higher than their list position.
                res += (i + 1) + ", ";
            }
        }
        Debug.Log(res);
    }
    /* 배열의 순서에 따라 로컬 JSON 파일에서 Level을 이동한다. ex) a_10, b_2, c_4 => 2, 4, 10*/
    public void Porting(string _packageName, string _porting)
    {
        // Each comma-separated entry is "package_levelIndex". The levels are written in the order
        // the entries appear. For example, "a_10,b_2" gives level 10 of package a as num 0 and
        // level 2 of package b as num 1.
        string[] split = _porting.Split(',');
        List<Data.Level> generatorLevel = new List<Data.Level>();

        for (int i = 0; i < split.Length; i++)
        {
            string pack = null;
            try
            {
                // target[0] is the package name and target[1] the zero-based level position in
                // that package.
                string[] target = split[i].Split('_');
                pack = JsonFileSystem.Read(target[0] + "_package");
                Data.Level[] list = JsonReader.Deserialize<Data.Level[]>(pack);
                // Only a missing package is caught and skipped. A bad number or an out-of-range
                // position throws out of the method.
                generatorLevel.Add(list[System.Convert.ToInt32(target[1])]);
            }
            catch (FileNotFoundException ex)
            {
                Debug.LogError(ex);
            }
        }
        for (int i = 0; i < generatorLevel.Count; i++)
        {
            generatorLevel[i].num = i;
        }

        string jsonString = JsonWriter.Serialize(generatorLevel);
        // Written under _packageName; the packageName field is left unchanged.
        File.WriteAllText(@"Assets/Data/text/" + _packageName + "_package.txt", jsonString);
    }



    /*
     * width height 보드 빈공간 유무 블록 모양 -> generatedLevel Data.Level 리스트 타입
     * level 는 블록의 모양 배열 가장 왼쪽에 아래부터 1 2 .. 5 -> 오른쪽으로 6부터 10, height지점
     * hinder는 빈공간의 모양 배열
     * point는 총 타일 개수를 블록 최대 최소에 맞춰서 나눈 개별 블록들의 타일 개수
     * 레벨들의 원소의 개수는 넣을 레벨의 개수다.
     */
    private Data.Level ConvertData()
    {
        // Builds the stored form of the finished board: block cells, hinder cells, size, flags,
        // and a random order and rotation for each block.
        Data.Level level = new Data.Level();

        int temp = blockCount;
        /* 블록 모양 리스트 생성 */
        level.level = ConvertLevel();
        /* 빈공간 모양 리스트 생성 */
        level.hinder = ConvertHinder();

        // Saves the board size because all cell indexes in level and hinder are x + y*width and
        // need width to be decoded.
        level.width = width;
        level.height = height;
        level.isDouble = isDouble;
        level.isRotate = isRotate;
        level.isFake = isFake;
        level.blockcount = blockCount;

        /* 블록 연결 순서 리스트 생성 */
        List<byte> list = new List<byte>();
        // index holds 0..n-1 in random order, where n includes the fake blocks. For example, 5
        // blocks might give 3,0,4,1,2.
        for (int i = 0; i < level.level.Length; i++)
        {
            list.Add((byte)i);
        }
        level.index = ShuppleList<byte>(list).ToArray();

        // Only rotating levels get a rotation for each block. Otherwise rotateIndex is left as
        // Data.Level's default.
        if (isRotate)
        {
            List<byte> list2 = new List<byte>();
            for (int i = 0; i < level.level.Length; i++)
            {
                list2.Add((byte)Random.Range(0, 6));
            }
            level.rotateIndex = list2.ToArray();
        }
        blockCount = temp;
        return level;
    }
    /// <summary>
    /// Collects the cells equal to -2. In this class only a custom board can put -2 on the board.
    /// </summary>
    private byte[] ConvertHinder()
    {
        List<Point> hinderList = new List<Point>();

        for (int j = 0; j < height; j++)
        {
            for (int i = 0; i < width; i++)
            {
                // Scanning rows from the bottom puts hinder indexes in ascending order.
                if (board[i][j] == -2)
                {
                    hinderList.Add(new Point(i, j));
                }
            }
        }

        byte[] result = new byte[hinderList.Count];
        for (int i = 0; i < hinderList.Count; i++)
        {
            // With width 5, the cell (3,2) is stored as 3 + 2*5 = 13. The byte cast keeps only the
            // low 8 bits, so indexes above 255 would wrap.
            result[i] = (byte)(hinderList[i].x + hinderList[i].y * width);
        }
        return result;
    }
    /// <summary>
    /// Returns one array of cell indexes per block: the real blocks with ids 1..blockCount first,
    /// then the fake blocks.
    /// </summary>
    private byte[][] ConvertLevel()
    {
        byte[][] result = new byte[blockCount][];

        // Extra slots after the real blocks hold the fake ones.
        if (isFake)
            result = new byte[blockCount + fakeCount][];

        for (int i = 0; i < blockCount; i++)
        {
            List<Point> list = new List<Point>();

            // Scanning y before x lists each block's cells in ascending index order.
            // IsTwoEqualsBlock relies on this to normalise against the first cell.
            for (int j = 0; j < height; j++)
            {
                for (int k = 0; k < width; k++)
                {
                    // Block id i+1 goes to slot i, since placed blocks are numbered from 1.
                    if (board[k][j] == i + 1)
                    {
                        list.Add(new Point(k, j));
                    }
                }
            }
            result[i] = new byte[list.Count];
            for (int l = 0; l < list.Count; l++)
            {
                result[i][l] = (byte)(list[l].x + list[l].y * width);
            }
        }

        if (isFake)
        {
            for (int z = blockCount; z < blockCount + fakeCount; z++)
            {
                // Each fake block is grown on its own empty board. It ignores the real blocks and
                // may share cells with them.
                int[][] _board = MakeFakeBlock();

                List<Point> list = new List<Point>();

                for (int j = 0; j < height; j++)
                {
                    for (int k = 0; k < width; k++)
                    {
                        // The fake shape is marked with 1 on its separate board.
                        if (_board[k][j] == 1)
                        {
                            list.Add(new Point(k, j));
                        }
                    }
                }
                result[z] = new byte[list.Count];
                for (int l = 0; l < list.Count; l++)
                {
                    result[z][l] = (byte)(list[l].x + list[l].y * width);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Grows one connected random shape on an empty width by height board and returns that board,
    /// with 1 marking the shape.
    /// </summary>
    private int[][] MakeFakeBlock()
    {
        // Fake sizes use the same inclusive range as real blocks, so size alone does not separate
        // them.
        int count = Random.Range(minBlockTile, maxBlockTile + 1);
        int[][] resultBoard = new int[width][];
        for (int i = 0; i < width; i++)
        {
            resultBoard[i] = new int[height];
            for (int j = 0; j < height; j++)
            {
                resultBoard[i][j] = (0);
            }
        }
        /*  1. blockIndex에 맞는 블록 생성 */
        List<Point> startPointList = new List<Point>();
        /*  2. 시작 포인트 랜덤하게 하나 지정*/
        Point start = new Point(Random.Range(0, width), Random.Range(0, height));
        // The start cell can be anywhere, because this board has no holes or other blocks.
        startPointList.Add(start);
        resultBoard[start.x][start.y] = 1;
        int tileCount = 1;
        // The loop has no try limit and ends only when count tiles are placed. Every cell of the
        // empty board is connected, so it finishes whenever count is at most width*height.
        while (true)
        {
            int index = Random.Range(0, startPointList.Count);
            List<Direction> directionList = new List<Direction>();
            directionList.Add(Direction.U);
            directionList.Add(Direction.D);
            directionList.Add(Direction.LU);
            directionList.Add(Direction.LD);
            directionList.Add(Direction.RU);
            directionList.Add(Direction.RD);
            // Random direction order, as in GeneratorBlock, so the shape spreads unevenly.
            directionList = ShuppleList<Direction>(directionList);
            bool isSuccess = false;
            for (int i = 0; i < directionList.Count; i++)
            {
                /*  3. 위에 아이템이 비었을 경우 */

                if (directionList[i] == Direction.U)
                {
                    /*  3-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].y + 1 < height)
                    {
                        /*  3-2. 움직일 위치의 타일이 비어있을 경우   */
                        if (resultBoard[startPointList[index].x][startPointList[index].y + 1] == 0)
                        {
                            resultBoard[startPointList[index].x][startPointList[index].y + 1] = 1;
                            startPointList.Add(new Point(startPointList[index].x, startPointList[index].y + 1));
                            isSuccess = true;
                        }
                    }
                }
                /*  3. 아래 아이템이 비었을 경우 */
                if (directionList[i] == Direction.D)
                {
                    /*  4-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].y - 1 >= 0)
                    {
                        /*  4-2. 움직일 위치의 타일이 비어있을 경우   */
                        if (resultBoard[startPointList[index].x][startPointList[index].y - 1] == 0)
                        {
                            resultBoard[startPointList[index].x][startPointList[index].y - 1] = 1;
                            startPointList.Add(new Point(startPointList[index].x, startPointList[index].y - 1));
                            isSuccess = true;
                        }
                    }
                }
                // The diagonal moves use the same parity offsets and edge skips as GeneratorBlock,
                // so fake blocks look like real ones.
                if (directionList[i] == Direction.LU)
                {
                    if (startPointList[index].x - 1 >= 0)
                    {
                        /*  5-2. 움직일 곳이 맨 윗줄일 때 */
                        if (startPointList[index].x % 2 != 0 && startPointList[index].y == height - 1)
                        {
                            continue;
                        }
                        /*  5-3. 움직일 가로가 짝수 일 때   */
                        if (startPointList[index].x % 2 == 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (resultBoard[startPointList[index].x - 1][startPointList[index].y] == 0)
                            {
                                resultBoard[startPointList[index].x - 1][startPointList[index].y] = 1;
                                startPointList.Add(new Point(startPointList[index].x - 1, startPointList[index].y));
                                isSuccess = true;
                            }
                        }
                        /*  5-3. 움직일 가로가 홀수 일 때   */
                        if (startPointList[index].x % 2 != 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (resultBoard[startPointList[index].x - 1][startPointList[index].y + 1] == 0)
                            {
                                resultBoard[startPointList[index].x - 1][startPointList[index].y + 1] = 1;
                                startPointList.Add(new Point(startPointList[index].x - 1, startPointList[index].y + 1));
                                isSuccess = true;
                            }
                        }
                    }
                }
                if (directionList[i] == Direction.LD)
                {
                    /*  5-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].x - 1 >= 0)
                    {
                        /*  5-2. 움직일 곳이 맨 아래줄일 때 */
                        if (startPointList[index].x % 2 == 0 && startPointList[index].y == 0)
                        {
                            continue;
                        }
                        /*  5-3. 움직일 가로가 짝수 일 때   */
                        if (startPointList[index].x % 2 == 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (resultBoard[startPointList[index].x - 1][startPointList[index].y - 1] == 0)
                            {
                                resultBoard[startPointList[index].x - 1][startPointList[index].y - 1] = 1;
                                startPointList.Add(new Point(startPointList[index].x - 1, startPointList[index].y - 1));
                                isSuccess = true;
                            }
                        }
                        /*  5-3. 움직일 가로가 홀수 일 때   */
                        if (startPointList[index].x % 2 != 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (resultBoard[startPointList[index].x - 1][startPointList[index].y] == 0)
                            {
                                resultBoard[startPointList[index].x - 1][startPointList[index].y] = 1;
                                startPointList.Add(new Point(startPointList[index].x - 1, startPointList[index].y));
                                isSuccess = true;
                            }
                        }
                    }
                }
                if (directionList[i] == Direction.RU)
                {
                    /*  5-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].x + 1 < width)
                    {
                        /*  5-2. 움직일 곳이 맨 윗줄일 때 */
                        if (startPointList[index].x % 2 != 0 && startPointList[index].y == height - 1)
                        {
                            continue;
                        }
                        /*  5-3. 움직일 가로가 짝수 일 때   */
                        if (startPointList[index].x % 2 == 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (resultBoard[startPointList[index].x + 1][startPointList[index].y] == 0)
                            {
                                resultBoard[startPointList[index].x + 1][startPointList[index].y] = 1;
                                startPointList.Add(new Point(startPointList[index].x + 1, startPointList[index].y));
                                isSuccess = true;
                            }
                        }
                        /*  5-3. 움직일 가로가 홀수 일 때   */
                        if (startPointList[index].x % 2 != 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (resultBoard[startPointList[index].x + 1][startPointList[index].y + 1] == 0)
                            {
                                resultBoard[startPointList[index].x + 1][startPointList[index].y + 1] = 1;
                                startPointList.Add(new Point(startPointList[index].x + 1, startPointList[index].y + 1));
                                isSuccess = true;
                            }
                        }
                    }
                }
                if (directionList[i] == Direction.RD)
                {
                    /*  5-1. 움직인후 포인트가 보드 내부에 있는지 확인 */
                    if (startPointList[index].x + 1 < width)
                    {
                        /*  5-2. 움직일 곳이 맨 아래줄일 때 */
                        if (startPointList[index].x % 2 == 0 && startPointList[index].y == 0)
                        {
                            continue;
                        }
                        /*  5-3. 움직일 가로가 짝수 일 때   */
                        if (startPointList[index].x % 2 == 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (resultBoard[startPointList[index].x + 1][startPointList[index].y - 1] == 0)
                            {
                                resultBoard[startPointList[index].x + 1][startPointList[index].y - 1] = 1;
                                startPointList.Add(new Point(startPointList[index].x + 1, startPointList[index].y - 1));
                                isSuccess = true;
                            }
                        }
                        /*  5-3. 움직일 가로가 홀수 일 때   */
                        if (startPointList[index].x % 2 != 0)
                        {
                            /*  5-4. 움직일 위치의 타일이 비어있을 경우   */
                            if (resultBoard[startPointList[index].x + 1][startPointList[index].y] == 0)
                            {
                                resultBoard[startPointList[index].x + 1][startPointList[index].y] = 1;
                                startPointList.Add(new Point(startPointList[index].x + 1, startPointList[index].y));
                                isSuccess = true;
                            }
                        }
                    }
                }
                /*  6. 성공했을 경우 개수 증가(no일 경우 횟수 증가) */
                if (isSuccess)
                {
                    // Only one tile is added per round, then a new frontier tile is picked.
                    tileCount++;
                    break;
                }
            }
            /*  6. 실패했을 경우 n번 횟수 증가 */
            if (!isSuccess)
            {
                // A frontier tile with no empty neighbour is dropped, and the shape grows from the
                // others.
                startPointList.RemoveAt(index);
            }
            // Checked after every round. count is at least 1, so a one-tile range stops after the
            // first tile is added, giving a two-tile shape, because the check comes only after
            // growth.
            if (tileCount == count)
            {
                break;
            }
        }
        return resultBoard;
    }

    /// <summary>
    /// The six neighbour directions. The code compares the values only for equality, and shuffling
    /// the list randomises the order in which they are tried.
    /// </summary>
    private enum Direction
    {
        U = 0,
        D = 1,
        LU = 2,
        LD = 3,
        RU = 4,
        RD = 5,
    }
}
