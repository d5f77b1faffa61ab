using System;
using System.Collections;
using System.IO;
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
        TextWriter console = Console.Out;
        StringWriter text = new StringWriter();
        Console.SetOut(text);
        try
        {
            Program.Execute("show");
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
