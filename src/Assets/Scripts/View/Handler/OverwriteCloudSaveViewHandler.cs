/*
 * Asks whether to overwrite the cloud save, reusing the RateUsView window. Open keeps the loaded
 * save, fills the texts, shows the window and then binds both buttons. Cancel passes the kept save
 * on to betterVersionViewHandler, and OK writes the game and closes.
 */
using System;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Platform;
using Assets.Scripts.Domain;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.View.Handler
{
    public class OverwriteCloudSaveViewHandler : MessageViewHandler
    {
        /// <summary>
        /// Held from Open until OnCancel hands it to the next window.
        /// </summary>
        private Save loadedSave;
        
        public OverwriteCloudSaveViewHandler()
        {
        }

        public void Open(Save loadedSaveArg)
        {
            loadedSave = loadedSaveArg;
            
            #region Bindings
            
            binding.SetText(() => RateUsView.Title, SUtils.L("overwrite_cloud_ask"));
            binding.SetText(() => RateUsView.Text, SUtils.L("overwrite_cloud_text"));
            binding.SetText(() => RateUsView.CancelText, SUtils.L("cloud_no"));
            binding.SetText(() => RateUsView.OkText, "OK");
            
            #endregion

            OpenSelf();
            
            #region Bindings 2

            binding.SetOnClick(() => RateUsView.Cancel, OnCancel);
            binding.SetOnClick(() => RateUsView.Ok, Use);
            #endregion
        }

        private void OnCancel()
        {
            Close();
            // This window is closed before the next one opens with the save kept from Open.
            Views.betterVersionViewHandler.Open(loadedSave);
        }

        private void Use()
        {
            // Writes the handler's save field (not loadedSave) to "save.json", then closes the
            // window.
            Platf.Inst.SaveGame(save, "save.json", true);

            Close();
        }
    }
}
