/*
 * Building definition for defense types. setData fills only the shared building fields, and
 * setDefenseData must be called separately to fill the range, speed, damage, delay, target and
 * refill-cost settings. Per-level values are read on demand from the shared level table.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
	public class SDDefenseBuilding : SDBuilding
	{
		public SDDefenseBuilding()
		{
		}

		public override void setData(Dictionary<string, Object> entry)
		{
			base.setData(entry);
		}

		public void setDefenseData (Dictionary<string, Object> entry)
		{
			AttRangeMin = ShortCut.Get<float>(entry, "att_range_min");
			AttRangeMax = ShortCut.Get<float>(entry, "att_range_max");
			AttSpeed = ShortCut.Get<float>(entry, "att_speed");
			DamageType = ShortCut.Get<DamageType>(entry, "damage_type");
			DamageRadius = ShortCut.Get<float>(entry, "damage_radius");
			DelayTime = ShortCut.Get<float>(entry, "delay_time");
			Target = ShortCut.Get<MoveType>(entry, "target");
			RefillCostType = ShortCut.Get<CurrencyType>(entry, "refill_cost_type");
		}

		// data
		public float AttRangeMin { get; set; }
		public float AttRangeMax { get; set; }
		public float AttSpeed { get; set; }
		public DamageType DamageType { get; set; }
		public float DamageRadius { get; set; }
		public float DelayTime { get; set; }
		public MoveType Target { get; set; }
		public CurrencyType RefillCostType { get; set; }

		//lv
		//dmg
		public int getDamage(int lv)
		{
			// The level row for this ID must be an SDDefenseBuildingLv, or the cast throws; the
			// same holds for the two getters below.
			return ((SDDefenseBuildingLv)TALNEZOMathTable.Instance.BuildingLvData[ID][lv]).Damage;
		}

		//max_loading
		public int getCapacity(int lv)
		{
			return ((SDDefenseBuildingLv)TALNEZOMathTable.Instance.BuildingLvData[ID][lv]).Capacity;
		}

		//cost
		public int getRefillCost(int lv)
		{
			return ((SDDefenseBuildingLv)TALNEZOMathTable.Instance.BuildingLvData[ID][lv]).RefillCost;
		}
	}
}
