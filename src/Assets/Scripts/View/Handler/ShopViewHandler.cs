/*
 * Lists the shop's lots with the platform's price texts, and a click on a lot starts a purchase of
 * its product id. A free lot of hints is offered when the save reports one due. Taking it adds the
 * free lot's hints to the save, stamps the current time and commits. It then redraws the free-lot
 * state and hint count, the same redraw that Open performs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Assets.Scripts.Controllers.Platform;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.View.Handler
{
    /// <summary>The lots at the platform's prices, and the free lot once its wait is over.</summary>
    public class ShopViewHandler : MyViewHandler
    {
        protected override Expression<Func<object>> propertyExpression => () => ShopView.IsVisible;

        /// <summary>
        /// Recomputed on each read. A lot that does not remove ads is always kept, while an
        /// ads-removing lot is kept only where the platform allows it.
        /// </summary>
        private static IEnumerable<ShopLot> Lots => S.ShopLots.Where(lot => !lot.removesAds || Platf.Inst.CanRemoveAds(lot));

        public void Open()
        {
            OpenSelf();

            binding.SetOnClick(() => ShopView.Back, () => OnBackButton());
            binding.SetOnClick(() => ShopView.Free, TakeFreeLot);
            binding.Set(() => ShopView.Lots, Lots.Select(lot => (Action<GameObject>) (item => ShowLot(item, lot))).ToList());

            UpdateFreeLots();
            UpdateHintsNumber();
        }

        private static void ShowLot(GameObject item, ShopLot lot)
        {
            item.transform.Find("Text").GetComponent<Text>().text = lot.removesAds ? SUtils.L("remove_ads") : lot.hints + " " + SUtils.L("hints");
            item.transform.Find("Price").GetComponent<Text>().text = Platf.Inst.GetPriceTextByLot(lot);
            item.GetComponent<Button>().onClick.AddListener(() => Platf.Inst.purchaseProduct(lot.productId));
        }

        private void TakeFreeLot()
        {
            // Nothing is granted or saved unless the save reports a free lot due.
            if (!save.HasFree) return;

            save.hints += S.FreeLot.hints;
            save.lastTimeGotFreeDate = DateTime.Now;
            save.Commit();
            UpdateFreeLots();
            UpdateHintsNumber();
        }

        public void UpdateFreeLots()
        {
            binding.SetVisible(() => ShopView.IsFreeAvailable, save.HasFree);
            // The wait text is empty while the lot is due. Otherwise it is the remaining wait, in
            // whole seconds, as TimeFormat formats it.
            binding.SetText(() => ShopView.FreeWait, save.HasFree ? string.Empty : TimeFormat.Format(save.FreeLotWait.TotalSeconds));
        }

        public void UpdateHintsNumber()
        {
            binding.SetText(() => ShopView.HintsNumber, save.hints.ToString());
        }

        public override bool OnBackButton()
        {
            Close();
            return true;
        }
    }
}
