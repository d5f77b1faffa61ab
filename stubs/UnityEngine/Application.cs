// Stand-in for Unity's UnityEngine.Application (device side; the scene members are in Core/), SystemInfo,
// Handheld and GUI: an Android phone on the network; links opened are only recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork,
    }

    public static partial class Application
    {
        public static string version => "1.0.5";
        public static string companyName => "PriveLio";
        public static int targetFrameRate { get; set; } = -1;
        // Settable so that a test can take the device off the network.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The folder of the PlayerPrefs file.
        public static string persistentDataPath => Path.GetDirectoryName(PlayerPrefs.FilePath);
        // The last address the game asked to open (nothing is opened).
        public static string lastOpenedURL { get; internal set; }

        // Set by Quit, which also sends OnApplicationQuit once; the Player ends the session on it.
        public static bool isQuitRequested { get; internal set; }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
        }

        public static void Quit()
        {
            if (isQuitRequested)
            {
                return;
            }
            isQuitRequested = true;
            foreach (GameObject go in new HashSet<GameObject>(Object.FindObjectsOfType<MonoBehaviour>().Select(b => b.gameObject)))
            {
                go.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(
            System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public static class Handheld
    {
        public static void StartActivityIndicator()
        {
        }

        public static void StopActivityIndicator()
        {
        }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text)
        {
        }
    }
}
