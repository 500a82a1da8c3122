/*
 * Adds Has to JObject, true when the object holds the key.
 */
using Newtonsoft.Json.Linq;

public static class JObjectExtend
{
    public static bool Has(this JObject data, string key)
    {
        return data.ContainsKey(key);
    }
}
