// Stand-in for the platform's in-app purchase store behind the game's Purchaser. It is not a real store:
// it knows no prices and answers unpaid, so every purchase fails and nothing is restored. Only a test's
// own call (PayNextPurchases) makes it pay.
using System;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, Unknown }

    public static class Store
    {
        static int s_PaidPurchases;

        /// <summary>For a test only: the next n purchases succeed.</summary>
        public static void PayNextPurchases(int n) { s_PaidPurchases = n; }

        /// <summary>The store's localized price of a product: none is known here.</summary>
        public static string LocalizedPrice(string productId) => string.Empty;
        public static decimal Price(string productId) => 0m;

        public static void Purchase(string productId, Action<string> onPaid, Action<string, PurchaseFailureReason> onFailed)
        {
            Debug.Log("Store.Purchase " + productId);
            if (s_PaidPurchases > 0)
            {
                s_PaidPurchases--;
                onPaid(productId);
            }
            else onFailed(productId, PurchaseFailureReason.PaymentDeclined);
        }

        public static void RestoreTransactions(Action<bool> onDone)
        {
            Debug.Log("Store.RestoreTransactions");
            onDone(false);
        }
    }
}
