// Stand-in for the analytics and crash reporting SDKs (DWATT, Playtomic, AppsFlyer, UberLogger's UberDebug,
// Fabric Crashlytics): nothing is sent or recorded.
namespace PriveLio.Analytics
{
}

public static class DWATTHelper
{
    public static string Prefix { get; set; }

    public static void logEvent(string eventName, params object[] values)
    {
    }

    public static void startStageEvent(string stageName)
    {
    }

    public static void endStageEvent(bool success, int score, float value)
    {
    }
}

public static class DWATTLight
{
    public static void logEvent(string eventName, params object[] values)
    {
    }
}

public static class Playtomic
{
    public static void Initialize(string publicKey, string privateKey, string apiUrl)
    {
    }
}

public static class AppsFlyer
{
    public static void updateServerUninstallToken(string token)
    {
    }
}

public static class UberDebug
{
    public static void Log(string message, params object[] values)
    {
    }

    public static void LogChannel(string channel, string message, params object[] values)
    {
    }
}

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Crash()
        {
        }
    }
}
