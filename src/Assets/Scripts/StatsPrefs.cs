/*
 * Persists lifetime stats and an upload flag through PlayerPrefsWithChecksum under a shared
 * prefix. Setters overwrite the stored value every time, so callers must add to TotalDistance or
 * TotalChests and compare against Highscore themselves.
 */
using UnityEngine;

public static class StatsPrefs
{
    private const string statsPrefix = "HammerQuest-Stats-";
    private static string totalDistanceKey = "TotalDistance";
    private static string highscoreKey = "Highscore";
    private static string chestAmountKey = "ChestAmount";
    private static string hasPendingUploadKey = "HasPendingUpload";

    /// <summary>
    /// Read with no explicit default, so an unset value comes from PlayerPrefsWithChecksum's own
    /// default.
    /// </summary>
    public static int TotalDistance
    {
        get
        {
            return (int)PlayerPrefsWithChecksum.GetInt(statsPrefix + totalDistanceKey);
        }
        set
        {
            PlayerPrefsWithChecksum.SetInt(statsPrefix + totalDistanceKey, value);
        }
    }

    /// <summary>
    /// This is a plain overwrite: assigning a lower score replaces a higher one.
    /// </summary>
    public static int Highscore
    {
        get
        {
            return PlayerPrefsWithChecksum.GetInt(statsPrefix + highscoreKey);
        }
        set
        {
            PlayerPrefsWithChecksum.SetInt(statsPrefix + highscoreKey, value);
        }
    }

    public static int TotalChests
    {
        get
        {
            return PlayerPrefsWithChecksum.GetInt(statsPrefix + chestAmountKey);
        }
        set
        {
            PlayerPrefsWithChecksum.SetInt(statsPrefix + chestAmountKey, value);
        }
    }

    /// <summary>
    /// Stored as 1 or 0, and any other stored value reads as false.
    /// </summary>
    public static bool HasPendingUpload
    {
        get
        {
            return PlayerPrefsWithChecksum.GetInt(statsPrefix + hasPendingUploadKey, 0) == 1;
        }
        set
        {
            PlayerPrefsWithChecksum.SetInt(statsPrefix + hasPendingUploadKey, (value) ? 1 : 0);
        }
    }
}
