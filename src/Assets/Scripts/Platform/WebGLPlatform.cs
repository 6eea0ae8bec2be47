using I2.Loc;
using UnityEngine;
using Assets.MeldeFen.Common.Platform;
using Assets.Scripts;

//вместо аndroid плагина тут аndroid webgl плагин
namespace Assets.Scripts.Platform
{
    public class WebGLPlatform : AbstractPlatform
    {
        public override void purchaseProduct(string productId)
        {
            //переходим к другой платформе для покупки шмоток за рубли
            Application.ExternalCall("Unity_PurshaseProduct", productId);
        }

        public override bool IsTextNoteVisible { get { return false; } }
        public override bool IsRateVisible { get { return false; } }
        public override bool IsInviteVisible { get { return true; } }
        public override bool CanTakeAShot { get { return true; } }
        /// <summary>
        /// Prices are shown in vkPrice units, not the lot's priceText.
        /// </summary>
        public override string GetPriceTextByLot(ShopLot lot) { return lot.vkPrice + " голосов"; }

        public override void GetCloudSave()
        {
            Controllers.Test.HttpClient.Instance.GetSave(Main.Instance.playerId, OnGetSave);
        }

        public override void GetCloudSave_OnPurchase()
        {
            Controllers.Test.HttpClient.Instance.GetSave(Main.Instance.playerId, OnGetSave_OnPurchase);
        }

        /// <summary>
        /// Left empty on purpose; the server save goes through SaveGame, which bumps the version.
        /// </summary>
        public override void SaveOnExchangeCells()
        {
            //handled by version and SaveGame
        }

        /// <summary>
        /// An empty server reply, or one with no save in it, means a new player: a fresh save is
        /// created and sent to the server.
        /// </summary>
        private void OnGetSave(Controllers.Test.JSONResponse response)
        {
            if (response == null || string.IsNullOrEmpty(response.json))
            {
                Debug.Log ("No save on server");
                CreateNewSave();
                return;
            }
            
            Main.Instance.save = MeldeFen.Common.Utils.FileUtils.Deserialize<Scripts.Domain.Save>(response.json);

            // Pack 1 is loaded before OnLoadSave on this path only.
            Main.Instance.LoadPack(1);
            Main.Instance.OnLoadSave();
        }

        /// <summary>
        /// Refreshes the save after a purchase so the hint count reflects server-side changes; with
        /// no reply, or one with no save in it, the local save stays as it is.
        /// </summary>
        private void OnGetSave_OnPurchase(Controllers.Test.JSONResponse response)
        {
            if (response == null || string.IsNullOrEmpty(response.json))
            {
                Debug.LogError("No save on server");
                return;
            }

            Main.Instance.save = MeldeFen.Common.Utils.FileUtils.Deserialize<Scripts.Domain.Save>(response.json);
            Views.shopViewHandler.UpdateHintsNumber();
		}

        private void CreateNewSave()
        {
            Main.Instance.save = new Scripts.Domain.Save();
            Main.Instance.OnLoadSave();
            // Sends the fresh save at once so the next load finds it on the server.
            SaveGame();
        }

        private void OnUpdateSave(Controllers.Test.JSONResponse response)
        {
            if (response == null)
            {
                Debug.Log("error");
                return;
            }
            
            // Server errors are only logged; the local save is kept and not retried.
            if (!string.IsNullOrEmpty(response.error))
            {
                Debug.Log ("error: " + response.error);
            }
        }

        /// <summary>
        /// The page is notified first; the player id then comes back through WebGL_SetPlayerId. In
        /// the editor outside editor mode a test player is injected instead, since no page is
        /// present.
        /// </summary>
        public override void LoadSaveInit()
        {
            Application.ExternalCall ("Unity_OnWebGLStart");

            if (Application.isEditor && !Main.Instance.IsEditorMode)
            {
                var args = new Assets.Scripts.VK.JsonArgs();
                args.playerId = "testPlayer";
                args.serviceUrl = "https://studio.example/connect-it/api/";
                Main.Instance.WebGL_SetPlayerId(MeldeFen.Common.Utils.FileUtils.Serialize<Assets.Scripts.VK.JsonArgs>(args));
            }
        }

        private void SaveGame()
        {
            SaveGame(null, string.Empty);
        }

        /// <summary>
        /// The save and path arguments are ignored; the current Main save is always sent, with its
        /// version raised by one on each call, e.g. 7 becomes 8.
        /// </summary>
        public override void SaveGame(Scripts.Domain.Save save, string path, bool force = false)
        {
            Main.Instance.save.version++;
            Controllers.Test.HttpClient.Instance.UpdateSave(Main.Instance.playerId, Main.Instance.save, OnUpdateSave, false);
        }

        public override bool CanRemoveAds(ShopLot lot)
        {
            return false;
        }

        /// <summary>
        /// Always Russian here, whatever the system language.
        /// </summary>
        public override void SetLanguage()
        {
            I2.Loc.LocalizationManager.CurrentLanguage = "Russian";
        }
    }
}
