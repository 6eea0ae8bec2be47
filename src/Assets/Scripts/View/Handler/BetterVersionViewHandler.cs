/*
 * Asks whether to take a save loaded from the cloud. OK makes it the current save, commits, closes
 * all views and returns to the title view. Cancel passes the same save on to the overwrite view.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.View.Bindings;

namespace Assets.Scripts.View.Handler
{
    public class BetterVersionViewHandler : MessageViewHandler
    {
        private Save loadedSave;

        public void Open(Save loadedSaveArg)
        {
            // Kept so that either button handler can pass on the same loaded save.
            loadedSave = loadedSaveArg;

            binding.SetText(() => RateUsView.Title, SUtils.L("cloud_save"));
            binding.SetText(() => RateUsView.Text, SUtils.L("cloud_ask"));
            binding.SetText(() => RateUsView.CancelText, SUtils.L("cloud_no"));
            binding.SetText(() => RateUsView.OkText, "OK");

            OpenSelf();

            binding.SetOnClick(() => RateUsView.Cancel, OnCancel);
            binding.SetOnClick(() => RateUsView.Ok, Use);
        }

        private void OnCancel()
        {
            Close();
            // The overwrite view receives the same save that this view was opened with.
            Views.overwriteCloudSaveViewHandler.Open(loadedSave);
        }

        private void Use()
        {
            // Replaces the game's current save with the loaded one before committing through the
            // handler's save member.
            Main.Instance.save = loadedSave;
            save.Commit();

            Views.CloseAll();
            Views.titleViewHandler.Open();
        }
    }
}
