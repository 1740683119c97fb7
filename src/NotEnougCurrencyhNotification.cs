using UnityEngine;

/// <summary>
/// The short notice on the gameplay screen after a background purchase (isFromPurchase) or when
/// coins (isFromCoins) or tickets run short; it closes itself after two seconds.
/// </summary>
public class NotEnougCurrencyhNotification : MonoBehaviour
{
    public bool isFromPurchase;
    public bool isFromCoins;

    void Start()
    {
        Invoke("Close", 2f);
    }

    void Close()
    {
        Destroy(gameObject);
    }
}
