// Stand-in for SimpleJSON inside the Adjust purchase SDK: JSON.Parse and JSONNode over Json.NET.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.adjust.sdk.purchase
{
    public static class JSON
    {
        // Null when the text is not JSON.
        public static JSONNode Parse(string json)
        {
            try
            {
                return new JSONNode(JToken.Parse(json));
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }
    }

    public class JSONNode
    {
        private readonly JToken m_token;

        public JSONNode(JToken token)
        {
            m_token = token;
        }

        // The member under the key, or null when there is none.
        public JSONNode this[string key]
        {
            get
            {
                JObject obj = m_token as JObject;
                JToken value = obj == null ? null : obj[key];
                return value == null ? null : new JSONNode(value);
            }
        }

        public string Value
        {
            get
            {
                JValue value = m_token as JValue;
                return value == null ? m_token.ToString() : System.Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
