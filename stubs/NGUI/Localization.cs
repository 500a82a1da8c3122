// Stand-in for NGUI's Localization: the current language, and Get gives a key's text in that language from the "Localization" text asset (a KEY column, then one column per language); a key or language that it lacks gives back the key.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    static string[] s_Languages;
    static Dictionary<string, string[]> s_Texts;

    public static string language { get; set; } = "English";

    public static string Get(string key)
    {
        if (s_Texts == null)
        {
            Load();
        }
        int column = Array.IndexOf(s_Languages, language);
        return column > 0 && s_Texts.TryGetValue(key, out string[] texts) && column < texts.Length ? texts[column] : key;
    }

    static void Load()
    {
        s_Texts = new Dictionary<string, string[]>();
        string[] lines = Resources.Load<TextAsset>("Localization").text.Split('\n');
        s_Languages = lines[0].TrimEnd('\r').Split(',');
        for (int i = 1; i < lines.Length; i++)
        {
            string[] columns = lines[i].TrimEnd('\r').Split(',');
            s_Texts[columns[0]] = columns;
        }
    }
}
