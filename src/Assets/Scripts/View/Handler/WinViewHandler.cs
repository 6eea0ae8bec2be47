using System;
using System.Linq.Expressions;

namespace Assets.Scripts.View.Handler
{
    public class WinViewHandler : MyViewHandler
    {
        protected override Expression<Func<object>> propertyExpression => () => WinView.IsVisible;

        /// <summary>A solved level leaves nothing to resume.</summary>
        public void Open()
        {
            OpenSelf();
            binding.SetOnClick(() => WinView.Next, Next);

            save.lastLevelPlayedCellIndexes = null;
            save.lastLevelFixedCellIndexes = null;
            save.Commit();
        }

        /// <summary>Past the pack's end there is no next board, and the win screen stays.</summary>
        private void Next()
        {
            Main.Instance.Next();
            if (Views.boardViewHandler.IsVisible) Close();
        }

        /// <summary>Runs each frame the win screen is shown, in place of the board's input.</summary>
        public void Update()
        {
        }

        public override bool OnBackButton()
        {
            Close();
            Views.boardViewHandler.Close();
            Views.levelsViewHandler.Open();
            return true;
        }
    }
}
