/*
 * A table row with the same layout as SDKidnapRate: a level difference and a rate, read after the
 * shared columns.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
	public class SDLootGlobalRatio : SDAbstract
	{
		public SDLootGlobalRatio ()
		{
		
		}

		public override void setData (Dictionary<string, Object> entry)
		{
			base.setData (entry);
			LvDiff = ShortCut.Get<int> (entry, "lv_diff");
			Rate = ShortCut.Get<float>(entry, "rate");
		}

		public int LvDiff { get; set; }
		public float Rate { get; set; }

	}
}
