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
        #region Build settings
        // What the engine scenes hold, as the build settings and scene files would.
        Engine.SceneContents["Loading"] = new[] { "LoadingHandler" };
        Engine.SceneContents["play"] = new[] { "Director", "LevelSetRoot" };
        Engine.SceneContents["EditScene"] = new[] { "EditSceneHandler" };
        // The prefab "DataSyncNoticePopup" holds DataSyncConnectPopupHandler (it checks for that name).
        Engine.PrefabContents["DataSyncNoticePopup"] = "DataSyncConnectPopupHandler";
        #endregion

        Application.LoadLevel(scene);
        Engine.Step();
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
                Drag(new Vector3(Number(words[1]), Number(words[2])), new Vector3(Number(words[3]), Number(words[4])));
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
            .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1));
        if (target == null)
        {
            Console.WriteLine("no method " + method + " on " + name);
            return;
        }
        if (arg == null)
        {
            go.SendMessage(method);
        }
        else
        {
            go.SendMessage(method, Convert(arg, target.GetParameters()[0].ParameterType));
        }
        Engine.Step();
    }

    static void Drag(Vector3 from, Vector3 to)
    {
        Input.SetMouse(from, true);
        Engine.Step();
        for (int i = 1; i <= 10; i++)
        {
            Input.SetMouse(from + (to - from) * (i / 10f), true);
            Engine.Step();
        }
        Input.SetMouse(to, false);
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
        Camera cam = Camera.main;
        foreach (GameObject root in Engine.Roots.Where(r => r.activeInHierarchy))
        {
            Console.WriteLine("[" + root.name + "] " + string.Join(", ", root.GetComponents<MonoBehaviour>()
                .SelectMany(b => b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.Name.StartsWith("OnClick") || m.Name.StartsWith("HandleOnClick") || m.Name == "OnEscape")
                .Select(m => m.Name).Distinct()));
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
        if (go.GetComponents<Collider>().Length > 0)
        {
            parts.Add("collider");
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
