// Stand-in for PriveLio's NativeInterface (the Android side of the app): the bundle version is the app's
// version, the phone is set to US English, and quitting quits the app.
using UnityEngine;

namespace PriveLio
{
    public static class NativeInterface
    {
        public static string GetBundleVersion()
        {
            return Application.version;
        }

        public static string GetCurrentLocaleID()
        {
            return "en-US";
        }

        public static void ApplicationQuit()
        {
            Application.Quit();
        }
    }
}
