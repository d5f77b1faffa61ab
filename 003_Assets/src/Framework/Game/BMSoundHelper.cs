using UnityEngine;

/// <summary>
/// Sound effects and background music. There is no sound device: it keeps what plays, and whether music
/// and effects are on (saved in PlayerPrefs).
/// </summary>
public static class BMSoundHelper
{
    const string BGM_KEY = "BMSound.BGM";
    const string SFX_KEY = "BMSound.SFX";

    static string wantedBGM;

    /// <summary>The music playing now, or null.</summary>
    public static string CurrentBGM { get; private set; }

    public static bool EnableBGM
    {
        get { return PlayerPrefs.GetInt(BGM_KEY, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(BGM_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            CurrentBGM = value ? wantedBGM : null;
        }
    }

    public static bool EnableSFX
    {
        get { return PlayerPrefs.GetInt(SFX_KEY, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(SFX_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static void Play(string name, bool loop = false, float volume = 1f)
    {
    }

    public static void PlayBGM(string name)
    {
        wantedBGM = name;
        CurrentBGM = EnableBGM ? name : null;
    }

    public static void StopBGM()
    {
        wantedBGM = null;
        CurrentBGM = null;
    }
}
