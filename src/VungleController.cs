/*
 * Holds a singleton rewarded-video ad controller: an initialised flag, app and placement ids, and
 * an AdPlacement enum naming where an ad is asked for. isAdAvailable returns false for every
 * placement.
 */
using UnityEngine;
using Facebook.Unity;

public class VungleController : Singleton<VungleController>
{

    bool isVungleInitialized;

    string AppID = "YOUR_VUNGLE_APP_ID";
    string VunglePlacementID = "REWARDED_VIDEO_AD-5885251";

    /// <summary>
    /// FreeCoins is 1, so LifeScreen is 2, BoostScreen 3 and Other 4; no member is 0.
    /// </summary>
    public enum AdPlacement { FreeCoins = 1, LifeScreen, BoostScreen, Other };

    private void OnEnable()
    {

        VunglePlacementID = "REWARDED_VIDEO_AD-5885251";
    }


    private void OnDisable()
    {
    }

    /// <summary>
    /// RequestVideo is scheduled by name 5 seconds later, so renaming it breaks this Invoke
    /// silently.
    /// </summary>
    void Vungle_onInitializeEvent()
    {
        isVungleInitialized = true;		

        Invoke("RequestVideo", 5.0f);
    }


    private void Vungle_onAdStartedEvent(string placementID)
    {
    }

    private void Vungle_adPlayableEvent(string placementID, bool adPlayable)
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {


    }

    public void InitVungle()
    {
    }

    void RequestVideo()
    {
    }

    public void ShowRewardedVideo(AdPlacement adFrom)
    {
    }

    public bool isAdAvailable(AdPlacement adFrom)
    {
        return false;
    }
}
