// Stand-in for the billing service: no purchase ever goes through, so nothing is owned unless a
// test marks a product owned with its own call.
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public static class BillingStore
    {
        static readonly HashSet<string> owned = new HashSet<string>();

        public static bool IsOwned(string productId)
        {
            return owned.Contains(productId);
        }

        /// <summary>Answers unpaid: the purchase fails unless a test marked the product owned.</summary>
        public static bool Buy(string productId)
        {
            if (IsOwned(productId)) return true;
            Debug.Log("Purchase of " + productId + " failed: unpaid");
            return false;
        }

        /// <summary>For tests only: marks a product owned or not.</summary>
        public static void SetOwned(string productId, bool isOwned)
        {
            if (isOwned) owned.Add(productId);
            else owned.Remove(productId);
        }
    }
}
