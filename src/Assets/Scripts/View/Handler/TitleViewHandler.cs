/*
 * Title screen: Play opens the packs screen and the cloud button opens the cloud-save screen. An
 * icon shows whether cloud save is on in the save; Open and UpdateCloudIcon redraw it.
 */
using System;
using System.Linq.Expressions;

namespace Assets.Scripts.View.Handler
{
    public class TitleViewHandler : MyViewHandler
    {
        protected override Expression<Func<object>> propertyExpression => () => TitleView.IsVisible;

        public void Open()
        {
            OpenSelf();

            binding.SetOnClick(() => TitleView.Play, Views.packsViewHandler.Open);
            binding.SetOnClick(() => TitleView.CloudSave, Views.cloudSaveViewHandler.Open);

            UpdateCloudIcon();
        }

        public void UpdateCloudIcon()
        {
            binding.SetVisible(() => TitleView.IsCloudSaveOn, save.isCloudSaveEnabled);
        }
    }
}
