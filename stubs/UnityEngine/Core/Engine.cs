// Stand-in for Unity's player loop: the frame loop that runs the scripts (Start, Update, Invoke,
// coroutines, end of frame, Destroy, scene loads) on a simulated clock of 60 frames a second.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        public static int Frame { get; private set; }
        public static double Clock { get; private set; }

        /// <summary>Engine scene name → the MonoBehaviour type names its root holds (as build settings would).</summary>
        public static readonly Dictionary<string, string[]> SceneContents = new Dictionary<string, string[]>();

        /// <summary>Prefab name → the MonoBehaviour type name it holds, where that is not N or N + "Handler".</summary>
        public static readonly Dictionary<string, string> PrefabContents = new Dictionary<string, string>();

        /// <summary>"Type.field" → the length of a placeholder array or list (default DefaultArrayLength).</summary>
        public static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int>();
        public static int DefaultArrayLength = 4;

        /// <summary>"Type.field" → what a prefab puts in an array of scripts of an abstract type: "object name:script" each.</summary>
        public static readonly Dictionary<string, string[]> ArrayContents = new Dictionary<string, string[]>();

        /// <summary>"Type.field" of GameObject blanks that the prefab saves inactive.</summary>
        public static readonly HashSet<string> InactiveBlanks = new HashSet<string>();

        /// <summary>"Type.field" of blanks → the local position the prefab saves (else the origin).</summary>
        public static readonly Dictionary<string, Vector3> BlankPositions = new Dictionary<string, Vector3>();

        /// <summary>Exceptions thrown by scripts that the engine called (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Tuple<MonoBehaviour, string, double>> invokes = new List<Tuple<MonoBehaviour, string, double>>();
        static readonly List<Object> doomed = new List<Object>();
        internal static GameObject hidden;
        internal static string loadedLevel, pendingLevel;
        internal static AsyncOperation pendingOperation;

        /// <summary>The live root objects of the loaded scenes (prefabs held by Resources excluded).</summary>
        public static GameObject[] Roots
        {
            get { return objects.Where(o => (object)o.transform.parent == null && (object)o != hidden).ToArray(); }
        }

        #region Frame loop
        public static void Step()
        {
            Frame++;
            Clock += 1.0 / 60;
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started && b.enabledCalled && !b.destroyed)
                {
                    b.started = true;
                    Messages.Lifecycle(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && b.enabledCalled && !b.destroyed)
                {
                    Messages.Lifecycle(b, "Update");
                }
            }
            foreach (var call in invokes.Where(i => i.Item3 <= Clock + 1e-6).ToArray())
            {
                invokes.Remove(call);
                if (!call.Item1.destroyed)
                {
                    Messages.Call(call.Item1, call.Item2, null, false);
                }
            }
            RunRoutines(false);
            RunRoutines(true);
            DestroyDoomed();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadLevel(level);
                if (pendingOperation != null)
                {
                    pendingOperation.isDone = true;
                    pendingOperation = null;
                }
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.Where(r => r.Ready(endOfFrame)).ToArray())
            {
                if (c.Ready(endOfFrame))
                {
                    c.Advance();
                }
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60f); i > 0; i--)
            {
                Step();
            }
        }

        public static void Reset()
        {
            // What scripts make while they are destroyed (a singleton's Instance asked for in OnDisable) goes too.
            for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
            {
                foreach (GameObject o in objects.Where(o => (object)o.transform.parent == null).ToArray())
                {
                    DestroyNow(o);
                }
            }
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            invokes.Clear();
            doomed.Clear();
            Resources.cache.Clear();
            hidden = null;
            loadedLevel = pendingLevel = null;
            pendingOperation = null;
            Frame = 0;
            Clock = 0;
            Errors.Clear();
            Application.isQuitRequested = false;
            Application.lastOpenedURL = null;
            Input.Reset();
        }

        internal static void Report(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }
        #endregion

        #region Objects
        internal static void Register(GameObject o)
        {
            objects.Add(o);
        }

        internal static bool IsHidden(GameObject o)
        {
            return (object)o == hidden;
        }

        internal static Transform Hidden
        {
            get
            {
                if (hidden == null)
                {
                    hidden = new GameObject("Resources");
                    hidden.activeSelfFlag = false;
                }
                return hidden.transform;
            }
        }

        internal static void Schedule(MonoBehaviour b, string method, float delay)
        {
            invokes.Add(Tuple.Create(b, method, Clock + delay));
        }

        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            invokes.RemoveAll(i => i.Item1 == (object)b && (method == null || i.Item2 == method));
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !doomed.Contains(obj))
            {
                doomed.Add(obj);
            }
        }

        static void DestroyDoomed()
        {
            while (doomed.Count > 0)
            {
                Object o = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    Lifecycle.Deactivate(go);
                }
                Lifecycle.Kill(go);
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                Lifecycle.Remove(c);
            }
            else if (!(obj is Component))
            {
                obj.destroyed = true;
            }
        }
        #endregion

        #region Scenes
        internal static void LoadLevel(string name)
        {
            foreach (GameObject o in Roots.Where(o => !o.keepOnLoad))
            {
                DestroyNow(o);
            }
            loadedLevel = name;
            string[] types;
            if (!SceneContents.TryGetValue(name, out types))
            {
                Type t = Placeholder.Resolve(name);
                types = t == null ? new string[0] : new[] { t.Name };
            }
            foreach (string missing in types.Where(t => Placeholder.Find(t) == null))
            {
                Debug.LogError("Scene " + name + ": no script named " + missing);
            }
            Placeholder.Build(name, types.Select(Placeholder.Find).Where(t => t != null), null);
        }
        #endregion
    }
}
