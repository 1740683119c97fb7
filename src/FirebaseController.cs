using System;
using Firebase.Analytics;
using UnityEngine;

/// <summary>
/// The game's entry to Firebase: raises OnFirebaseInitializedEvent once Firebase is ready (at Start),
/// and holds the remote config values and the analytics user.
/// </summary>
public class FirebaseController : MonoBehaviour
{
    public static event Action OnFirebaseInitializedEvent;
    public static RemoteConfig remoteConfig = new RemoteConfig();
    public static Analytics analytics = new Analytics();

    [Serializable]
    public class RemoteConfig
    {
        // Coins given once after the game is updated.
        public int gameupdate_coin;
    }

    public class Analytics
    {
        public void SetUserId(string userId)
        {
            FirebaseAnalytics.SetUserId(userId);
        }
    }

    void Start()
    {
        if (OnFirebaseInitializedEvent != null)
        {
            OnFirebaseInitializedEvent();
        }
    }
}
