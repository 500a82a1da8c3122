// Stand-in for NGUI's Localization: the current language, and Get gives back the key (no localization file is shipped).
public static class Localization
{
    public static string language { get; set; } = "English";

    public static string Get(string key)
    {
        return key;
    }
}
