// Stand-in for the mobile ads plugin's rewarded video: Show, once loaded, plays the video (logged)
// and raises OnAdRewarded, as a video watched to the end does.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        bool loaded;

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            Debug.Log("Ad rewarded video loaded " + adUnitId);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Ad rewarded video shown");
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "wild", Amount = 1 });
        }
    }
}
