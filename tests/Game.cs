using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the Player does (its build settings and commands), in this process, on a fresh engine
/// and a save folder of the test's own.
/// </summary>
public static class Game
{
    public static string Folder { get; private set; }

    /// <summary>Starts the game at scene with empty saves (or the last test's saves: a restart).</summary>
    public static void Start(string scene = "EmptyScene", bool restart = false, bool agreed = true)
    {
        Engine.Reset();
        ResetScene();
        // So is the overlay queue's: an overlay open when the last game ended held back every later one.
        OverlayQue.isOpenedOverlay = false;
        OverlayQue.ResetOverlays();
        // And the main-thread queue's: the last game's pending sync answers would go on in this one.
        ((Queue<Action>)typeof(MainThreadKeeper).GetField("__actionQueue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        // A new game is a new process: the last game's scripts no longer listen to static events (Wallet, ControlCenter...).
        foreach (Type type in typeof(Director).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral)
                {
                    f.SetValue(null, null);
                }
            }
        }
        // A run that fails fails again: the same random numbers each game.
        UnityEngine.Random.InitState(1);
        if (!restart)
        {
            Folder = Path.Combine(Path.GetTempPath(), "bhp-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }
        PlayerPrefs.UseFile(Path.Combine(Folder, "PlayerPrefs.json"));
        if (agreed)
        {
            PriveLio.Platform.IsTOSAgreed = true;
        }
        DataContainer<Data.Root>.Reload();
        Program.Start(scene);
    }

    /// <summary>Starts the game and runs it to the title screen, closing the start-up popups.</summary>
    public static void ToTitle(bool restart = false)
    {
        Start(restart: restart);
        Wait(4);
        while (Scene.IsPopupOpen())
        {
            Scene.ClosePopup(Scene.CurrentPopup().name);
            Wait(1);
        }
    }

    /// <summary>Runs the Player's commands (tap, drag, back, wait, set...).</summary>
    public static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Execute(line);
        }
    }

    public static void Wait(float seconds)
    {
        Engine.Run(seconds);
    }

    /// <summary>What the Player's show prints.</summary>
    public static string Show()
    {
        return Log(() => Program.Execute("show"));
    }

    /// <summary>What is written to the log (standard output) while run runs.</summary>
    public static string Log(Action run)
    {
        TextWriter console = Console.Out;
        StringWriter text = new StringWriter();
        Console.SetOut(text);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
        }
        return text.ToString();
    }

    public static string CurrentScene
    {
        get { return Scene.CurrentScene() != null ? Scene.CurrentScene().name : null; }
    }

    public static string CurrentPopup
    {
        get { return Scene.CurrentPopup() != null ? Scene.CurrentPopup().name : null; }
    }

    public static T Find<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        return go != null ? go.GetComponents<T>()[0] : null;
    }

    /// <summary>Plays the level of the active PuzzleCtrl (the topmost) as a player does: in rotate mode taps each piece
    /// until it has its solution's shape, then drags it from its tray spot to its place (the first count pieces).</summary>
    public static void Solve(int count = int.MaxValue)
    {
        PuzzleCtrl ctrl = UnityEngine.Object.FindObjectsOfType<PuzzleCtrl>().Last();
        Data.Level level = Field<Data.Level>(ctrl, "currentlevel");
        for (int i = 0; i < level.blockcount && i < count; i++)
        {
            BoxRootWidgetHandler root = Field<List<BoxRootWidgetHandler>>(ctrl, "boxRootWidgets")[i];
            for (int turn = 0; turn < 6 && !SameShape(root, level.level[i]); turn++)
            {
                Vector3 box = Grips(ctrl, root).First();
                Do(Drag(box, box));
                Wait(0.3f);
            }
            Do(Drag(ctrl, root, BlockCoordinate.coordinate.IndexToPuzzle(level.level[i][0])));
            Wait(0.3f);
        }
    }

    /// <summary>The Player's drag that takes the piece from its tray spot until its first box lands on cell.</summary>
    public static string Drag(PuzzleCtrl ctrl, BoxRootWidgetHandler root, Point cell)
    {
        // On a press the piece (at the drag's scale) is put with its centre over the finger, its bottom a unit above it.
        Bounds bounds = Scene.GetRenderBound(root.gameObject);
        Vector3 at = root.transform.position;
        float scale = ctrl.clickObject.transform.lossyScale.x / root.transform.lossyScale.x;
        Vector3 target = ctrl.transform.TransformPoint(BlockCoordinate.coordinate.PuzzleToWorld(cell));
        Vector3 finger = ctrl.viewCamera.WorldToScreenPoint(new Vector3(target.x + (bounds.center.x - at.x) * scale, target.y + (bounds.min.y - at.y) * scale - 1f, 0f));
        // The farthest grip, by way of a point above it when nearer than 100 pixels (in rotate mode that is a tap).
        Vector3 from = Grips(ctrl, root).OrderBy(box => -Vector2.Distance(box, finger)).First();
        return Vector2.Distance(from, finger) > 110f ? Drag(from, finger) : Drag(from, from + new Vector3(0f, 150f), finger);
    }

    // The screen points of the piece's boxes where a press takes this piece: PuzzleCtrl takes the box hit nearest
    // its centre (the first of equals), and pieces in the tray may overlap.
    static IEnumerable<Vector3> Grips(PuzzleCtrl ctrl, BoxRootWidgetHandler root)
    {
        foreach (BoxWidgetHandler box in root.boxWidgets)
        {
            Vector3 screen = ctrl.viewCamera.WorldToScreenPoint(box.transform.position);
            RaycastHit[] hits = Physics.RaycastAll(ctrl.viewCamera.ScreenPointToRay(screen), 100f).Where(hit => hit.collider.CompareTag("_box")).ToArray();
            if (hits.Aggregate((a, b) => (b.point - b.transform.position).magnitude < (a.point - a.transform.position).magnitude ? b : a).transform.parent == root.transform)
            {
                yield return screen;
            }
        }
    }

    static string Drag(params Vector3[] points)
    {
        return "drag" + string.Concat(points.Select(p => string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0:0.#} {1:0.#}", p.x, p.y)));
    }

    // The piece's boxes lie as the solution's cells do (compared in doubled rows, where odd columns sit half a cell up).
    static bool SameShape(BoxRootWidgetHandler root, byte[] cells)
    {
        Point[] solution = cells.Select(c => BlockCoordinate.coordinate.IndexToPuzzle(c)).ToArray();
        return Enumerable.Range(0, cells.Length).All(j => root.points[j].x - root.points[0].x == solution[j].x - solution[0].x
            && Row(root.points[j]) - Row(root.points[0]) == Row(solution[j]) - Row(solution[0]));
    }

    static int Row(Point p)
    {
        return p.y * 2 + (p.x & 1);
    }

    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    // Scene's own state outlives the objects that Engine.Reset destroys: start each game without it.
    static void ResetScene()
    {
        foreach (FieldInfo f in typeof(Scene).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            if (f.FieldType == typeof(bool) || f.FieldType == typeof(int))
            {
                f.SetValue(null, Activator.CreateInstance(f.FieldType));
            }
            else if (f.GetValue(null) is IEnumerable collection && collection.GetType().GetMethod("Clear") != null)
            {
                collection.GetType().GetMethod("Clear").Invoke(collection, null);
            }
        }
    }
}
