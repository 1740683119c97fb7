using System;
using UnityEngine;

/// <summary>
/// AdMob bottom banner. No ads here: nothing in the game requests a banner, so there is none to hide and
/// isShowBannerCalled stays as set.
/// </summary>
public class AdMobController_Banner : Singleton<AdMobController_Banner>
{
    public static event Action<bool> BannerAdStatusChanged;

    public bool isShowBannerCalled;

    public void HideBanner()
    {
    }
}
