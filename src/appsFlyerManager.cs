/*
 * Sends purchase data to AppsFlyer for receipt validation with the Google public key, unless
 * EnableAppsflyer is off; the first instance to wake becomes the shared one.
 */
using UnityEngine;

public class appsFlyerManager : MonoBehaviour
{
    public static appsFlyerManager instance;
    public bool EnableAppsflyer = true;
    public string googlePublicKey = string.Empty;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void TrackInAppPurchaseValidateEvent(string json, string signature, string price, string currency)
    {
        if (EnableAppsflyer)
        {
            AppsFlyer.validateAndSendInAppPurchase(googlePublicKey, signature, json, price, currency, null, this);
        }
    }
}
