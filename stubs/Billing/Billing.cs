// Stand-in for Google Play billing behind PriveLio's UncleBill and StoreService, and for the promotion
// server (BMCommon.PromotionPlanner): the store lists its products with their prices, but nobody pays:
// every purchase and restore calls back false and IsRich is false. Only a test may let a purchase through
// (StoreService.GrantForTest); no game path, key or setting calls it. No promotion is scheduled.
using System;
using System.Collections.Generic;

namespace PriveLio.Store
{
    public static class UncleBill
    {
        public static bool IsRich
        {
            get { return false; }
        }

        // The store's page of the app named (this app when null), opened as a link.
        public static void OpenStore(string packageName, bool review)
        {
            UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=" + (packageName ?? PriveLio.Context.BMPlatform.bundleIdentifier));
        }
    }
}

namespace PriveLio.Context
{
    public static class UncleBill
    {
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>
        {
            { "hint10", "$0.99" },
            { "hint55", "$4.99" },
            { "hint110", "$9.99" },
            { "adfree", "$2.99" },
            { "rotatemode", "$1.99" },
            { "bigthanks", "$9.99" },
        };

        // Any other product (a package's own) costs $1.99.
        public static ShopItem GetShopItemByID(string id)
        {
            string price;
            return new ShopItem { id = id, price = id != null && prices.TryGetValue(id, out price) ? price : "$1.99" };
        }

        public static InventoryItem GetInventoryItemByID(string id)
        {
            return new InventoryItem(id, Wallet.GetItemCount(id));
        }
    }
}

namespace PriveLio
{
    public class ShopItem
    {
        public string id;
        public string price;
        public string serverPrice = string.Empty;
    }

    public static class StoreService
    {
        static readonly HashSet<string> granted = new HashSet<string>();

        /// <summary>For tests only: the next purchase of the product goes through.</summary>
        public static void GrantForTest(string id)
        {
            granted.Add(id);
        }

        // A purchase that goes through puts the product in the wallet, and a hint pack's hints ("hint55": 55).
        public static void ProcessBuyItem(ShopItem item, Action<bool> callback)
        {
            bool paid = item != null && granted.Remove(item.id);
            if (paid)
            {
                int hints;
                Wallet.Gain(item.id, 1, "iap");
                if (item.id.StartsWith("hint") && int.TryParse(item.id.Substring(4), out hints))
                {
                    Wallet.Gain("hint", hints, "iap");
                }
                Wallet.Save();
            }
            callback(paid);
        }

        public static void ProcessRestoreAllPurchases(Action<bool> callback)
        {
            callback(false);
        }
    }
}

namespace BMCommon
{
    public static class PromotionPlanner
    {
        public class Plan
        {
            public bool IsActive;
        }

        public static Plan CurrentPlan
        {
            get { return null; }
        }

        public static void LoadSchedules(Action<bool> callback)
        {
            callback(true);
        }
    }
}
