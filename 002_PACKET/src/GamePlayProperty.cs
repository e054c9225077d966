using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Play constants and player-pref helpers.
/// </summary>
public static class GamePlayProperty
{
    // Seats in a nest party (the local player and up to three allies).
    public const int MaxNestAllyNumber = 4;

    // Placement offsets from the gate point for party members after the leader (party position 1
    // uses index 0) and for remote characters in arrival order.
    public static readonly Vector3[] spawnCharacterPos = new Vector3[]
    {
        new Vector3(-1.5f, 0f, -1.5f),
        new Vector3(1.5f, 0f, -1.5f),
        new Vector3(0f, 0f, -3f),
        new Vector3(-3f, 0f, -3f),
        new Vector3(3f, 0f, -3f),
        new Vector3(-1.5f, 0f, -4.5f),
        new Vector3(1.5f, 0f, -4.5f),
        new Vector3(0f, 0f, -6f),
    };

    // Radius factor when two monsters meet: they may overlap a little.
    public static float interMonster = 0.7f;

    // Degrees a moving unit slides around another unit it runs into.
    public static float grazeRate = 15f;

    private const string PREF_VERSION_KEY = "PrefVersion";
    private const int PREF_VERSION = 1;
    private const string SECURE_PREFIX = "secure_";

    /// <summary>
    /// Prefs saved by an older layout are cleared (keeping the account keys, see
    /// TitleModeController.ClearPrevPlayerPref); a first start only records the current version.
    /// </summary>
    public static void LoadPrefVersion()
    {
        int saved = PlayerPrefs.GetInt(PREF_VERSION_KEY, 0);
        if (saved == PREF_VERSION)
            return;

        if (saved != 0)
            TitleModeController.ClearPrevPlayerPref();
        SavePrefVersion();
    }

    public static void SavePrefVersion()
    {
        PlayerPrefs.SetInt(PREF_VERSION_KEY, PREF_VERSION);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stores the value under its own key, encoded so that it is not kept as plain text.
    /// </summary>
    public static void SecureSavePlayerPrefString(string key, string value)
    {
        string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? string.Empty));
        PlayerPrefs.SetString(SECURE_PREFIX + key, encoded);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A key never saved (or not readable) gives an empty string.
    /// </summary>
    public static string SecureLoadPlayerPrefString(string key)
    {
        string encoded = PlayerPrefs.GetString(SECURE_PREFIX + key, string.Empty);
        if (string.IsNullOrEmpty(encoded))
            return string.Empty;

        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
        }
        catch (FormatException)
        {
            return string.Empty;
        }
    }
}
