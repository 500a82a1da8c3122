using UnityEngine;

/// <summary>
/// The game's key/value store over PlayerPrefs. Arrays are kept as '|'-joined text, so a key
/// written with SetIntArray reads back with GetString as that text.
/// </summary>
public static class DB
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key, "");
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static int[] GetIntArray(string key)
    {
        return Util.StringToIntArray(GetString(key));
    }

    /// <summary>
    /// Always length values: the stored ones first, defaultValue for the rest.
    /// </summary>
    public static int[] GetIntArray(string key, int defaultValue, int length)
    {
        int[] stored = GetIntArray(key);
        int[] values = new int[length];
        for (int i = 0; i < length; i++)
        {
            values[i] = i < stored.Length ? stored[i] : defaultValue;
        }
        return values;
    }

    public static void SetIntArray(string key, int[] values)
    {
        SetString(key, Util.IntArrayToString(values));
    }

    public static string[] GetStringArray(string key)
    {
        string text = GetString(key);
        return text.Length == 0 ? new string[0] : text.Split('|');
    }

    public static void SetStringArray(string key, string[] values)
    {
        SetString(key, string.Join("|", values));
    }
}
