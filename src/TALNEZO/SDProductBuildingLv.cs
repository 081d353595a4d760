/*
 * One level row for a production building, adding product_rate, product_limit and product_type
 * after the shared level columns; product_type is read as a CurrencyType.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
	public class SDProductBuildingLv : SDBuildingLv
	{
		public float ProductRate;
		public int ProductLimit;
		public CurrencyType ProductType;

		public SDProductBuildingLv()
		{
		}

		public override void setData(Dictionary<string, Object> entry)
		{
			base.setData(entry);
			ProductRate = ShortCut.Get<float>(entry, "product_rate");
			ProductLimit = ShortCut.Get<int>(entry, "product_limit");
			ProductType = ShortCut.Get<CurrencyType>(entry, "product_type");
		}
	}
}
