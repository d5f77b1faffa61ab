using UnityEngine;

public static class Widget
{
    /// <summary>A new widget T from its prefab: T's name without "Handler" (LevelWidgetHandler: LevelWidget).</summary>
    public static T Create<T>() where T : Component
    {
        string name = typeof(T).Name;
        if (name.EndsWith("Handler"))
        {
            name = name.Substring(0, name.Length - "Handler".Length);
        }

        T widget = Object.Instantiate(Resources.Load<T>(name));
        widget.gameObject.name = name;
        return widget;
    }
}
