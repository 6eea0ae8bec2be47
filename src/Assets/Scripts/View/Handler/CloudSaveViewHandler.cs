/*
 * Shows the current cloud save state and offers to flip it. The texts are built when the view
 * opens, so OK reads "disable" while cloud save is on and "enable" while it is off. Toggle flips
 * the flag, and only when enabling does it start game services; it then closes the view and
 * refreshes the title's cloud icon.
 */
using Assets.Scripts.Controllers.Platform;
using Assets.Scripts.View.Bindings;

namespace Assets.Scripts.View.Handler
{
    public class CloudSaveViewHandler : MessageViewHandler
    {
        public void Open()
        {
            binding.SetText(() => RateUsView.Title, SUtils.L("cloud_save"));
            binding.SetText(() => RateUsView.Text, SUtils.L("cloud_save") + ": " + (save.isCloudSaveEnabled ? SUtils.L("on") : SUtils.L("off")));
            binding.SetText(() => RateUsView.CancelText, SUtils.L("cancel"));
            binding.SetText(() => RateUsView.OkText, save.isCloudSaveEnabled ? SUtils.L("disable") : SUtils.L("enable"));

            OpenSelf();

            binding.SetOnClick(() => RateUsView.Cancel, OnCancel);
            binding.SetOnClick(() => RateUsView.Ok, Toggle);
        }

        private void OnCancel()
        {
            Close();
        }

        private void Toggle()
        {
            save.isCloudSaveEnabled = !save.isCloudSaveEnabled;

            // Runs after the flag flip on every toggle, whether cloud save is being turned on or
            // off.
            Platf.Inst.SaveOnExchangeCells();

            if (save.isCloudSaveEnabled)
            {
                Platf.Inst.InitGameServices();
            }

            Close();

            // Refreshed after closing so the title icon shows the new state.
            Views.titleViewHandler.UpdateCloudIcon();
        }
    }
}
