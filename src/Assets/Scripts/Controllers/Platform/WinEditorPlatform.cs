/*
 * Editor-side platform that shows the same price text for every shop lot and completes purchases
 * immediately, without any store. CheckPrerequisites only calls ShowMissingPictures.
 */
using I2.Loc;
using UnityEngine;
using Assets.MeldeFen.Common.Platform;
using Assets.Scripts;

namespace Assets.Scripts.Controllers.Platform
{
    public class WinEditorPlatform : AbstractPlatform
    {
        public override string MyName
        {
            get
            {
                return PlayerId;
            }
        }

        public override string GetPriceTextByLot(ShopLot lot)
        {
            return "$1";
        }

        public override void purchaseProduct(string productId)
        {
            // Builds a purchase record holding only the productId key and passes it to
            // AndroidPlatform's completion handler, as if a store had reported the purchase.
            AndroidPlatform.OnPurchaseComplete(new Prime31.GooglePurchase(new System.Collections.Generic.Dictionary<string, object>() { { "productId", productId } }));
        }

        public override void CheckPrerequisites()
        {
            ShowMissingPictures();
        }

        public static void ShowMissingPictures()
        {
        }
    }
}
