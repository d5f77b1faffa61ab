// Stand-in for Unity's scene and prefab files, which are not written: a scene or prefab named N is a
// GameObject named N holding the game's MonoBehaviour N or N + "Handler", whose serialized fields get
// blank values before Awake: references a blank placeholder each (DESIGN.md, "The engine stand-in").
// What the code later asks of a placeholder that the blank lacks (Transform.Find, GetComponent) is added.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Placeholder
    {
        const int MaxDepth = 4;
        static Dictionary<string, Type> scripts;

        /// <summary>The MonoBehaviour type with this simple name, from the loaded assemblies.</summary>
        internal static Type Find(string name)
        {
            if (scripts == null)
            {
                scripts = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (Type t in types.Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
                    {
                        if (!scripts.ContainsKey(t.Name))
                        {
                            scripts[t.Name] = t;
                        }
                    }
                }
            }
            Type found;
            return scripts.TryGetValue(name, out found) ? found : null;
        }

        /// <summary>The script a scene or prefab named N holds: PrefabContents[N], N or N + "Handler".</summary>
        internal static Type Resolve(string name)
        {
            string type;
            return Engine.PrefabContents.TryGetValue(name, out type) ? Find(type) : Find(name) ?? Find(name + "Handler");
        }

        /// <summary>A placeholder named name holding the scripts, filled, then put under parent (Awake runs if that is active).</summary>
        internal static GameObject Build(string name, IEnumerable<Type> types, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.placeholder = true;
            go.transform.SetParent(Engine.Hidden, false);
            foreach (Component c in types.Select(t => go.Lookup(t) ?? Lifecycle.Create(go, t)).ToArray())
            {
                Fill(c, new List<Component>());
            }
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>The component of this type that a placeholder lacks, added and filled before its Awake.</summary>
        internal static Component Complete(GameObject go, Type type)
        {
            if (!Fillable(type) || type == typeof(GameObject) || type == typeof(Transform))
            {
                return null;
            }
            Component c = Lifecycle.Create(go, type.IsAbstract ? typeof(BoxCollider) : type);
            Fill(c, new List<Component>());
            if (c is MonoBehaviour b && go.activeInHierarchy)
            {
                Lifecycle.Wake(b);
            }
            return c;
        }

        internal static bool Serialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool Fillable(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)
                && (!t.IsAbstract || t.IsAssignableFrom(typeof(BoxCollider)));
        }

        static void Fill(Component c, List<Component> chain)
        {
            if (!(c is MonoBehaviour) || chain.Count >= MaxDepth || chain.Any(a => a.GetType() == c.GetType()))
            {
                return;
            }
            chain.Add(c);
            FillFields(c, c, chain, 0);
            chain.Remove(c);
        }

        /// <summary>Gives target's empty serialized fields Unity's blank values; references hang on host (if any).</summary>
        internal static void FillFields(object target, Component host, List<Component> chain, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()).Where(f => !f.IsDefined(typeof(HideInInspector), false)))
            {
                object value = f.GetValue(target);
                Type element = Element(f.FieldType);
                if (value == null)
                {
                    f.SetValue(target, Blank(f, target.GetType(), element, host, chain, depth));
                }
                else if (element != null && Fillable(element) && host != null)
                {
                    IList list = (IList)value;
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i] = list[i] ?? Make(host, element, f.Name + "[" + i + "]", false, chain);
                    }
                }
            }
        }

        static Type Element(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        /// <summary>A string is "", a list of references has a placeholder (or art: null) for each place the code
        /// indexes (ArrayLengths), other lists are empty, a [Serializable] class is a new blank one.</summary>
        static object Blank(FieldInfo f, Type owner, Type element, Component host, List<Component> chain, int depth)
        {
            Type t = f.FieldType;
            if (t == typeof(string))
            {
                return "";
            }
            string[] contents;
            if (t.IsArray && host != null && Engine.ArrayContents.TryGetValue(owner.Name + "." + f.Name, out contents))
            {
                Array array = Array.CreateInstance(element, contents.Length);
                for (int i = 0; i < contents.Length; i++)
                {
                    string[] part = contents[i].Split(':');
                    array.SetValue(Make(host, Find(part[1]), part[0], false, chain), i);
                }
                return array;
            }
            if (element != null)
            {
                int n = 0;
                if (typeof(Object).IsAssignableFrom(element) && !Engine.ArrayLengths.TryGetValue(owner.Name + "." + f.Name, out n)
                    && !Engine.ArrayLengths.TryGetValue(f.DeclaringType.Name + "." + f.Name, out n))
                {
                    n = Engine.DefaultArrayLength;
                }
                IList list = t.IsArray ? Array.CreateInstance(element, n) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < n; i++)
                {
                    object o = Fillable(element) && host != null ? Make(host, element, f.Name + "[" + i + "]", false, chain) : null;
                    if (t.IsArray)
                    {
                        list[i] = o;
                    }
                    else
                    {
                        list.Add(o);
                    }
                }
                return list;
            }
            if (Fillable(t))
            {
                object made = host == null ? null : Make(host, t, f.Name, true, chain);
                string key = f.DeclaringType.Name + "." + f.Name;
                if (made is GameObject go && Engine.InactiveBlanks.Contains(key))
                {
                    go.SetActive(false);
                }
                Vector3 position;
                if (made != null && Engine.BlankPositions.TryGetValue(key, out position))
                {
                    ((made as GameObject) ?? ((Component)made).gameObject).transform.localPosition = position;
                }
                return made;
            }
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && depth < MaxDepth && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(t);
                FillFields(o, host, chain, depth + 1);
                return o;
            }
            return null;
        }

        /// <summary>A blank for a field: a script (or a Camera) that the chain of owners or the placeholder's root already has
        /// (not the host itself) is referred to; a Collider sits on the host itself; anything else is a new child
        /// named after the field (a script of a type being filled already stays blank).</summary>
        static object Make(Component host, Type type, string name, bool single, List<Component> chain)
        {
            if (type.IsAbstract)
            {
                type = typeof(BoxCollider);
            }
            Component owner = !typeof(MonoBehaviour).IsAssignableFrom(type) ? null
                : chain.LastOrDefault(a => a != host && type.IsInstanceOfType(a)) ?? chain[0].gameObject.Lookup(type);
            if (owner != null && owner != host)
            {
                return owner;
            }
            if (type == typeof(Camera))
            {
                // The scene's one camera: the one the placeholder has, else a new one on its root (not on a moving part).
                Component[] cameras = chain[0].gameObject.GetComponentsInChildren(typeof(Camera), true);
                if (cameras.Length > 0)
                {
                    return cameras[0];
                }
                host = chain[0];
            }
            if (single && typeof(Collider).IsAssignableFrom(type))
            {
                return host.gameObject.Lookup(type) ?? Lifecycle.Create(host.gameObject, type);
            }
            GameObject go = new GameObject(name);
            go.placeholder = true;
            go.transform.SetParent(Engine.Hidden, false);
            object made = go;
            if (type != typeof(GameObject))
            {
                Component c = go.Lookup(type) ?? Lifecycle.Create(go, type);
                Fill(c, chain);
                made = c;
            }
            if (go.Lookup(typeof(Camera)) != null)
            {
                // A camera stands where a new scene's camera does: 10 units in front of the board.
                go.transform.localPosition = new Vector3(0f, 0f, -10f);
            }
            go.transform.SetParent(host.transform, false);
            return made;
        }
    }
}
