// Stand-in for PriveLio's NativeInterface (the Android side of the app): the bundle version is the app's
// version, the phone's locale is this machine's (.NET's current culture, from LANG), and quitting quits the app.
using System.Globalization;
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
            return CultureInfo.CurrentCulture.Name;
        }

        public static void ApplicationQuit()
        {
            Application.Quit();
        }
    }
}
