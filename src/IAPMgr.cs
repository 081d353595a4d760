using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
    // The coin and gem packs bought through the store's billing. A pack is granted only when billing
    // reports it paid; a cancelled purchase grants nothing.
    public class IAPMgr
    {
        static readonly string[] coinPacks =
        {
            AndroidAssets.MONEY_10K, AndroidAssets.MONEY_60K, AndroidAssets.MONEY_120K, AndroidAssets.MONEY_280K,
            iOSAssets.MONEY_10K, iOSAssets.MONEY_60K, iOSAssets.MONEY_120K, iOSAssets.MONEY_280K
        };

        static IAPMgr mInstance;
        IapData pending;

        public static IAPMgr instance()
        {
            if (mInstance == null)
                mInstance = new IAPMgr();
            return mInstance;
        }

        public void initialSmoolaIAP()
        {
            StoreEvents.OnMarketPurchase += OnMarketPurchase;
            StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
        }

        public void buyItem(IapData data)
        {
            pending = data;
            StoreInventory.BuyItem(data.iapID);
        }

        void OnMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
        {
            if (pending == null || pending.iapID != item.ItemId)
                return;
            PlayerData player = PlayerDataManager.Instance.PlayerData;
            if (coinPacks.Contains(item.ItemId))
                player.Money += pending.money;
            else
                player.Gems += pending.money;
            pending = null;
            PlayerDataManager.Instance.save();
        }

        void OnMarketPurchaseCancelled(PurchasableVirtualItem item)
        {
            pending = null;
        }
    }
}
