// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api), an ad service that is not
// rebuilt: banners only say when they would show or hide, and a rewarded video, once loaded,
// raises OnAdRewarded with a Reward on Show as a watched video would.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("[ads] initialized");
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
        Bottom,
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request) => Debug.Log("[ads] banner shown");
        public void Hide() => Debug.Log("[ads] banner hidden");
    }

    public class Reward : EventArgs
    {
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool loaded;

        static RewardBasedVideoAd()
        {
            Engine.OnReset += () => instance = null;
        }

        public static RewardBasedVideoAd Instance => instance ?? (instance = new RewardBasedVideoAd());

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) => loaded = true;

        public void Show()
        {
            if (!loaded) return;
            Debug.Log("[ads] rewarded video watched");
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
