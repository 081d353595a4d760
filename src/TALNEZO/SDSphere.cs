/*
 * Sphere definition holding its fixed columns. Per-level values are read on demand from the shared
 * sphere level table, indexed by ID and then level, so setData must run before the getters for ID
 * to select the right rows.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
	public class SDSphere : SDAbstract
	{
		public SDSphere()
		{
		}

		public override void setData(Dictionary<string, Object> entry)
		{
			base.setData(entry);
			ID = ShortCut.Get<int>(entry, "id");
			Name = ShortCut.Get<string>(entry, "name");
			SFactoryLV = ShortCut.Get<int>(entry, "s_factory_lv");
			MaxLV = ShortCut.Get<int>(entry, "max_lv");
			Radius = ShortCut.Get<float>(entry, "radius");
			BuildTime = ShortCut.Get<int>(entry, "build_time");
			// This is the sphere's own duration column; getDurationLV returns the per-level
			// duration instead.
			Duration = ShortCut.Get<int>(entry, "duration");
		}

		public int ID { get; set; }
		public string Name { get; set; }
		public int SFactoryLV { get; set; }
		public int MaxLV { get; set; }
		public float Radius { get; set; }
		public int BuildTime { get; set; }
		public int Duration { get; set; }

		/// <summary>
		/// Each getter reads one field of the row for this sphere at level lv; no range check is
		/// made here.
		/// </summary>
		public int getBuildCube(int lv)
		{
			return TALNEZOMathTable.Instance.SphereLvData[ID][lv].BuildCube;
		}
		public int getDamage(int lv)
		{
			return TALNEZOMathTable.Instance.SphereLvData[ID][lv].Damage;
		}
		public int getLabLV(int lv)
		{
			return TALNEZOMathTable.Instance.SphereLvData[ID][lv].LabLV;
		}
		public int getUpgradeCube(int lv)
		{
			return TALNEZOMathTable.Instance.SphereLvData[ID][lv].UpgradeCube;
		}
		public int getUpgradeTime(int lv)
		{
			return TALNEZOMathTable.Instance.SphereLvData[ID][lv].UpgradeTime;
		}
		public int getDurationLV(int lv)
		{
			return TALNEZOMathTable.Instance.SphereLvData[ID][lv].Duration;
		}
		public float getMoveSpeedBuff(int lv)
		{
			return TALNEZOMathTable.Instance.SphereLvData[ID][lv].MoveSpeedBuff;
		}
		public float getAttSpeedBuff(int lv)
		{
			return TALNEZOMathTable.Instance.SphereLvData[ID][lv].AttSpeedBuff;
		}
	}
}
