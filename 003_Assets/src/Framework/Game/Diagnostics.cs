using UnityEngine;

namespace PriveLio.Diagnostics
{
    /// <summary>
    /// Checks and logs of the game's own code. A failed check is logged as an error, as Unity's
    /// Debug.Assert does; the game goes on.
    /// </summary>
    public static class Debugger
    {
        public static void Assert(bool condition)
        {
            if (!condition)
                Debug.LogError("Assertion failed");
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
                Debug.LogError("Assertion failed: " + message);
        }

        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }

    /// <summary>
    /// Marks the places the game passes through, for crash reports: none are sent here.
    /// </summary>
    public static class ActionRecorder
    {
        public static void SetEntryPoint(string entryPoint)
        {
        }
    }
}
