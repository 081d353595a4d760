/*
 * Obstacle building definition. As in SDDefenseBuilding, setData fills only the shared fields, and
 * setObstacleData must be called separately for the remove_cube, remove_time and spawn_rate
 * columns.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
	public class SDObstacleBuilding : SDBuilding
	{
		public SDObstacleBuilding()
		{
		}

		public override void setData(Dictionary<string, Object> entry)
		{
			base.setData(entry);
		}

		public void setObstacleData (Dictionary<string, Object> entry)
		{
			RemoveCube = ShortCut.Get<int>(entry, "remove_cube");
			RemoveTime = ShortCut.Get<int>(entry, "remove_time");
			SpawnRate = ShortCut.Get<float>(entry, "spawn_rate");
		}

		public int RemoveCube { get; set; }
		public int RemoveTime { get; set; }
		public float SpawnRate { get; set; }
	}
}
