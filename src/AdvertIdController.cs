/*
 * On Awake it requests the advertising identifier; AdvertisingId stays null until the callback
 * stores the reply.
 */
using UnityEngine;

public class AdvertIdController : Singleton<AdvertIdController>
{
    public string AdvertisingId;

    void Awake()
    {
        Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
        {
            AdvertisingId = advertisingId;
        });
    }
}
