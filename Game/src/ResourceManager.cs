using UnityEngine;

/// <summary>
/// Loads text assets from Resources.
/// </summary>
public class ResourceManager
{
    public static ResourceManager Singleton { get; } = new ResourceManager();

    /// <summary>
    /// The text of the asset at name, "" when there is none.
    /// </summary>
    public string LoadTextFile(string name)
    {
        TextAsset asset = Resources.Load<TextAsset>(name);
        return asset == null ? "" : asset.text;
    }
}
