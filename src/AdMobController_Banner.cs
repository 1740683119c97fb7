using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// AdMob bottom banner. No ads here: nothing in the game requests a banner, so bannerView stays null and
/// isShowBannerCalled stays as set.
/// </summary>
public class AdMobController_Banner : Singleton<AdMobController_Banner>
{
    public static event Action<bool> BannerAdStatusChanged;

    public bool isShowBannerCalled;

    BannerView bannerView;

    public void HideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }
}
