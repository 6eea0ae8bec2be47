/*
 * Shows one button per level of the loaded pack, numbered from 1 and marked completed when the
 * save holds its "pack-level" key. A click stores the level in Main, closes this list and opens
 * the board. Back returns to the packs screen and the shop button opens the shop.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.View.Handler
{
    /// <summary>The levels of Main.loadPack, the completed ones marked.</summary>
    public class LevelsViewHandler : MyViewHandler
    {
        protected override Expression<Func<object>> propertyExpression => () => LevelsView.IsVisible;

        public void Open()
        {
            OpenSelf();

            binding.SetOnClick(() => LevelsView.Back, () => OnBackButton());
            binding.SetOnClick(() => LevelsView.OpenShopView, Views.shopViewHandler.Open);

            var pack = Main.Instance.loadPack;
            // Range(1, count) makes a pack of 3 levels give buttons 1, 2 and 3. Each filler
            // captures the pack read at Open and its level, and fills one laid-out item.
            binding.Set(() => LevelsView.Levels, Enumerable.Range(1, Main.Instance.CurrentPackLevelsCount)
                .Select(level => (Action<GameObject>) (item => ShowLevel(item, pack, level))).ToList());
        }

        private void ShowLevel(GameObject item, int pack, int level)
        {
            item.transform.Find("Text").GetComponent<Text>().text = level.ToString();
            item.transform.Find("Completed").gameObject.SetActive(save.completed.ContainsKey(pack + "-" + level));
            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                Main.Instance.loadLevel = level;
                Close();
                Views.boardViewHandler.Open(false);
            });
        }

        /// <summary>Runs each frame the list is shown, in place of the board's input.</summary>
        public void Update()
        {
        }

        public override bool OnBackButton()
        {
            Close();
            Views.packsViewHandler.Open();
            return true;
        }
    }
}
