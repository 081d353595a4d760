/*
 * A table row giving the raiding cost for a town level, read after the shared columns.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
	public class SDRaidingCost: SDAbstract
	{
		public SDRaidingCost ()
		{
		
		}

		public override void setData(Dictionary<string, Object> entry)
		{
			base.setData (entry);
			TownLV = ShortCut.Get<int> (entry, "town_lv");
			Cost = ShortCut.Get<int> (entry, "cost");
		}

		public int TownLV{ get; set; }
		public int Cost{ get; set; }
	}
}
