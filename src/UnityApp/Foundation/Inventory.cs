/*
 * Records purchases as PlayerPrefs flags keyed "inventory_" plus the item id; BuyItem and
 * RestoreTransactions set them from BillingStore's callbacks and HasBought reads them. This code
 * only ever sets a flag to 1, never clears one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityApp.Foundation
{
    [System.Serializable]
    public class InventoryConfig
    {
        public List<InventoryItemGroup> groups = new List<InventoryItemGroup>();
    }

    /// <summary>
    /// What was bought, as the store reported it, kept in PlayerPrefs.
    /// </summary>
    public static class Inventory
    {
        private const string BOUGHT_PREFIX = "inventory_";

        public static bool HasBought(string id)
        {
            return PlayerPrefs.GetInt(BOUGHT_PREFIX + id) == 1;
        }

        public static void BuyItem(string id, Action<bool> callback)
        {
            BillingStore.Purchase(id, delegate(bool success) {
                // A failed purchase leaves the stored flag as it was, so an earlier purchase still
                // counts.
                if (success)
                {
                    PlayerPrefs.SetInt(BOUGHT_PREFIX + id, 1);
                }
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        public static void RestoreTransactions(Action<bool> callback)
        {
            BillingStore.Restore(delegate(List<string> ids) {
                foreach (string id in ids)
                {
                    PlayerPrefs.SetInt(BOUGHT_PREFIX + id, 1);
                }
                if (callback != null)
                {
                    // Success means at least one id came back: an empty restore reports false even
                    // though the store answered.
                    callback(ids.Count > 0);
                }
            });
        }
    }
}
