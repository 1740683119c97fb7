// Stands in for the AppsFlyer SDK (attribution): nothing is sent; calls are logged.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer
{
    public static void updateServerUninstallToken(string token)
    {
        Debug.Log("AppsFlyer uninstall token " + token);
    }

    public static void validateAndSendInAppPurchase(string publicKey, string signature, string purchaseData, string price, string currency, Dictionary<string, string> additionalParameters, MonoBehaviour gameObject)
    {
        Debug.Log("AppsFlyer validate purchase " + price + " " + currency);
    }
}
