// Stand-in for the Adjust purchase SDK's ADJPUtils: JSON keys and readers of a verification answer.
using System;

namespace com.adjust.sdk.purchase
{
    public static class ADJPUtils
    {
        public const string KeyMessage = "message";
        public const string KeyStatusCode = "statusCode";
        public const string KeyVerificationState = "verificationState";

        // The key's value as text, or null when the key is missing.
        public static string GetJsonString(JSONNode node, string key)
        {
            JSONNode value = node[key];
            return value == null ? null : value.Value;
        }

        public static ADJPVerificationState? StringToVerificationState(string state)
        {
            ADJPVerificationState result;
            if (Enum.TryParse(state, out result))
            {
                return result;
            }
            return null;
        }
    }
}
