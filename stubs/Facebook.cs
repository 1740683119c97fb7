// Stands in for the Facebook Unity SDK (Facebook.Unity), a sign-in service: never logged in here.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void Init()
        {
            IsInitialized = true;
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            UnityEngine.Debug.Log("FB purchase event " + logPurchase + " " + currency);
        }
    }
}
