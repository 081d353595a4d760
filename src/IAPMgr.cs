/*
 * Remembers each purchase it starts, keyed by store item id. The store's purchase event looks up
 * that request and removes it, then adds its money to coins or gems depending on whether the id is
 * a coin pack, and saves the player data. initialSmoolaIAP must run first, or no purchase event is
 * received.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
    // The coin and gem packs bought through the store's billing. A pack the player asked for is
    // granted once, when billing reports it paid; a cancelled purchase grants nothing.
    public class IAPMgr
    {
        /// <summary>
        /// Coin ids from both platforms are listed here; any other requested id is credited as
        /// gems.
        /// </summary>
        static readonly string[] coinPacks =
        {
            AndroidAssets.MONEY_10K, AndroidAssets.MONEY_60K, AndroidAssets.MONEY_120K, AndroidAssets.MONEY_280K,
            iOSAssets.MONEY_10K, iOSAssets.MONEY_60K, iOSAssets.MONEY_120K, iOSAssets.MONEY_280K
        };

        static IAPMgr mInstance;
        readonly Dictionary<string, IapData> asked = new Dictionary<string, IapData>();

        public static IAPMgr instance()
        {
            if (mInstance == null)
                mInstance = new IAPMgr();
            return mInstance;
        }

        public void initialSmoolaIAP()
        {
            StoreEvents.OnMarketPurchase += OnMarketPurchase;
        }

        public void buyItem(IapData data)
        {
            // Buying the same id again before the event replaces the earlier request, so one
            // payment grants the later pack.
            asked[data.iapID] = data;
            StoreInventory.BuyItem(data.iapID);
        }

        void OnMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
        {
            IapData pack;
            if (!asked.TryGetValue(item.ItemId, out pack))
                return;
            // Removing the entry first means a repeated event for the same id grants nothing.
            asked.Remove(item.ItemId);
            PlayerData player = PlayerDataManager.Instance.PlayerData;
            if (coinPacks.Contains(item.ItemId))
                player.Money += pack.money;
            else
                player.Gems += pack.money;
            PlayerDataManager.Instance.save();
        }
    }
}
