// Stand-in for Unity's messaging: script methods found by name (private too), as Unity calls
// Awake/Start/Update..., SendMessage, Invoke and StartCoroutine(string).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Messages
    {
        static readonly Dictionary<Tuple<Type, string>, MethodInfo[]> cache = new Dictionary<Tuple<Type, string>, MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            var key = Tuple.Create(type, name);
            MethodInfo[] found;
            if (!cache.TryGetValue(key, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
                }
                cache[key] = found = list.ToArray();
            }
            return found;
        }

        internal static bool Has(MonoBehaviour b, string name)
        {
            return Methods(b.GetType(), name).Length > 0;
        }

        /// <summary>Calls b's method by name with the value (if any); returns what it returns. Script exceptions go to Engine.Errors.</summary>
        internal static object Call(MonoBehaviour b, string name, object value, bool hasValue)
        {
            MethodInfo[] methods = Methods(b.GetType(), name);
            MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == (hasValue ? 1 : 0) && (!hasValue || value == null
                || x.GetParameters()[0].ParameterType.IsInstanceOfType(value))) ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null)
            {
                if (methods.Length > 0)
                {
                    Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name);
                }
                return null;
            }
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (Exception e)
            {
                Engine.Report(e);
                return null;
            }
        }

        internal static void Lifecycle(MonoBehaviour b, string name)
        {
            if (Has(b, name) && Call(b, name, null, false) is IEnumerator routine)
            {
                Coroutine.Start(b, routine, null);
            }
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (Has(b, name))
                    {
                        received = true;
                        Call(b, name, value, hasValue);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }
    }
}
