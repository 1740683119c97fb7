/*
 * Numbers each launch from a PlayerPrefs counter and exposes that number through
 * currentSessionInfo.
 */
using UnityEngine;

public class SessionManager : Singleton<SessionManager>
{
    public SessionInfo currentSessionInfo;

    void Awake()
    {
        // One session per launch, counted across launches.
        currentSessionInfo = new SessionInfo();
        // The first launch reads 0 and stores 1.
        currentSessionInfo.currentSessionCount = PlayerPrefs.GetInt("SessionCount", 0) + 1;
        PlayerPrefs.SetInt("SessionCount", currentSessionInfo.currentSessionCount);
    }
}
