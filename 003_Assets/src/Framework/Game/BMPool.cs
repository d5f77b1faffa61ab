using UnityEngine;
using PriveLio.Diagnostics;

/// <summary>
/// An object that BMPool hands out.
/// </summary>
public class BMRecycler : MonoBehaviour
{
}

public static class BMPool
{
    /// <summary>A new copy of the Resources prefab <paramref name="name"/>.</summary>
    public static T GetItem<T>(string name) where T : BMRecycler
    {
        T prefab = Resources.Load<T>(name);
        Debugger.Assert(prefab != null, "BMPool.GetItem no prefab " + name);

        T item = Object.Instantiate(prefab);
        item.name = name;
        return item;
    }
}
