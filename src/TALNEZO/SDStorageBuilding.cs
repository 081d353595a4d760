/*
 * Storage building definition whose extra capacity per level comes from the shared level table as
 * an SDStorageBuildingLv row.
 */
namespace TALNEZO
{
	public class SDStorageBuilding : SDBuilding
	{
		public SDStorageBuilding()
		{
		}

		public override void setData(System.Collections.Generic.Dictionary<string, object> entry)
		{
			base.setData(entry);
		}

		//lv을 통해 추가 키수
		public Capacity getAdditCapacity(int lv)
		{
			return ((SDStorageBuildingLv)TALNEZOMathTable.Instance.BuildingLvData[ID][lv]).AdditCapacity;
		}
	}
}
