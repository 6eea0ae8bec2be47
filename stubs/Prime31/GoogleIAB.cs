// Stand-in for Prime31's Google in-app billing plug-in, a billing service that is not rebuilt: it
// answers every purchase unpaid, with the failed-purchase event. Only a test's own call to
// AnswerPaidInTests makes it answer paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public GooglePurchase(Dictionary<string, object> dict)
        {
            productId = dict.TryGetValue("productId", out var id) ? id as string : null;
        }

        public string productId;
    }

    public static class GoogleIABManager
    {
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;

        internal static void Answer(string sku, bool paid)
        {
            if (paid) purchaseSucceededEvent?.Invoke(new GooglePurchase(new Dictionary<string, object> {{"productId", sku}}));
            else purchaseFailedEvent?.Invoke("unpaid: " + sku, 1);
        }
    }

    public static class GoogleIAB
    {
        private static bool paid;

        static GoogleIAB()
        {
            Engine.OnReset += () => paid = false;
        }

        /// <summary>For tests only: the billing answers paid from now on.</summary>
        public static void AnswerPaidInTests(bool value) => paid = value;

        public static void init(string publicKey) => Debug.Log("[billing] connected");

        public static void purchaseProduct(string sku) => GoogleIABManager.Answer(sku, paid);
    }
}
