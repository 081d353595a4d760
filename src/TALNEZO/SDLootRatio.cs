/*
 * A table row keyed by town level that gives a ratio and a maximum for each of bank, market and
 * guild, read after the shared columns. The class only holds these values.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
	public class SDLootRatio: SDAbstract
	{
		public SDLootRatio ()
		{
		
		}

		public override void setData (Dictionary<string, Object> entry)
		{
			base.setData (entry);
			TownLV = ShortCut.Get<int> (entry, "town_lv");
			BankRatio = ShortCut.Get<float> (entry, "bank_ratio");
			BankMax = ShortCut.Get<int> (entry, "bank_max");
			MarketRatio = ShortCut.Get<float> (entry, "market_ratio");
			MarketMax = ShortCut.Get<int> (entry, "market_max");
			GuildRatio = ShortCut.Get<float> (entry, "guild_ratio");
			GuildMax = ShortCut.Get<int> (entry, "guild_max");
		}
		public int TownLV { get; set; }
		public float BankRatio { get; set; }
		public int BankMax { get; set; }
		public float MarketRatio { get; set; }
		public int MarketMax { get; set; }
		public float GuildRatio { get; set; }
		public int GuildMax { get; set; }


	}
}
