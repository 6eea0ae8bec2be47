/*
 * Asks whether to sign in for cloud saves. Either button closes the view and records an ask event
 * in the save. Declining turns cloud save off and commits; signing in turns it on, then calls
 * SaveOnExchangeCells and starts game services.
 */
using Assets.Scripts.Controllers.Platform;
using Assets.Scripts.View.Bindings;
using UnityEngine;

namespace Assets.Scripts.View.Handler
{
    public class GoogleAuthAskViewHandler : MessageViewHandler
    {
        public void Open()
        {
            binding.SetText(() => RateUsView.Title, SUtils.L("cloud_save"));
            binding.SetText(() => RateUsView.Text, SUtils.L("google_auth_ask"));
            binding.SetText(() => RateUsView.CancelText, SUtils.L("disable"));
            binding.SetText(() => RateUsView.OkText, SUtils.L("sign_in"));

            OpenSelf();

            binding.SetOnClick(() => RateUsView.Cancel, OnCancel);
            binding.SetOnClick(() => RateUsView.Ok, SignIn);
        }

        private void OnCancel()
        {
            Close();

            save.AddGoogleAuthAskEvent();

            save.isCloudSaveEnabled = false;
            save.Commit();
        }

        private void SignIn()
        {
            Close();

            save.isCloudSaveEnabled = true;

            // Recorded after enabling the flag and before the platform save and service start.
            save.AddGoogleAuthAskEvent();

            Platf.Inst.SaveOnExchangeCells();
            Platf.Inst.InitGameServices();
        }
    }
}
