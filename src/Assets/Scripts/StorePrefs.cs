/*
 * Tracks the coin balance through PlayerPrefsWithChecksum; every public method goes through the
 * private Coins property.
 */
using UnityEngine;

public static class StorePrefs
{
    private const string storePrefix = "HammerQuest-Store-";
    private static string coins = "Coins";
    private static string coinsKey = "Coins";

    /// <summary>
    /// Zero or negative amounts are ignored, so a negative value cannot subtract coins through this
    /// method.
    /// </summary>
    public static void AddCoins(int amount)
    {
        if (amount > 0)
        {
            Coins += amount;
        }
    }

    /// <summary>
    /// Also ignores amounts below 1; other amounts are subtracted as given.
    /// </summary>
    public static void RemoveCoins(int amount)
    {
        if (amount > 0)
        {
            Coins -= amount;
        }
    }

    public static int GetCoins()
    {
        return Coins;
    }

    public static void ResetCoins()
    {
        Coins = 0;
    }

    private static int Coins
    {
        get 
        {
            return PlayerPrefsWithChecksum.GetInt(storePrefix + coinsKey);
        }
        set 
        {
            PlayerPrefsWithChecksum.SetInt(storePrefix + coinsKey, value);
        }
    }
}
