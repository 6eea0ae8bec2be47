using System;
using System.Linq.Expressions;

namespace Assets.Scripts.View.Handler
{
    /// <summary>Opened from the board, which it stops; back returns to it.</summary>
    public class PauseViewHandler : MyViewHandler
    {
        protected override Expression<Func<object>> propertyExpression => () => PauseView.IsVisible;

        public void Open()
        {
            OpenSelf();
            binding.SetOnClick(() => PauseView.Back, () => OnBackButton());
        }

        public override bool OnBackButton()
        {
            Close();
            return true;
        }
    }
}
