using System;
using UnityEngine;

/// <summary>The mouse (the touch) as events, read from Input each frame: down, drag while held, up.</summary>
public class InputManager : SingletonMonoBehaviour<InputManager>
{
    static Action<Vector3> down, drag, up;

    public static event Action<Vector3> onMouseDown
    {
        add { Listen(); down += value; }
        remove { down -= value; }
    }

    public static event Action<Vector3> onMouseDrag
    {
        add { Listen(); drag += value; }
        remove { drag -= value; }
    }

    public static event Action<Vector3> onMouseUp
    {
        add { Listen(); up += value; }
        remove { up -= value; }
    }

    // The events come from the instance's Update: make it on the first listener.
    static void Listen()
    {
        _ = Instance;
    }

    void Update()
    {
        Vector3 position = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            down?.Invoke(position);
        }
        else if (Input.GetMouseButton(0))
        {
            drag?.Invoke(position);
        }

        if (Input.GetMouseButtonUp(0))
        {
            up?.Invoke(position);
        }
    }
}
