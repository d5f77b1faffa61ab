using System.Collections.Generic;
using UnityEngine;
using PriveLio.Diagnostics;

/// <summary>
/// An object drawn for a theme ("classic", "christmas", "easter"): BMTheme tells it each change.
/// </summary>
public class BMThemeBase : MonoBehaviour
{
    public string ThemeName { get; private set; }

    public void ApplyTheme(string themeName)
    {
        ThemeName = themeName;
    }
}

/// <summary>
/// The theme objects on screen; they follow each change of BMThemeHelper.ThemeName.
/// </summary>
public class BMTheme
{
    public static readonly BMTheme Instance = new BMTheme();

    readonly List<BMThemeBase> themeObjects = new List<BMThemeBase>();

    public void Register(BMThemeBase themeObject)
    {
        Debugger.Assert(themeObject != null, "BMTheme.Register themeObject != null");
        if (themeObject == null)
            return;

        if (!themeObjects.Contains(themeObject))
            themeObjects.Add(themeObject);

        themeObject.ApplyTheme(BMThemeHelper.ThemeName);
    }

    public void Unregister(BMThemeBase themeObject)
    {
        themeObjects.Remove(themeObject);
    }

    internal void Apply(string themeName)
    {
        themeObjects.RemoveAll(item => item == null);
        foreach (BMThemeBase themeObject in themeObjects)
            themeObject.ApplyTheme(themeName);
    }
}

public static class BMThemeHelper
{
    const string THEME_NAME_KEY = "THEME_NAME";

    static string themeName;

    /// <summary>The current theme; it starts as saved under THEME_NAME ("classic" at first).</summary>
    public static string ThemeName
    {
        get
        {
            if (themeName == null)
                themeName = PlayerPrefs.GetString(THEME_NAME_KEY, "classic");
            return themeName;
        }
        set
        {
            themeName = value;
            BMTheme.Instance.Apply(value);
        }
    }
}
