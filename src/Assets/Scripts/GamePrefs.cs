/*
 * Keeps the registered player's Guid through PlayerPrefsWithChecksum and the player's name in
 * plain PlayerPrefs, both under a shared prefix. RegisterPlayer writes both together, and
 * ResetPlayer deletes both together.
 */
using System;
using UnityEngine;

public static class GamePrefs
{
    private const string gamePrefix = "HammerQuest-Game-";
    private const string playerGuidKey = "PlayerGuid";
    private const string playerNameKey = "PlayerName";

    /// <summary>
    /// Returns true only when both keys exist, so a half-registered player counts as none.
    /// </summary>
    public static bool HasPlayer
    {
        get
        {
            return PlayerPrefs.HasKey(gamePrefix + playerGuidKey) && PlayerPrefs.HasKey(gamePrefix + playerNameKey);
        }
    }

    /// <summary>
    /// Reads as Guid.Empty when unset; the setter is private, so RegisterPlayer is the only writer.
    /// </summary>
    public static Guid PlayerGuid
    {
        get
        {
            var strGuid = PlayerPrefsWithChecksum.GetString(gamePrefix + playerGuidKey, Guid.Empty.ToString());
            return new Guid(strGuid);

        }
        private set
        {
            PlayerPrefsWithChecksum.SetString(gamePrefix + playerGuidKey, value.ToString());
        }
    }

    /// <summary>
    /// Read without a default, so an unset name falls back to PlayerPrefs' own default.
    /// </summary>
    public static string PlayerName 
    {
        get
        {
            return PlayerPrefs.GetString(gamePrefix + playerNameKey);
        }
        private set
        {
            PlayerPrefs.SetString(gamePrefix + playerNameKey, value);
        }
    }

    public static void RegisterPlayer(Guid id, string name)
    {
        PlayerGuid = id;
        PlayerName = name;
    }

    public static void ResetPlayer()
    {
        PlayerPrefs.DeleteKey(gamePrefix + playerGuidKey);
        PlayerPrefs.DeleteKey(gamePrefix + playerNameKey);
    }
}
