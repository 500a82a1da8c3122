// Stand-in for the Facebook-style social sign-in SDK: no one is signed in unless a test names the account.
using System;
using UnityEngine;

namespace StandIn.Social
{
    public static class SocialSignIn
    {
        // Test hook: the social account id the next sign-in succeeds as; null refuses the sign-in.
        public static string TestAccountId;

        public static void LogIn(Action<string> onResult)
        {
            Debug.Log("Social: sign-in " + (TestAccountId ?? "refused"));
            onResult(TestAccountId);
        }
    }
}
