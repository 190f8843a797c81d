// Stand-in for the ad network behind the mobile ads plugin: one client for banners and
// interstitials that logs what the network would do; an ad counts as loaded once LoadAd was called,
// and a shown interstitial is used up until it is loaded again.
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    internal class AdNetworkClient : IGoogleMobileAdsBannerClient, IGoogleMobileAdsInterstitialClient
    {
        string adUnitId;
        bool loaded;

        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            Debug.Log("Ad banner created " + adUnitId + " at " + position);
        }

        public void CreateInterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
            Debug.Log("Ad interstitial created " + adUnitId);
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("Ad loaded " + adUnitId);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void ShowBannerView()
        {
            Debug.Log("Ad banner shown " + adUnitId);
        }

        public void HideBannerView()
        {
            Debug.Log("Ad banner hidden " + adUnitId);
        }

        public void DestroyBannerView()
        {
            Debug.Log("Ad banner destroyed " + adUnitId);
        }

        public void ShowInterstitial()
        {
            loaded = false;
            Debug.Log("Ad interstitial shown " + adUnitId);
        }

        public void DestroyInterstitial()
        {
            Debug.Log("Ad interstitial destroyed " + adUnitId);
        }
    }
}
