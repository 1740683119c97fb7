/*
 * Writes purchase and currency-spending events to the Unity console, each as one line of
 * name=value pairs built by string concatenation.
 */
using UnityEngine;

public class LogEventsManager : Singleton<LogEventsManager>
{
    public void Log_IAP(string basePrice, string currency, string localizedPrice)
    {
        Debug.Log("Event IAP base_price=" + basePrice + " currency=" + currency + " price=" + localizedPrice);
    }

    public void Log_Spent_currancy(VirtualItem item, VirtualCurrency currency, int amount)
    {
        Debug.Log("Event Spent_currency item=" + item + " currency=" + currency + " amount=" + amount);
    }
}
