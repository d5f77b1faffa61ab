// The start: stands in for the Unity player. It loads the first scene, runs frames on the simulated
// clock and takes a player's commands, one a line, from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "MakeData")
        {
            MakeData.Run(args.Length > 1 ? args[1] : "003_Assets/Data/Root.bytes");
            return 0;
        }
        Start(args.Length > 0 ? args[0] : "EmptyScene");
        string line;
        while (!Application.isQuitRequested && (line = Console.ReadLine()) != null && Execute(line))
        {
        }
        return 0;
    }

    /// <summary>Loads the first scene (or the one named, as pressing Play in the editor does) and runs its first frame.</summary>
    public static void Start(string scene)
    {
        BuildSettings();
        if (scene == "EmptyScene" || Engine.SceneContents.ContainsKey(scene))
        {
            Application.LoadLevel(scene);
        }
        else
        {
            // A game scene (e.g. EditScene, holding EditSceneHandler) opened and played: the framework enters it.
            // The working folder stands for the editor's project folder, where the editor's package files are.
            System.IO.Directory.CreateDirectory("Assets/Data/text");
            Scene.ChangeTo(scene);
        }
        Engine.Step();
    }

    public static void BuildSettings()
    {
        #region Build settings
        // What the engine scenes hold, as the build settings and scene files would.
        Engine.SceneContents["Loading"] = new[] { "LoadingHandler" };
        Engine.SceneContents["play"] = new[] { "Director", "LevelSetRoot" };
        // The prefab "DataSyncNoticePopup" holds DataSyncConnectPopupHandler (it checks for that name).
        Engine.PrefabContents["DataSyncNoticePopup"] = "DataSyncConnectPopupHandler";
        // The daily puzzle popup's five buttons (Daily1..4, time attack), the clear popup's three boxes, the ten gauge bars.
        foreach (string f in new[] { "dailys", "icons", "clearbgs", "descs", "clearTexts", "shines", "lockedIcons" })
        {
            Engine.ArrayLengths["DailyPuzzlePopupHandler." + f] = 5;
        }
        foreach (string f in new[] { "items", "boxs", "hints", "hintcounts", "particleRoots" })
        {
            Engine.ArrayLengths["DailyClearPopupHandler." + f] = 3;
        }
        Engine.ArrayLengths["PlaySceneHandler.sprGaugeForegroundArray"] = 10;
        // The attendance popup's seven days.
        Engine.ArrayLengths["AttendPopupHandler.daily"] = 7;
        // The board's click curtain is saved inactive (no code ever hides it).
        Engine.InactiveBlanks.Add("PuzzleCtrl.curtain");
        // The tray's top and bottom (the limits of a turned piece): its six rows around initPoint's (0, 2.78).
        Engine.BlankPositions["PuzzleCtrl.topPosition"] = new Vector3(0f, 5.7f, 0f);
        Engine.BlankPositions["PuzzleCtrl.bottomPosition"] = new Vector3(0f, -0.14f, 0f);
        // The theme popup's three buttons, each named after its theme (OnClickThemes takes the button's name).
        Engine.ArrayContents["ThemePopupHandler.themes"] = new[] { "classic:BaseTheme", "easter:EasterTheme", "christmas:XmasTheme" };
        #endregion
    }

    /// <summary>Runs one typed command; false for quit.</summary>
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        try
        {
            return Run(words);
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
            return true;
        }
    }

    static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Engine.Run(Number(words[1]));
                break;
            case "tap":
                Tap(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                break;
            case "drag":
                Drag(words.Skip(1).Select(Number).ToArray());
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                Engine.Step();
                break;
            case "set":
                Set(words[1], words[2], string.Join(" ", words.Skip(3)));
                break;
            case "show":
                Show();
                break;
            case "push":
                // A push message from the maker's server: push ITEM AMOUNT TEXT (shown at the next visit of the title).
                PriveLio.ControlCenter.Deliver(new PriveLio.ControlCenter.Msg { title = "Gift", item = words[1], amount = words[2], desc = string.Join(" ", words.Skip(3)) });
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    #region Commands
    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name) ?? GameObject.Find(name + "(Clone)");
        if (go == null)
        {
            Console.WriteLine("no active object named " + name);
        }
        return go;
    }

    // What a tk2dUIItem delivers: SendMessage(method) to the object.
    static void Tap(string name, string method, string arg)
    {
        GameObject go = Find(name);
        if (go == null)
        {
            return;
        }
        MethodInfo target = go.GetComponents<MonoBehaviour>()
            .SelectMany(b => b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .OrderBy(m => m.GetParameters().Length)
            .FirstOrDefault(m => m.Name == method && (m.GetParameters().Length == (arg == null ? 0 : 1) || arg == null && Sender(m) != null
                || arg != null && m.GetParameters().Length > 1 && m.GetParameters().Length == arg.Split(' ').Length));
        if (target == null)
        {
            Console.WriteLine("no method " + method + " on " + name);
            return;
        }
        if (arg == null && target.GetParameters().Length == 1)
        {
            // A tk2dUIItem sends itself: the tapped object's component of the parameter's type.
            go.SendMessage(method, go.GetComponent(Sender(target)));
        }
        else if (arg == null)
        {
            go.SendMessage(method);
        }
        else if (target.GetParameters().Length > 1)
        {
            // An inspector button with several arguments (EditLevelConditions.ChangeLevel 1 3) calls the method itself.
            string[] args = arg.Split(' ');
            try
            {
                target.Invoke(go.GetComponent(target.DeclaringType), target.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
            }
            catch (TargetInvocationException e)
            {
                Engine.Errors.Add(e.InnerException);
                Console.Error.WriteLine(e.InnerException);
            }
        }
        else if (Sender(target) != null)
        {
            // A button of the object sends its own component: the child named ARG.
            Transform button = go.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == arg);
            if (button == null)
            {
                Console.WriteLine("no object named " + arg + " in " + name);
                return;
            }
            go.SendMessage(method, button.gameObject.GetComponent(Sender(target)));
        }
        else
        {
            go.SendMessage(method, Convert(arg, target.GetParameters()[0].ParameterType));
        }
        Engine.Step();
    }

    static Type Sender(MethodInfo m)
    {
        ParameterInfo[] p = m.GetParameters();
        return p.Length == 1 && typeof(Component).IsAssignableFrom(p[0].ParameterType) ? p[0].ParameterType : null;
    }

    // X1 Y1 [X Y ...] X2 Y2 [BUTTON]: pressed at the first point, moved in steps through the others, released at the last,
    // with the mouse button (0 left, 1 right, 2 middle: EditDrawCtrl draws, erases, puts a hinder).
    static void Drag(float[] numbers)
    {
        int button = numbers.Length % 2 == 1 ? (int)numbers[numbers.Length - 1] : 0;
        Vector3 at = new Vector3(numbers[0], numbers[1]);
        Input.SetMouse(at, true, button);
        Engine.Step();
        for (int p = 2; p + 1 < numbers.Length; p += 2)
        {
            Vector3 from = at, to = new Vector3(numbers[p], numbers[p + 1]);
            for (int i = 1; i <= 10; i++)
            {
                at = from + (to - from) * (i / 10f);
                Input.SetMouse(at, true, button);
                Engine.Step();
            }
        }
        Input.SetMouse(at, false, button);
        Engine.Step();
    }

    // What Unity's Inspector does to a serialized field.
    static void Set(string name, string field, string value)
    {
        GameObject go = Find(name);
        if (go == null)
        {
            return;
        }
        foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
        {
            FieldInfo f = b.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                f.SetValue(b, Convert(value, f.FieldType));
                return;
            }
        }
        Console.WriteLine("no field " + field + " on " + name);
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum)
        {
            return Enum.Parse(type, text, true);
        }
        if (type == typeof(string) || type == typeof(object))
        {
            return text;
        }
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // The screen in words.
    static void Show()
    {
        GameObject scene = Scene.CurrentScene();
        GameObject popup = Scene.CurrentPopup();
        Console.WriteLine("scene: " + (scene != null ? scene.name : "-") + "   popup: " + (popup != null ? popup.name : "-")
            + "   time: " + Time.time.ToString("0.0", CultureInfo.InvariantCulture));
        Console.WriteLine("music: " + (BMSoundHelper.CurrentBGM ?? "-") + "   last link opened: " + (Application.lastOpenedURL ?? "-"));
        Camera cam = Camera.main;
        foreach (GameObject root in Engine.Roots.Where(r => r.activeInHierarchy))
        {
            Console.WriteLine("[" + root.name + "] " + string.Join(", ", root.GetComponents<MonoBehaviour>()
                .SelectMany(b => b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.Name.StartsWith("OnClick") || m.Name.StartsWith("HandleOnClick") || m.Name.StartsWith("OnClose") || m.Name.StartsWith("Goto") || m.Name == "OnEscape")
                .Select(m => m.Name).Distinct()));
            // The buttons, badges and locks that the root's script shows (its GameObject fields that are active).
            string[] shown = root.GetComponents<MonoBehaviour>().SelectMany(b => b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => f.FieldType == typeof(GameObject) && f.GetValue(b) is GameObject go && go != null && go.activeInHierarchy && go.transform.parent == root.transform)
                .Select(f => f.Name)).ToArray();
            if (shown.Length > 0)
            {
                Console.WriteLine("  shows: " + string.Join(", ", shown));
            }
            foreach (Transform t in root.GetComponentsInChildren<Transform>())
            {
                string what = Describe(t.gameObject);
                if (what != null)
                {
                    Vector3 p = cam != null ? cam.WorldToScreenPoint(t.position) : t.position;
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} {1} at ({2:0}, {3:0})", Path(t, root.transform), what, p.x, p.y));
                }
            }
        }
    }

    static string Describe(GameObject go)
    {
        var parts = new List<string>();
        tk2dTextMesh text = go.GetComponents<tk2dTextMesh>().FirstOrDefault();
        if (text != null && !string.IsNullOrEmpty(text.text))
        {
            parts.Add("text \"" + text.text.Replace("\n", " ") + "\"");
        }
        tk2dBaseSprite sprite = go.GetComponents<tk2dBaseSprite>().FirstOrDefault();
        if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
        {
            parts.Add("sprite " + sprite.spriteName);
        }
        UnityEngine.UI.Text label = go.GetComponents<UnityEngine.UI.Text>().FirstOrDefault();
        if (label != null && !string.IsNullOrEmpty(label.text))
        {
            parts.Add("text \"" + label.text + "\"");
        }
        UnityEngine.UI.Toggle toggle = go.GetComponents<UnityEngine.UI.Toggle>().FirstOrDefault();
        if (toggle != null)
        {
            parts.Add("toggle " + (toggle.isOn ? "on" : "off"));
        }
        if (go.GetComponents<Collider>().Any(c => !(c is BoxCollider box) || box.size != Vector3.zero))
        {
            parts.Add("collider");
        }
        // A board cell's art is missing: it is named.
        if (go.GetComponents<BoardWidgetHandler>().Length + go.GetComponents<HinderWidgetHandler>().Length > 0)
        {
            parts.Add("cell");
        }
        return parts.Count > 0 ? string.Join(", ", parts) : null;
    }

    static string Path(Transform t, Transform root)
    {
        string path = t.name;
        while (t.parent != null && t.parent != root)
        {
            t = t.parent;
            path = t.name + "/" + path;
        }
        return path;
    }
    #endregion
}
