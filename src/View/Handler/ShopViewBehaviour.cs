using Assets.Scripts;
using Assets.Scripts.Controllers;
using GoogleMobileAds.Api;
using JetBrains.Annotations;
using UnityEngine;

namespace View.Handler
{
    public class ShopViewBehaviour : Gamelogic.Singleton<ShopViewBehaviour>
    {
        public GameObject SkipButton;

        private void Start()
        {
            // The reward handler is subscribed when this object starts and removed when it is
            // destroyed.
            RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
            // Called when the user should be rewarded for watching a video.
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        }

        private void OnDestroy()
        {
            RewardBasedVideoAd.Instance.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        }

        void HandleRewardBasedVideoRewarded(object sender, Reward e)
        {
            var s = Main.Instance.save;
            // Moving the last free date back 2 hours shortens the remaining wait for the free
            // reward by 2 hours.
            s.lastTimeGotFreeDate = s.lastTimeGotFreeDate.AddHours(-2);
            s.Commit();
        }
        
        [UsedImplicitly]
        public void Skip()
        {
            RewardBasedVideoAd.Instance.Show();
        }

        /// <summary>
        /// Each frame this refreshes the free lots and shows the skip button only while no free
        /// reward is available.
        /// </summary>
        private void Update()
        {
            Views.shopViewHandler.UpdateFreeLots();
            SkipButton.SetActive(!Main.Instance.save.HasFree);
        }
    }
}
