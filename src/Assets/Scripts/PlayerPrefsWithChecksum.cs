/*
 * Saves ints and strings to PlayerPrefs together with a second entry under the key plus
 * "-Checksum", computed from key and value. A read gives the stored value only while that entry
 * still matches; otherwise it gives the caller's default. Ints are kept as decimal text.
 */
using UnityEngine;

public static class PlayerPrefsWithChecksum
{
    private const string checksumSuffix = "-Checksum";

    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    public static int GetInt(string key, int defaultValue)
    {
        int value;
        // Going through GetString means a missing, mismatched or non-numeric entry all end in
        // defaultValue.
        return int.TryParse(GetString(key, null), out value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString());
    }

    public static string GetString(string key, string defaultValue)
    {
        string value = PlayerPrefs.GetString(key, null);
        if (value == null || PlayerPrefs.GetString(key + checksumSuffix, null) != Checksum(key, value))
        {
            return defaultValue;
        }
        return value;
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.SetString(key + checksumSuffix, Checksum(key, value));
    }

    private static string Checksum(string key, string value)
    {
        return (key + value).GenerateMD5Hash(Singleton<SecurityManager>.Instance.PlayerPrefsSecureKey);
    }
}
