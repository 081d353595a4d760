/*
 * One level row of one sphere, identified by its id and lv columns and read after the shared
 * columns. SDSphere's getters read most of its fields, but StrikeCount has no getter there.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
	public class SDSphereLv : SDAbstract
	{
		public int ID;
		public int Lv;
		public int BuildCube;
		public int Damage;
		public int LabLV;
		public int UpgradeCube;
		public int UpgradeTime;
		public int Duration;
		public float MoveSpeedBuff;
		public float AttSpeedBuff;
		public int StrikeCount;

		public SDSphereLv()
		{
		}

		public override void setData(Dictionary<string, Object> entry)
		{
			base.setData(entry);
			ID = ShortCut.Get<int>(entry, "id");
			Lv = ShortCut.Get<int>(entry, "lv");
			BuildCube = ShortCut.Get<int>(entry, "build_cube");
			Damage = ShortCut.Get<int>(entry, "damage");
			LabLV = ShortCut.Get<int>(entry, "lab_lv");
			UpgradeCube = ShortCut.Get<int>(entry, "upgrade_cube");
			UpgradeTime = ShortCut.Get<int>(entry, "upgrade_time");
			Duration = ShortCut.Get<int>(entry, "duration");
			MoveSpeedBuff = ShortCut.Get<float>(entry, "move_speed_buff");
			AttSpeedBuff = ShortCut.Get<float>(entry, "att_speed_buff");
			StrikeCount = ShortCut.Get<int>(entry, "strike_count");
		}
	}
}
