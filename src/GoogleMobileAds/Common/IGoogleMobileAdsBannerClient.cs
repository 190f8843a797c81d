using UnityEngine;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// A banner is created, then loaded, then shown or hidden; destroying it releases it.
    /// </summary>
    internal interface IGoogleMobileAdsBannerClient
    {
        // Create a banner.
        void CreateBannerView(string adUnitId, GoogleMobileAds.Api.AdSize adSize,
            GoogleMobileAds.Api.AdPosition position);

        // Loads a banner ad.
        void LoadAd(GoogleMobileAds.Api.AdRequest request);

        // Shows the banner ad on the screen.
        void ShowBannerView();

        // Hides the banner ad from the screen.
        void HideBannerView();

        // Destroys the banner and frees its resources.
        void DestroyBannerView();
    }
}
