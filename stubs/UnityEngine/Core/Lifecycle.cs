// Stand-in for Unity's script lifecycle: Awake, OnEnable, OnDisable and OnDestroy in Unity's order
// as objects are added, activated, deactivated, enabled, disabled and destroyed.
using System;
using System.Linq;

namespace UnityEngine
{
    static class Lifecycle
    {
        internal static Component Add(GameObject go, Type type)
        {
            Component c = Create(go, type);
            if (c is MonoBehaviour b && go.activeInHierarchy)
            {
                Wake(b);
            }
            return c;
        }

        /// <summary>Adds the component (and those it requires) without waking it.</summary>
        internal static Component Create(GameObject go, Type type)
        {
            foreach (Attribute a in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in a.GetType().GetFields().Where(f => f.FieldType == typeof(Type)).Select(f => f.GetValue(a))
                    .Concat(a.GetType().GetProperties().Where(p => p.PropertyType == typeof(Type)).Select(p => p.GetValue(a))))
                {
                    if (required != null && go.Lookup(required) == null)
                    {
                        Add(go, required);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.Attach(go);
            go.components.Add(c);
            if (c is MonoBehaviour b)
            {
                Engine.behaviours.Add(b);
            }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Lifecycle(b, "Awake");
            }
            if (b.enabledFlag && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Messages.Lifecycle(b, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour b)
        {
            b.StopAllCoroutines();
            if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Messages.Lifecycle(b, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!go.destroyed && go.activeInHierarchy != was)
            {
                if (was)
                {
                    Deactivate(go);
                }
                else
                {
                    Activate(go);
                }
            }
        }

        static void Activate(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (go.activeInHierarchy && !b.destroyed)
                {
                    Wake(b);
                }
            }
            foreach (Transform t in go.transform.children.ToArray())
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Activate(t.gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                Sleep(b);
            }
            foreach (Transform t in go.transform.children.ToArray())
            {
                if (t.gameObject.activeSelfFlag)
                {
                    Deactivate(t.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour c)
        {
            if (c is MonoBehaviour b && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                if (b.enabledFlag)
                {
                    Wake(b);
                }
                else if (b.enabledCalled)
                {
                    b.enabledCalled = false;
                    Messages.Lifecycle(b, "OnDisable");
                }
            }
        }

        internal static void Remove(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Sleep(b);
                Engine.CancelInvoke(b, null);
                Engine.behaviours.Remove(b);
                if (b.awoken)
                {
                    Messages.Lifecycle(b, "OnDestroy");
                }
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        internal static void Kill(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToArray())
            {
                Kill(t.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Remove(c);
                }
            }
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            go.destroyed = true;
            Engine.objects.Remove(go);
        }
    }
}
