// Stand-in for the mobile ads plugin: an interstitial, run through
// IGoogleMobileAdsInterstitialClient.
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        readonly IGoogleMobileAdsInterstitialClient client = new AdNetworkClient();

        public InterstitialAd(string adUnitId)
        {
            client.CreateInterstitialAd(adUnitId);
        }

        public void LoadAd(AdRequest request)
        {
            client.LoadAd(request);
        }

        public bool IsLoaded()
        {
            return client.IsLoaded();
        }

        public void Show()
        {
            // Only logs; the plugin displays a full-screen ad and raises events.
            client.ShowInterstitial();
        }
    }
}
