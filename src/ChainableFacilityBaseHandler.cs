/*
 * Base for chainable room facilities. Each instance keeps a roomId that keys its entry in the
 * subclass's VIPRoomData. The id comes from GetNextId on first placement, or is read back from
 * saved JSON under the dataId key. Removal deletes that entry, and UpdateChainData recomputes the
 * links of all rooms of type T.
 */
using System.Linq;
using LitJson;

/// <summary>사이클 형태의 연동관계이며, 동시에 존재하면 자동으로 연결되는 구조물들의 기본이 되는 추상 클래스</summary>
public abstract class ChainableFacilityBaseHandler<T> : FarmFacilityHandler, IChainableHandler
	where T :ChainableFacilityBaseHandler<T>
{
	protected int roomId;

	protected string dataId;

	private static int maxId = 0;

	public int ChainInstanceId
	{
		get { return roomId; }
	}

	public override bool Removable
	{
		get
		{
			var vipData = VIPData;
			if(vipData == null)
			{
				return true;
			}
			else
			{
				int[] contents;
				vipData.GetRoomContents(roomId, out contents);

				// The room is removable when no contents are recorded or every slot is 0. For
				// example, {0, 0} allows removal and {0, 5} blocks it.
				return contents == null || contents.Length < 1 || contents.All(slot => slot == 0);
			}
		}
	}

	protected abstract VIPRoomData VIPData { get; }

	public override void Initialize(bool firstRun)
	{
		base.Initialize(firstRun);
		if (firstRun)
		{
			roomId = GetNextId();
		}
	}

	protected override void LoadData(LitJson.JsonData data)
	{
		base.LoadData(data);
		roomId = data.GetChild(dataId).AsInt32(0);
	}

	protected override void SaveData(LitJson.JsonData data)
	{
		base.SaveData(data);
		data[dataId] = roomId;
	}

	public override void OnRemove()
	{
		var vipData = VIPData;
		if(vipData != null)
		{
			vipData.Remove(roomId, true);
		}
	}

	public virtual void UpdateChainData()
	{
		var vipData = VIPData;
		if (vipData != null)
		{
			FarmExtensions.ReCalculateAllLinkedVIPRooms<T>(vipData, parent.farmManager as FarmManager, false);
		}
	}

	protected abstract int GetNextId();
}
