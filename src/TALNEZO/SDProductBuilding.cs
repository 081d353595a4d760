/*
 * Production building definition whose per-level rate, limit and currency type are looked up in
 * the shared level table by ID and level. Each getter casts the row to SDProductBuildingLv and
 * throws if it is another type.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
	public class SDProductBuilding : SDBuilding
	{
		public SDProductBuilding()
		{
		}

		public override void setData(Dictionary<string, Object> entry)
		{
			base.setData(entry);
		}

		//lv를 통해 생산량
		public float getProductRate(int lv)
		{
			return ((SDProductBuildingLv)TALNEZOMathTable.Instance.BuildingLvData[ID][lv]).ProductRate;
		}

		//lv를 통해 생산량
		public int getProductLimit(int lv)
		{
			return ((SDProductBuildingLv)TALNEZOMathTable.Instance.BuildingLvData[ID][lv]).ProductLimit;
		}

		//lv을 통해 생산재화
		public CurrencyType getProductType(int lv)
		{
			return ((SDProductBuildingLv)TALNEZOMathTable.Instance.BuildingLvData[ID][lv]).ProductType;
		}
	}
}
