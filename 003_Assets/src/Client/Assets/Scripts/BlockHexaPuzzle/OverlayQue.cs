/*
 * Keeps a queue of named overlays and shows them one at a time. Add appends an entry, and Process
 * shows the head entry only when the queue is available, nothing is open and the queue is not
 * empty. CloseOverlay then removes the head and notifies listeners.
 */
using System.Collections.Generic;
using UnityEngine;

public static class OverlayQue
{
    class OverlayIInfo
    {
        public string name;
        public object param;

        public OverlayIInfo(string _name, object _param)
        {
            name = _name;
            param = _param;
        }
    }

    /// <summary>
    /// Set by Process when it shows the head entry and cleared by CloseOverlay. While it is true,
    /// Process shows nothing.
    /// </summary>
    public static bool isOpenedOverlay = false;

    private static List<OverlayIInfo> overlayInfos = new List<OverlayIInfo>();

    /// <summary>
    /// While false, Process returns at once, and queued entries wait.
    /// </summary>
    public static bool available = true;

    public static void ResetOverlays()
    {
        // Replaces the queue but leaves isOpenedOverlay unchanged.
        overlayInfos = new List<OverlayIInfo>();
    }

    public static event System.Action<bool, string> onOverlayAction;

    public static void Add(string overlayName, object param = null)
    {
        FacebookSync.RequestMessage(SYNC_KIND.SYNC_LOAD_QUESTALL);
        FacebookSync.RequestMessage(SYNC_KIND.SYNC_SAVE_QUESTALL);

        overlayInfos.Add(new OverlayIInfo(overlayName, param));
    }
    
    public static void CloseOverlay(string overlayName)
    {
        // Removes the head entry whatever overlayName is, so closes must follow queue order. An
        // empty queue throws ArgumentOutOfRangeException.
        overlayInfos.RemoveAt(0);
        isOpenedOverlay = false;
        Scene.CloseOverlay(overlayName);

        if (onOverlayAction != null)
            onOverlayAction(false, overlayName);
    }

    public static void Process()
    {
        if (!available)
            return;

        if (isOpenedOverlay)
            return;

        if (overlayInfos.Count <= 0)
            return;

        if (onOverlayAction != null)
            onOverlayAction(true, overlayInfos[0].name);

        Scene.ShowOverlay(overlayInfos[0].name, overlayInfos[0].param);

        isOpenedOverlay = true;
    }
}
