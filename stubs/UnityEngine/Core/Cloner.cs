// Stand-in for Unity's Object.Instantiate: a deep copy of an object tree and its components' fields,
// references into the copied tree remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Transform TransformOf(Object o)
        {
            GameObject go = o as GameObject;
            return go != null ? go.transform : o is Component c ? c.transform : null;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            Transform source = TransformOf(original);
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Transform clone = Copy(source.gameObject, Engine.Hidden, map).transform;
            foreach (var pair in map.Where(p => !(p.Key is GameObject || p.Key is Transform)).ToArray())
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            if (worldPositionStays || (object)parent == null)
            {
                clone.localPosition = source.position;
                clone.localRotation = source.rotation;
                clone.localScale = source.lossyScale;
            }
            clone.SetParent(parent, worldPositionStays);
            return map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.placeholder = source.placeholder;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component k = (Component)Activator.CreateInstance(c.GetType(), true);
                Lifecycle.Attach(copy, k);
                if (c is Behaviour b)
                {
                    ((Behaviour)k).enabledFlag = b.enabledFlag;
                }
                map[c] = k;
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        /// <summary>Scripts copy their serialized fields (as Unity does); engine parts, assets and the game's
        /// [Serializable] classes (copied too, not shared) copy all.</summary>
        static void CopyFields(object source, object copy, Dictionary<Object, Object> map, int depth = 0)
        {
            bool script = source is MonoBehaviour;
            for (Type t = source.GetType(); t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!script || f.Name.EndsWith("k__BackingField") || Placeholder.Serialized(f))
                    {
                        f.SetValue(copy, Remap(f.GetValue(source), map, depth));
                    }
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            Object copy;
            if (value is Object o)
            {
                return map.TryGetValue(o, out copy) ? copy : o;
            }
            if (value is Array a)
            {
                Array b = (Array)a.Clone();
                for (int i = 0; i < b.Length; i++)
                {
                    b.SetValue(Remap(a.GetValue(i), map, depth), i);
                }
                return b;
            }
            Type t = value == null ? null : value.GetType();
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object x in list)
                {
                    n.Add(Remap(x, map, depth));
                }
                return n;
            }
            if (t != null && t.IsClass && t.Assembly == typeof(Object).Assembly && t.IsDefined(typeof(SerializableAttribute), false) && depth < 8)
            {
                object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, c, map, depth + 1);
                return c;
            }
            return value;
        }
    }
}
