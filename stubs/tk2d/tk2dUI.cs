// Stand-in for 2D Toolkit's camera and UI (tk2dCamera, tk2dCameraAnchor, tk2dUIItem, tk2dUIScrollableArea,
// tk2dUITweenItem): they hold the values the game sets; a tap reaches the game by SendMessage.
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    // The screen's extents in world units, centred on the camera.
    public Rect ScreenExtents
    {
        get
        {
            Camera cam = GetComponent<Camera>();
            float h = 2f * (cam != null ? cam : Camera.main).orthographicSize, w = h * Screen.width / Screen.height;
            return new Rect(-w / 2f, -h / 2f, w, h);
        }
    }
}

public class tk2dCameraAnchor : MonoBehaviour
{
}

public class tk2dUIItem : MonoBehaviour
{
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnUpUIItem;
}

public class tk2dUITweenItem : MonoBehaviour
{
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    float value;

    // The scroll position, 0 (start) to 1 (end).
    public float Value
    {
        get { return value; }
        set { this.value = Math.Clamp(value, 0f, 1f); }
    }

    public float ContentLength { get; set; }
    public float VisibleAreaLength { get; set; }
}
