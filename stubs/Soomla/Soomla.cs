// Stand-in for Soomla Store (Soomla.Store): the product ids of the asset classes that src reads, each
// the constant's own name. Purchases go through the game's IAPMgr and answer unpaid here.
namespace Soomla.Store
{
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
