namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Callers can check IsLoaded before calling ShowInterstitial, since loading happens
    /// separately.
    /// </summary>
    internal interface IGoogleMobileAdsInterstitialClient
    {
        // Creates an interstitial.
        void CreateInterstitialAd(string adUnitId);

        // Loads an interstitial ad.
        void LoadAd(GoogleMobileAds.Api.AdRequest request);

        // Returns if an interstitial ad is loaded.
        bool IsLoaded();

        // Shows an interstitial ad.
        void ShowInterstitial();

        // Destroys the interstitial ad and its resources.
        void DestroyInterstitial();
    }
}
