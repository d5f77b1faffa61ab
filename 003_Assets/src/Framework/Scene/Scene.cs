using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using UnityEngine;

/// <summary>
/// The game's screens. A scene, popup or overlay named N is the prefab N (Resources.Load), instantiated once,
/// its root named N and holding its handler (IGameScene, IPopupWnd or IUIOverlay); it is deactivated when left
/// or closed and activated again when shown again.
/// </summary>
public static class Scene
{
    class Popup
    {
        public string name;
        public object param;
        public Action<object> onClose;
        public GameObject root;
    }

    #region Attributes

    public static string TransitionName = "HexagonSpotlight";
    public static float SceneChangeTime = 1.0f;

    static readonly Dictionary<string, GameObject> scenes = new Dictionary<string, GameObject>();
    static readonly Dictionary<string, GameObject> windows = new Dictionary<string, GameObject>();
    static readonly List<Popup> popups = new List<Popup>();
    static readonly Queue<Popup> queue = new Queue<Popup>();
    static GameObject current;
    static GameObject lockIndicator;
    static GameObject escapeListener;
    static bool locked;
    static bool escapeEnabled;
    static int changing;

    #endregion

    #region Scenes

    /// <summary>Leaves the current scene for the scene name; over SceneChangeTime seconds when there is one to leave.</summary>
    public static void ChangeTo(string name, object param = null)
    {
        if (SceneChangeTime <= 0f || current == null)
        {
            Switch(name, param);
        }
        else
        {
            TaskManager.StartCoroutine(CoChange(name, param, SceneChangeTime));
        }
    }

    public static GameObject CurrentScene()
    {
        return current;
    }

    /// <summary>Destroys the scenes kept behind the current one.</summary>
    public static void ClearHistory()
    {
        foreach (string name in new List<string>(scenes.Keys))
        {
            if (scenes[name] != current)
            {
                UnityEngine.Object.Destroy(scenes[name]);
                scenes.Remove(name);
            }
        }
    }

    static IEnumerator CoChange(string name, object param, float time)
    {
        Transition transition = TransitionName == "HexagonSpotlight" ? new HexagonSpotlightTransition() : new Transition();
        changing++;
        try
        {
            yield return transition.CoTransitionOut(time / 2f);
            Switch(name, param);
            yield return transition.CoTransitionIn(time / 2f);
        }
        finally
        {
            changing--;
        }
    }

    static void Switch(string name, object param)
    {
        if (current != null)
        {
            IGameScene old = current.GetComponent<IGameScene>();
            if (old != null)
            {
                old.OnLeaveScene();
            }
            current.SetActive(false);
        }

        current = Load(scenes, name);
        IGameScene scene = current.GetComponent<IGameScene>();
        Debugger.Assert(scene != null, "Scene.ChangeTo : no IGameScene in " + name);
        if (scene != null)
        {
            scene.DoDataExchange();
            scene.OnEnterScene(param);
        }
    }

    static GameObject Load(Dictionary<string, GameObject> loaded, string name)
    {
        GameObject root;
        if (!loaded.TryGetValue(name, out root) || root == null)
        {
            root = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name));
            root.name = name;
            loaded[name] = root;
        }
        root.SetActive(true);
        return root;
    }

    #endregion

    #region Popups

    /// <summary>Opens the popup name over the others; onClose gets the result that ClosePopup passes.</summary>
    public static void ShowPopup(string name, object param = null, Action<object> onClose = null)
    {
        Open(new Popup { name = name, param = param, onClose = onClose });
    }

    /// <summary>Opens the popup name when no popup is open and those queued before it have closed.</summary>
    public static void QueuePopup(string name, object param = null, Action<object> onClose = null)
    {
        Popup popup = new Popup { name = name, param = param, onClose = onClose };
        if (IsPopupOpen() || queue.Count > 0)
        {
            queue.Enqueue(popup);
        }
        else
        {
            Open(popup);
        }
    }

    public static void ClosePopup(string name, object result = null)
    {
        Popup popup = OpenPopups.FindLast(p => p.name == name);
        if (popup == null)
        {
            return;
        }

        IPopupWnd wnd = popup.root.GetComponent<IPopupWnd>();
        if (wnd != null)
        {
            wnd.OnLeavePopup();
        }
        popups.Remove(popup);
        popup.root.SetActive(false);

        if (popup.onClose != null)
        {
            popup.onClose(result);
        }
        if (!IsPopupOpen() && queue.Count > 0)
        {
            Open(queue.Dequeue());
        }
    }

    public static bool IsPopupOpen(string name = null)
    {
        return OpenPopups.Exists(p => name == null || p.name == name);
    }

    /// <summary>The root of the top popup, or null.</summary>
    public static GameObject CurrentPopup()
    {
        return OpenPopups.Count > 0 ? popups[popups.Count - 1].root : null;
    }

    static List<Popup> OpenPopups
    {
        get
        {
            popups.RemoveAll(p => p.root == null);
            return popups;
        }
    }

    static void Open(Popup popup)
    {
        if (IsPopupOpen(popup.name))
        {
            Debugger.Log("Scene.ShowPopup : " + popup.name + " is open already");
            return;
        }

        popup.root = Load(windows, popup.name);
        popups.Add(popup);

        IPopupWnd wnd = popup.root.GetComponent<IPopupWnd>();
        Debugger.Assert(wnd != null, "Scene.ShowPopup : no IPopupWnd in " + popup.name);
        if (wnd != null)
        {
            wnd.DoDataExchange();
            wnd.OnEnterPopup(popup.param);
        }
    }

    #endregion

    #region Overlays

    public static void ShowOverlay(string name, object param)
    {
        IUIOverlay overlay = Load(windows, name).GetComponent<IUIOverlay>();
        Debugger.Assert(overlay != null, "Scene.ShowOverlay : no IUIOverlay in " + name);
        if (overlay != null)
        {
            overlay.DoDataExchange();
            overlay.OnEnterUIOveray(param);
        }
    }

    public static void CloseOverlay(string name)
    {
        GameObject root;
        if (windows.TryGetValue(name, out root) && root != null && root.activeSelf)
        {
            IUIOverlay overlay = root.GetComponent<IUIOverlay>();
            if (overlay != null)
            {
                overlay.OnLeaveUIOveray();
            }
            root.SetActive(false);
        }
    }

    #endregion

    #region Lock

    /// <summary>Blocks input, showing the text (a loading indicator) until Unlock.</summary>
    public static void Lock(string text = null)
    {
        locked = true;
        if (lockIndicator == null)
        {
            lockIndicator = new GameObject("SceneLock");
            lockIndicator.AddComponent<tk2dTextMesh>();
            UnityEngine.Object.DontDestroyOnLoad(lockIndicator);
        }
        tk2dTextMesh mesh = lockIndicator.GetComponent<tk2dTextMesh>();
        mesh.text = text ?? string.Empty;
        mesh.Commit();
        lockIndicator.SetActive(true);
    }

    public static void Unlock()
    {
        locked = false;
        if (lockIndicator != null)
        {
            lockIndicator.SetActive(false);
        }
    }

    /// <summary>Locked, or changing scenes.</summary>
    public static bool IsLocked
    {
        get { return locked || changing > 0; }
    }

    #endregion

    #region Messages

    /// <summary>The back key sends OnEscape to the top popup, or else to the current scene.</summary>
    public static bool EnableAndroidEscapeEvent
    {
        set
        {
            escapeEnabled = value;
            if (value && escapeListener == null)
            {
                escapeListener = new GameObject("AndroidEscapeEvent");
                escapeListener.AddComponent<EscapeListener>();
                UnityEngine.Object.DontDestroyOnLoad(escapeListener);
            }
        }
    }

    /// <summary>Sends the message to the open popups and the current scene that hold a T.</summary>
    public static void SendMessage<T>(string method) where T : Component
    {
        List<GameObject> roots = OpenPopups.ConvertAll(p => p.root);
        roots.Add(current);
        foreach (GameObject root in roots)
        {
            if (root != null && root.GetComponents<T>().Length > 0)
            {
                root.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    class EscapeListener : MonoBehaviour
    {
        void Update()
        {
            if (escapeEnabled && !IsLocked && Input.GetKeyDown(KeyCode.Escape))
            {
                GameObject target = IsPopupOpen() ? CurrentPopup() : current;
                if (target != null)
                {
                    target.SendMessage("OnEscape", null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    #endregion

    #region Geometry

    /// <summary>The root of the scene or popup that holds go.</summary>
    public static GameObject FindSceneRoot(GameObject go)
    {
        Transform t = go.transform;
        while (t.parent != null)
        {
            t = t.parent;
        }
        return t.gameObject;
    }

    /// <summary>The world bounds of go's active renderers (an empty box at its position if none).</summary>
    public static Bounds GetRenderBound(GameObject go)
    {
        Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
        bool first = true;
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
        {
            if (!r.enabled)
            {
                continue;
            }
            if (first)
            {
                bounds = r.bounds;
                first = false;
            }
            else
            {
                bounds.Encapsulate(r.bounds);
            }
        }
        return bounds;
    }

    #endregion
}
