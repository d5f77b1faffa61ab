// Stand-in for Unity's scene and resource loading (Application.LoadLevel/LoadLevelAsync, AsyncOperation,
// Resources.Load): scenes and prefabs are not written, so each is a blank placeholder (see Placeholder);
// a ScriptableObject is a new instance holding its asset's values (Resources/<name>.json); missing art is null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Application
    {
        public static string loadedLevelName
        {
            get { return Engine.loadedLevel; }
        }

        public static void LoadLevel(string name)
        {
            Engine.pendingLevel = name;
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            Engine.pendingLevel = name;
            return Engine.pendingOperation = new AsyncOperation();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object found;
            if (!cache.TryGetValue(path, out found))
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                if (typeof(Component).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(GameObject))
                {
                    Type type = Placeholder.Resolve(name);
                    if (typeof(Component).IsAssignableFrom(typeof(T)) && (type == null || !typeof(T).IsAssignableFrom(type)))
                    {
                        type = typeof(T);
                    }
                    found = Placeholder.Build(name, type == null ? new Type[0] : new[] { type }, Engine.Hidden);
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
                {
                    found = (Object)Activator.CreateInstance(typeof(T), true);
                    found.name = name;
                    Placeholder.FillFields(found, null, null, 0);
                    // Its asset's values: the game's Resources/<name>.json, where there is one.
                    using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("Resources/" + name + ".json"))
                    {
                        if (stream != null)
                        {
                            Newtonsoft.Json.JsonConvert.PopulateObject(new System.IO.StreamReader(stream).ReadToEnd(), found);
                        }
                    }
                }
                cache[path] = found;
            }
            GameObject go = found as GameObject;
            return go != null && typeof(T) != typeof(GameObject) ? go.GetComponent<T>() : found as T;
        }
    }
}
