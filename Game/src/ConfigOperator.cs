using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One config text asset: "key=value" lines (Read, then Get*Value) or a JSON object (ReadAs).
/// Lines starting with "//" and blank lines are skipped.
/// </summary>
public class ConfigOperator
{
    private string m_fileName;
    private Dictionary<string, string> m_values = new Dictionary<string, string>();

    public ConfigOperator(string fileName)
    {
        m_fileName = fileName;
    }

    public void Read()
    {
        m_values.Clear();
        foreach (string rawLine in ResourceManager.Singleton.LoadTextFile(m_fileName).Split('\n'))
        {
            string line = rawLine.Trim();
            int eq = line.IndexOf('=');
            if (line.Length == 0 || line.StartsWith("//") || eq < 0)
            {
                continue;
            }
            m_values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
    }

    /// <summary>
    /// "" when the key is missing.
    /// </summary>
    public string GetStringValue(string key)
    {
        string value;
        return m_values.TryGetValue(key, out value) ? value : "";
    }

    public int GetIntValue(string key)
    {
        return int.Parse(GetStringValue(key));
    }

    public float GetFloatValue(string key)
    {
        return float.Parse(GetStringValue(key), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The asset's JSON as a T; null when the asset is missing or not readable as T.
    /// </summary>
    public T ReadAs<T>() where T : class
    {
        try
        {
            return JsonConvert.DeserializeObject<T>(ResourceManager.Singleton.LoadTextFile(m_fileName));
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Writes text to &lt;persistentDataPath&gt;/&lt;fileName&gt;.json (Resources are read-only).
    /// </summary>
    public void Save(string text)
    {
        string path = Path.Combine(Application.persistentDataPath, m_fileName + ".json");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }
}
