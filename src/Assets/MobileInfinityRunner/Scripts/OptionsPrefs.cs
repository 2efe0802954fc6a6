/*
 * Stores option settings as plain PlayerPrefs ints under a shared prefix, with no checksum. Unset
 * values read as 0 for the tutorial, 1 for sound and 3 for graphics level, so a fresh install
 * starts with sound on.
 */
using UnityEngine;

public static class OptionsPrefs
{
    private const string optionsPrefix = "HammerQuest-Options-";
    private const string playedTutorialKey = "PlayedTutorial";
    public const string soundEnabledKey = "SoundEnabled";
    private static string graphicsLevelKey = "GraphicsLevel";


    public static int PlayedTutorial
    {
        get { return PlayerPrefs.GetInt(optionsPrefix + playedTutorialKey); }
        set { PlayerPrefs.SetInt(optionsPrefix + playedTutorialKey, value); }
    }

    public static int SoundEnabled
    {
        get { return PlayerPrefs.GetInt(optionsPrefix + soundEnabledKey, 1); }
        set { PlayerPrefs.SetInt(optionsPrefix + soundEnabledKey, value); }
    }

    public static int GraphicsLevel
    {
        get { return PlayerPrefs.GetInt(optionsPrefix + graphicsLevelKey, 3); }
        set { PlayerPrefs.SetInt(optionsPrefix + graphicsLevelKey, value); }
    }
}
