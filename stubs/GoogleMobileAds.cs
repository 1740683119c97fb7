// Stands in for the Google Mobile Ads SDK: no ad server here, so a banner never loads or shows.
namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        public void Hide() { }
    }
}
