// Stand-in for the mobile ads plugin: a banner, run through IGoogleMobileAdsBannerClient.
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        readonly IGoogleMobileAdsBannerClient client = new AdNetworkClient();

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            client.CreateBannerView(adUnitId, adSize, position);
        }

        public void LoadAd(AdRequest request)
        {
            // Marks the ad loaded at once; the plugin fetches it over the network and raises load
            // events.
            client.LoadAd(request);
        }

        public void Hide()
        {
            client.HideBannerView();
        }
    }
}
