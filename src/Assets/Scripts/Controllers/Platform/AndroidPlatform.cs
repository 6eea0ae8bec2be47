using System;
using System.Linq;
using System.Text;
using Assets.MeldeFen.Common.Platform;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using GooglePlayGames;
using Prime31;
using UnityEngine;

namespace Assets.Scripts.Controllers.Platform
{
    /// <summary>
    /// Google Play: billing through Prime31 and the save also kept in the cloud through Play Games,
    /// while the player has cloud save on.
    /// </summary>
    public class AndroidPlatform : AbstractPlatform
    {
        private const string BillingKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        private const string CloudSaveName = "save.json";

        /// <summary>A first start asks the player to sign in; with cloud save on, game services start.</summary>
        public override void LoadSaveInit()
        {
            base.LoadSaveInit();

            var save = Main.Instance.save;
            if (save.isCloudSaveEnabled)
            {
                InitGameServices();
            }
            else if (!save.events.Contains(Save.GoogleAuthAskEvent))
            {
                Views.googleAuthAskViewHandler.Open();
            }
        }

        /// <summary>Signs in and offers the cloud copy when it has more completed levels.</summary>
        public override void InitGameServices()
        {
            PlayGamesPlatform.Activate();
            PlayGamesPlatform.Instance.Authenticate(success =>
            {
                if (!success) return;
                ReadCloudSave(cloudSave =>
                {
                    if (cloudSave != null && IsBetter(cloudSave, Main.Instance.save))
                    {
                        Views.betterVersionViewHandler.Open(cloudSave);
                    }
                });
            });
        }

        private static bool IsBetter(Save cloudSave, Save localSave) => cloudSave.completed.Count > localSave.completed.Count;

        private static void ReadCloudSave(Action<Save> callback)
        {
            PlayGamesPlatform.Instance.ReadBinaryData(CloudSaveName, (status, data) =>
                callback(status == SavedGameRequestStatus.Success && data != null ? Encoding.UTF8.GetString(data).Deserialize<Save>() : null));
        }

        /// <summary>
        /// Writes the local file, then the cloud copy while cloud save is on and signed in; a
        /// better cloud copy is kept unless force.
        /// </summary>
        public override void SaveGame(Save save, string path, bool force = false)
        {
            base.SaveGame(save, path, force);

            if (!save.isCloudSaveEnabled || PlayGamesPlatform.Instance == null || !PlayGamesPlatform.Instance.IsAuthenticated()) return;

            ReadCloudSave(cloudSave =>
            {
                if (force || cloudSave == null || !IsBetter(cloudSave, save))
                {
                    PlayGamesPlatform.Instance.CommitUpdate(CloudSaveName, Encoding.UTF8.GetBytes(save.Serialize()), status => { });
                }
            });
        }

        public override void InitPaymentServices()
        {
            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseComplete;
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseComplete;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
            GoogleIAB.init(BillingKey);
        }

        public override void purchaseProduct(string productId)
        {
            GoogleIAB.purchaseProduct(productId);
        }

        private static void OnPurchaseFailed(string error, int response)
        {
            Debug.Log("Purchase failed: " + error);
        }

        /// <summary>Grants the lot with the purchase's product id and commits the save.</summary>
        public static void OnPurchaseComplete(GooglePurchase purchase)
        {
            var lot = S.ShopLots.First(l => l.productId == purchase.productId);
            var save = Main.Instance.save;

            save.hints += lot.hints;
            if (Platf.Inst.CanRemoveAds(lot))
            {
                save.adsRemoved = true;
                AdMob.HideBanner();
            }

            save.Commit();
            Views.shopViewHandler.UpdateHintsNumber();
        }
    }
}
