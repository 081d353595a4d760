/*
 * One level row for a defense building, adding damage, capacity and refill cost after the shared
 * level columns.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{

	public class SDDefenseBuildingLv : SDBuildingLv
	{
		public int Damage;
		public int Capacity;
		public int RefillCost;

		public SDDefenseBuildingLv()
		{
		}

		public override void setData(Dictionary<string, Object> entry)
		{
			base.setData(entry);
			Damage = ShortCut.Get<int>(entry, "damage");
			Capacity = ShortCut.Get<int>(entry, "capacity");
			RefillCost = ShortCut.Get<int>(entry, "refill_cost");
		}
	}

}
