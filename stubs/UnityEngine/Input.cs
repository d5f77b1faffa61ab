// Stand-in for Unity's UnityEngine.Input: mouse, touch and keys set from outside (the Player, tests).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // A change made between frames shows during the next frame (Engine.Frame + 1): Down, Up, a pressed key, a move.
    public static class Input
    {
        static bool mouse;
        static int button;
        static int downFrame = -1, upFrame = -1, moveFrame = -1;
        static readonly Dictionary<KeyCode, int> keyFrames = new Dictionary<KeyCode, int>();

        public static bool multiTouchEnabled { get; set; }
        public static Vector3 mousePosition { get; private set; }

        // The mouse at a screen point, its button (0, also seen as one touch; 1 right, 2 middle) pressed or not.
        public static void SetMouse(Vector3 position, bool down, int button = 0)
        {
            int next = Engine.Frame + 1;
            if (position != mousePosition)
            {
                moveFrame = next;
            }
            if (down != mouse)
            {
                if (down)
                {
                    downFrame = next;
                    Input.button = button;
                }
                else
                {
                    upFrame = next;
                }
            }
            mousePosition = position;
            mouse = down;
        }

        // A key pressed and released in the next frame (e.g. KeyCode.Escape, the Android back key).
        public static void PressKey(KeyCode key)
        {
            keyFrames[key] = Engine.Frame + 1;
        }

        // Engine.Reset starts the frame count anew: no key or button from the last game is pending.
        internal static void Reset()
        {
            keyFrames.Clear();
            mouse = false;
            downFrame = upFrame = moveFrame = -1;
        }

        public static bool GetMouseButton(int button) => button == Input.button && (mouse || downFrame == Engine.Frame);
        public static bool GetMouseButtonDown(int button) => button == Input.button && downFrame == Engine.Frame;
        public static bool GetMouseButtonUp(int button) => button == Input.button && upFrame == Engine.Frame;
        public static bool GetKeyDown(KeyCode key) => keyFrames.TryGetValue(key, out int f) && f == Engine.Frame;
        public static bool GetKey(KeyCode key) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 ? GetMouseButton(key - KeyCode.Mouse0) : GetKeyDown(key);

        public static int touchCount => GetMouseButton(0) || GetMouseButtonUp(0) ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (index >= touchCount)
                throw new System.ArgumentException("Index out of bounds.");
            TouchPhase phase = GetMouseButtonDown(0) ? TouchPhase.Began : GetMouseButtonUp(0) ? TouchPhase.Ended
                : moveFrame == Engine.Frame ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { position = mousePosition, phase = phase };
        }
    }
}
