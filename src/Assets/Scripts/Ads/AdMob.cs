/*
 * Loads the rewarded video on request and keeps one bottom banner. The banner is made on its first
 * request and reused after that, and hiding it only affects a banner that already exists.
 */
using GoogleMobileAds.Api;

namespace Assets.Scripts.Ads
{
    /// <summary>The banner and the shop's rewarded video; the banner stays off once ads are removed.</summary>
    public static class AdMob
    {
        private const string BannerId = "YOUR_ADMOB_BANNER_ID";
        private const string RewardBasedId = "YOUR_ADMOB_REWARDED_VIDEO_ID";

        private static BannerView banner;

        public static void InitRewardBased()
        {
            RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), RewardBasedId);
        }

        public static void RequestBanner()
        {
            // This check comes before the banner is created, so a player who removed ads never
            // gets one; a banner already showing is hidden by the purchase handler.
            if (Main.Instance.save.adsRemoved) return;

            if (banner == null) banner = new BannerView(BannerId, AdSize.Banner, AdPosition.Bottom);
            // Each request loads a fresh ad into the same view.
            banner.LoadAd(new AdRequest.Builder().Build());
        }

        public static void HideBanner()
        {
            if (banner != null) banner.Hide();
        }
    }
}
