using System;
using UnityEngine;

/// <summary>
/// The daily attendance reward and its reminder alarm.
/// </summary>
public static class BlockAlarm
{
    /// <summary>Whether a reminder of tomorrow's reward is set.</summary>
    public static bool IsRegistered { get; private set; }

    /// <summary>
    /// True once per new day: until the attendance popup has paid today's reward (it saves the day it
    /// paid as REWARD_TIME).
    /// </summary>
    public static bool IsValidDailyReward()
    {
        DateTime last;
        string time = PlayerPrefs.GetString("REWARD_TIME", "NONE");
        if (time.Equals("NONE") || !DateTime.TryParse(time, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out last))
            return true;

        return DateTime.Now.Date > last.Date;
    }

    /// <summary>Sets the reminder, if the player has notices on (the setting's switch).</summary>
    public static void RegisterAlarm()
    {
        IsRegistered = DataContainer<Data.Root>.Data.options.record.notice;
    }

    public static void AllUnRegister()
    {
        IsRegistered = false;
    }
}
