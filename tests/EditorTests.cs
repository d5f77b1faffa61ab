using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JsonFx.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The level editor (EditScene) from the Player: `set conditions FIELD VALUE` does what the Inspector does to
/// EditLevelConditions, `tap conditions METHOD ARGS` presses its buttons; the generator writes
/// Assets/Data/text/&lt;package&gt;_package.txt in a scratch working folder.
/// </summary>
public class EditorTests : IDisposable
{
    readonly string home = Directory.GetCurrentDirectory();
    readonly string work = Directory.CreateTempSubdirectory("bhp-editor-").FullName;

    public EditorTests()
    {
        Directory.SetCurrentDirectory(work);
        Game.Start("EditScene");
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(home);
        Directory.Delete(work, true);
    }

    #region Jobs

    [Fact]
    public void GenerateWritesThePackageAndPreviewsLevelOne()
    {
        Generate("Small", "levelCount 4", "widthMin 4", "widthMax 5", "heightMin 4", "heightMax 5", "minBlockTile 3", "blockCount 4");

        Data.Level[] levels = Package("Small");
        Assert.Equal(new[] { 0, 1, 2, 3 }, levels.Select(l => l.num));
        foreach (Data.Level l in levels)
        {
            AssertTiles(l);
            Assert.Equal(4, l.blockcount);
            Assert.InRange(l.width, 4, 5);
            Assert.InRange(l.height, 4, 5);
            Assert.All(l.level, b => Assert.InRange(b.Length, 3, 6));
        }
        Assert.Equal("Level - 1", Title);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RotatePackageFiveWideIsMade()
    {
        Generate("Turn", "isRotate true", "levelCount 20", "blockCount 5");

        Assert.Empty(Engine.Errors);
        Data.Level[] levels = Package("Turn");
        Assert.Equal(20, levels.Length);
        foreach (Data.Level l in levels)
        {
            AssertTiles(l);
            // A block to turn spans fewer than five columns and rows.
            Assert.All(l.level, b => Assert.True(b.Max(c => c % 5) - b.Min(c => c % 5) < 4 && b.Max(c => c / 5) - b.Min(c => c / 5) < 4));
        }
    }

    [Fact]
    public void FakeBlocksComeAfterTheBlocksThatTileTheBoard()
    {
        Generate("Fake", "levelCount 3", "isFake true", "fakeCount 2", "blockCount 5");

        foreach (Data.Level l in Package("Fake"))
        {
            Assert.True(l.isFake);
            Assert.Equal(l.blockcount + 2, l.level.Length);
            AssertTiles(l);
        }
    }

    [Fact]
    public void PackageIsInsertedIntoReorderedDeletedFromAndReloaded()
    {
        Generate("Edit", "levelCount 3");
        string[] made = Package("Edit").Select(Shape).ToArray();

        Game.Do("set conditions levelCount 1", "tap conditions AddGeneratorLevel 2");
        string[] added = Package("Edit").Select(Shape).ToArray();
        Assert.Equal(new[] { made[0], made[1], made[2] }, added.Where((s, i) => i != 1));
        Assert.Equal("Level - 2", Title);

        Game.Do("tap conditions ChangeLevel 1 4");
        Assert.Equal(new[] { added[3], added[1], added[2], added[0] }, Package("Edit").Select(Shape));
        Assert.Equal("Level - 1", Title);

        Game.Do("tap conditions DeleteLevel 2");
        Assert.Equal(new[] { added[3], added[2], added[0] }, Package("Edit").Select(Shape));
        Game.Do("tap conditions DeleteLevel 3");
        Assert.Equal("Level - 2", Title);
        Assert.Equal(new[] { 0, 1 }, Package("Edit").Select(l => l.num));

        Game.Start("EditScene");
        Game.Do("tap conditions LoadLevel 1", "tap EditScene LoadPackage Edit", "tap conditions LoadLevel 2", "tap conditions LoadLevel 3");
        Assert.Equal(2, Game.Find<EditLevelConditions>("conditions").levelLength);
        Assert.Equal("Level - 2", Title);
        Assert.Equal(added[2], Shape(Current));
        Game.Do("set conditions packageName Edit", "tap conditions DeleteLevel 2", "tap conditions DeleteLevel 1");
        Assert.Empty(Package("Edit"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShuffleChangesOnlyTheTrayOrder()
    {
        Generate("Tray", "levelCount 2");
        Data.Level before = Package("Tray")[1];

        Game.Do("tap conditions ShuppleIndex 2");

        Data.Level after = Package("Tray")[1];
        Assert.Equal(Shape(before), Shape(after));
        Assert.NotEqual(before.index, after.index);
        Assert.Equal(Enumerable.Range(0, after.level.Length), after.index.Select(i => (int)i).OrderBy(i => i));
        Assert.Equal("Level - 2", Title);
    }

    [Fact]
    public void CustomBoardIsDrawnWithHinderAndErasedThenTiled()
    {
        Game.Do("tap EditScene OnClickEdit");
        for (int x = 2; x <= 4; x++)
        {
            for (int y = 1; y <= 3; y++)
            {
                Paint(x, y, 0);
            }
        }
        Paint(3, 2, 2);
        Paint(4, 3, 1);
        Assert.Equal("Tile : 7", Game.Find<EditSceneHandler>("EditScene").currentTileCount.text);

        Generate("Drawn", "levelCount 2", "blockCount 2", "minBlockTile 3", "maxBlockTile 4");
        Assert.Equal("Level - 1", Title);
        Assert.Equal(Shape(Package("Drawn")[0]), Shape(Current));

        // Drawn from column 2 (even), row 1: a 3 x 3 board, (1, 1) the hinder, (2, 2) erased.
        foreach (Data.Level l in Package("Drawn"))
        {
            Assert.Equal(new[] { 3, 3 }, new[] { l.width, l.height });
            Assert.Equal(new byte[] { 4 }, l.hinder);
            AssertTiles(l, new HashSet<int> { 0, 1, 2, 3, 5, 6, 7 });
        }
        Game.Do("tap conditions LoadLevel 2");
        Assert.Equal("Level - 2", Title);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PreviewShowsSolutionAndHintAndIsSolved()
    {
        Generate("Look", "levelCount 2");
        Game.Do("tap conditions LoadLevel 2");
        List<BoxRootWidgetHandler> hints = Field<List<BoxRootWidgetHandler>>(Preview, "boxHintRootWidgets");

        Game.Do("tap EditScene Solution");
        Assert.All(hints, h => Assert.True(h.gameObject.activeSelf));
        for (int i = 0; i < hints.Count; i++)
        {
            Assert.Equal(Current.level[i].Select(c => BlockCoordinate.coordinate.IndexToPuzzle(c)), hints[i].points);
        }
        Game.Do("tap EditScene Solution");
        Assert.DoesNotContain(hints, h => h.gameObject.activeSelf);
        Game.Do("tap EditScene Hint");
        Assert.Single(hints, h => h.gameObject.activeSelf);

        Game.Do("tap EditScene Reflash");
        Game.Solve();
        Assert.All(Preview.BoardInfos, b => Assert.True(b.index >= 0));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PortingCopiesLevelsAndOverlapCheckFindsTheTwins()
    {
        Generate("From", "levelCount 3");
        Data.Level[] from = Package("From");

        Game.Do("set conditions portingPackage To", "set conditions porting From_2,From_0,From_2", "tap conditions Porting");

        Data.Level[] to = Package("To");
        Assert.Equal(new[] { from[2], from[0], from[2] }.Select(Shape), to.Select(Shape));
        Assert.Equal(new[] { 0, 1, 2 }, to.Select(l => l.num));
        Game.Do("set conditions packageName To");
        string log = Output("tap conditions OverlapCheck");
        Assert.Equal(new[] { "0 : 2", "2 : 0" }, log.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()));
    }

    [Fact]
    public void AuthorAllLevelWritesEveryLevelOfEveryPackage()
    {
        Game.Do("tap conditions AuthorAllLevel");

        Data.Package[] packages = DataContainer<Data.Root>.Data.packages;
        for (int i = 0; i < packages.Length; i++)
        {
            string folder = "Assets/Data/text/MASTER/000_NORMAL/" + i.ToString("D3") + "_" + packages[i].name.Replace("_", "");
            Assert.Equal(packages[i].levels.Length, Directory.GetFiles(folder).Length);
        }
        string last = File.ReadAllText("Assets/Data/text/MASTER/000_NORMAL/000_" + packages[0].name + "/" + packages[0].levels.Length + ".txt");
        Assert.Contains("\"key\":\"" + packages[0].levels.Last().key + "\"", last);
    }

    #endregion

    #region Rules

    [Fact]
    public void ImpossibleSizesWriteNothing()
    {
        // Four blocks of at most three tiles cannot fill 5 x 5; nor two blocks of at least four tiles a drawn board of three.
        string log = Output("set conditions packageName None", "set conditions maxBlockTile 3", "set conditions blockCount 4", "tap conditions GeneratorLevel 1");
        Game.Do("tap EditScene OnClickEdit");
        Paint(0, 0, 0);
        Paint(0, 1, 0);
        Paint(0, 2, 0);
        log += Output("set conditions blockCount 2", "tap conditions GeneratorLevel 1");

        Assert.Equal(2, log.Split("Error: Not Invalide").Length - 1);
        Assert.False(File.Exists("Assets/Data/text/None_package.txt"));
    }

    [Fact(Timeout = 60000)]
    public async Task GeneratorGivesUpWhenNoLevelCanBeMade()
    {
        // Four blocks of four tiles fit neither 5 x 3 nor 6 x 3; four single tiles on 2 x 2 always repeat a block.
        string log = await Task.Run(() => Output("set conditions packageName None", "set conditions blockCount 4",
            "set conditions widthMin 5", "set conditions widthMax 6", "set conditions heightMin 3", "set conditions heightMax 3",
            "set conditions minBlockTile 4", "set conditions maxBlockTile 4", "tap conditions GeneratorLevel 1",
            "set conditions widthMin 2", "set conditions widthMax 2", "set conditions heightMin 2", "set conditions heightMax 2",
            "set conditions minBlockTile 1", "set conditions maxBlockTile 1", "set conditions overlapBlockCount 0", "tap conditions GeneratorLevel 1"));

        Assert.Equal(2, log.Split("Error: Not Invalide").Length - 1);
        Assert.False(File.Exists("Assets/Data/text/None_package.txt"));
    }

    [Fact]
    public void NoLevelRepeatsABlockWhenNoOverlapIsAllowed()
    {
        Generate("Unique", "levelCount 10", "overlapBlockCount 0", "widthMin 4", "widthMax 4", "heightMin 4", "heightMax 4", "minBlockTile 3", "maxBlockTile 5", "blockCount 4");

        foreach (Data.Level l in Package("Unique"))
        {
            string[] offsets = l.level.Select(b => string.Join(",", b.Select(c => c - b[0]))).ToArray();
            Assert.Equal(offsets.Length, offsets.Distinct().Count());
        }
    }

    #endregion

    #region Helpers

    static void Generate(string package, params string[] fields)
    {
        Game.Do("set conditions packageName " + package);
        Game.Do(fields.Select(f => "set conditions " + f).ToArray());
        Game.Do("tap conditions GeneratorLevel 1");
    }

    static Data.Level[] Package(string name)
    {
        return JsonReader.Deserialize<Data.Level[]>(File.ReadAllText("Assets/Data/text/" + name + "_package.txt"));
    }

    static PuzzleCtrl Preview
    {
        get { return Game.Find<EditSceneHandler>("EditScene").puzzleCtrl; }
    }

    static Data.Level Current
    {
        get { return Field<Data.Level>(Preview, "currentlevel"); }
    }

    static string Title
    {
        get { return Game.Find<EditSceneHandler>("EditScene").title.text; }
    }

    static string Shape(Data.Level l)
    {
        return l.width + "x" + l.height + ":" + string.Join("|", l.level.Select(b => string.Join(",", b)));
    }

    // The cell x, y of the drawing grid, pressed with the mouse button (0 draw, 1 erase, 2 hinder).
    static void Paint(int x, int y, int button)
    {
        EditDrawCtrl draw = Game.Find<EditSceneHandler>("EditScene").editDrawCtrl;
        Vector3 p = draw.viewCamera.WorldToScreenPoint(BlockCoordinate.coordinate.PuzzleToWorld(x, y) + draw.transform.localPosition);
        Game.Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {0} {1} {2}", p.x, p.y, button));
    }

    // The first blockcount blocks cover the board's cells (all but the hinders) once each; every block is
    // hex-connected within width x height; index orders all blocks; a rotate level turns each by 0..5.
    static void AssertTiles(Data.Level l, HashSet<int> board = null)
    {
        board = board ?? Enumerable.Range(0, l.width * l.height).Except(l.hinder.Select(h => (int)h)).ToHashSet();
        int[] cells = l.level.Take(l.blockcount).SelectMany(b => b.Select(c => (int)c)).ToArray();
        Assert.Equal(cells.Length, cells.Distinct().Count());
        Assert.True(board.SetEquals(cells));
        Assert.All(l.level, b => Assert.True(b.All(c => c < l.width * l.height) && Connected(b, l.width)));
        Assert.Equal(Enumerable.Range(0, l.level.Length), l.index.Select(i => (int)i).OrderBy(i => i));
        if (l.isRotate)
        {
            Assert.True(l.rotateIndex.Length == l.level.Length && l.rotateIndex.All(r => r < 6));
        }
    }

    // Neighbours: the cells above and below, and in the columns beside the same row and the row below (even
    // columns) or above (odd columns).
    static bool Connected(byte[] block, int width)
    {
        HashSet<int> left = block.Select(c => (int)c).ToHashSet();
        Stack<int> open = new Stack<int>();
        open.Push(block[0]);
        left.Remove(block[0]);
        while (open.Count > 0)
        {
            int c = open.Pop(), x = c % width, y = c / width, side = x % 2 == 0 ? -1 : 1;
            foreach (var (nx, ny) in new[] { (x, y + 1), (x, y - 1), (x - 1, y), (x + 1, y), (x - 1, y + side), (x + 1, y + side) })
            {
                if (nx >= 0 && nx < width && left.Remove(nx + ny * width))
                {
                    open.Push(nx + ny * width);
                }
            }
        }
        return left.Count == 0;
    }

    static string Output(params string[] lines)
    {
        return Game.Log(() => Game.Do(lines));
    }

    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    #endregion
}
