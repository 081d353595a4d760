/*
 * Storage building level row whose capacity column holds a JSON string that is mapped into a
 * Capacity object.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace TALNEZO
{
	public class SDStorageBuildingLv : SDBuildingLv
	{
		public Capacity AdditCapacity;

		public SDStorageBuildingLv()
		{
		}

		public override void setData(Dictionary<string, Object> entry)
		{
			base.setData(entry);
			// Backslash-quote pairs become plain quotes so that LitJson can parse the text.
			string capacityStr = ShortCut.Get<string>(entry, "capacity").Replace("\\\"", "\"");
			AdditCapacity = JsonMapper.ToObject<Capacity>(capacityStr);
		}
	}
}
