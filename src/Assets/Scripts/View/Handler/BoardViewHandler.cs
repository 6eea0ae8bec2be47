using System;
using System.Linq.Expressions;
using Assets.Scripts.Ads;
using Assets.Scripts.Controllers.Platform;
using UnityEngine;

namespace Assets.Scripts.View.Handler
{
    /// <summary>The board of the level Main names, with its hint, restart, pause and shop buttons.</summary>
    public class BoardViewHandler : MyViewHandler
    {
        public string levelName = string.Empty;

        protected override Expression<Func<object>> propertyExpression => () => BoardView.IsVisible;

        public bool IsUsingHint { get; private set; }

        /// <summary>
        /// Builds the level, resuming the saved layout when it is the last level played and no
        /// clean start is asked, then records it as the last level played with its layout.
        /// </summary>
        public void Open(bool forceCleanStart)
        {
            levelName = Main.Instance.LevelName;
            IsUsingHint = false;

            OpenSelf();
            Main.Instance.root.SetActive(true);

            binding.SetText(() => BoardView.LevelName, levelName);
            binding.SetOnClick(() => BoardView.Back, () => OnBackButton());
            binding.SetOnClick(() => BoardView.Restart, () => Open(true));
            binding.SetOnClick(() => BoardView.Pause, Views.pauseViewHandler.Open);
            binding.SetOnClick(() => BoardView.Shop, Views.shopViewHandler.Open);
            binding.SetOnClick(() => BoardView.Hint, OnHint);
            binding.SetVisible(() => BoardView.IsHintActive, false);
            binding.SetVisible(() => BoardView.IsShareVisible, Platf.Inst.CanTakeAShot);
            binding.SetOnClick(() => BoardView.Share, Share);
            binding.Close(() => BoardView.IsProcessingVisible);
            Views.shopViewHandler.UpdateHintsNumber();
            AdMob.RequestBanner();

            Main.Instance.Build(forceCleanStart);

            save.lastLevelPlayed = levelName;
            save.lastLevelPlayedCellIndexes = Main.Instance.gridSetup.GetPuzzleCellIndexes(Main.Instance.jsonLevel);
            save.lastLevelFixedCellIndexes = Main.Instance.gridSetup.GetFixedCellIndexes(Main.Instance.jsonLevel);
            Platf.Inst.SaveOnExchangeCells();
        }

        /// <summary>With hints left, the next cell chosen is put right; with none, the shop opens.</summary>
        private void OnHint()
        {
            if (save.hints <= 0)
            {
                Views.shopViewHandler.Open();
                return;
            }

            IsUsingHint = !IsUsingHint;
            binding.SetVisible(() => BoardView.IsHintActive, IsUsingHint);
        }

        public void OnHintUsed()
        {
            IsUsingHint = false;
            binding.SetVisible(() => BoardView.IsHintActive, false);
            save.hints--;
            save.Commit();
            Views.shopViewHandler.UpdateHintsNumber();
        }

        /// <summary>Asks the page for an upload URL; it answers through Main.WebGL_OnGotUploadUrl.</summary>
        private void Share()
        {
            binding.SetVisible(() => BoardView.IsProcessingVisible, true);
            Application.ExternalCall("Unity_GetUploadUrl", false);
        }

        /// <summary>Hides the board's buttons and stops its input, leaving the board shown.</summary>
        public void Hide()
        {
            base.Close();
        }

        public override void Close()
        {
            base.Close();
            if (Main.Instance.root != null) Main.Instance.root.SetActive(false);
        }

        public override bool OnBackButton()
        {
            Close();
            Views.levelsViewHandler.Open();
            return true;
        }
    }
}
