// Stand-in for Soomla Store (Soomla.Store): the product ids of the asset classes that src reads, each
// the constant's own name, and billing, where no purchase is ever paid: BuyItem reports nothing. Only
// a caller's own invocation of StoreEvents.OnMarketPurchase reports a paid purchase.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public class PurchasableVirtualItem
    {
        public string ItemId { get; set; }
    }

    public static class StoreEvents
    {
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
    }

    public static class StoreInventory
    {
        public static void BuyItem(string itemId)
        {
        }
    }

    public static class AndroidAssets
    {
        public const string MONEY_10K = "MONEY_10K", MONEY_60K = "MONEY_60K", MONEY_120K = "MONEY_120K", MONEY_280K = "MONEY_280K";
        public const string GEM_50 = "GEM_50", GEM_125 = "GEM_125", GEM_350 = "GEM_350", GEM_800 = "GEM_800", GEM_2000 = "GEM_2000";
    }

    public static class iOSAssets
    {
        public const string MONEY_10K = "MONEY_10K", MONEY_60K = "MONEY_60K", MONEY_120K = "MONEY_120K", MONEY_280K = "MONEY_280K";
        public const string GEM_50 = "GEM_50", GEM_125 = "GEM_125", GEM_350 = "GEM_350", GEM_800 = "GEM_800", GEM_2000 = "GEM_2000";
    }
}
