/*
 * Parses a JSON display rule into optional thresholds, each left at -1 or false when absent, and
 * tests them against farm and player state.
 */
using System.Linq;
using LitJson;
using UnityEngine;

namespace Donku.Quest.Model
{
	public class TierDonkuDisplayCondition : QuestDisplayCondition
	{
		private bool checkWater = false;
		private int containItem = -1;
		private int itemCount = -1;
		private int itemID = -1;
		private int donkuCount = -1;

		private string[] keys = ("sumfacility$contain$water$numhoku").Split('$');
		public TierDonkuDisplayCondition(DonkuQuestCatagory catagory, string condition) : base(catagory, condition)
		{
			
		}

		/// <summary>
		/// Only the first applicable rule is used, in this order: donkuCount, then containItem,
		/// then water with an item count, then water alone; with none set the quest shows. A
		/// missing game world or farm hides the quest for the last three rules, but for donkuCount
		/// it falls through to them.
		/// </summary>
		public override bool CanDisplay()
		{
			if (donkuCount != -1 && GameWorld.Instance != null && GameWorld.Instance.farm != null)
			{
				
				return donkuCount >= PlayerDataManager.Instance.PlayerData.ActivePetList.Count() && GameWorld.Instance.farm.CountItem(itemID) > itemCount &&  !GameWorld.Instance.farm.HasItem(containItem);
			}

			if (containItem != -1)
			{
				if (GameWorld.Instance != null && GameWorld.Instance.farm != null)
				{
					return (GameWorld.Instance.farm.GetNextAvailableExtensionId() <= containItem && GameWorld.Instance.farm.GetNextAvailableExtensionId() != -1 &&  GameWorld.Instance.farm.CountItem(itemID) > itemCount);	
				}

				return false;
			}

			if (checkWater && itemCount != -1 && itemID != -1)
			{
				if (GameWorld.Instance != null && GameWorld.Instance.farm != null)
				{
					return GameWorld.Instance.farm.CountItem(itemID) >= itemCount && (PlayerDataManager.Instance.PlayerData.Water < GameWorld.Instance.farm.CountItem(903));	
				}

				return false;
			}

			if (checkWater)
			{
				if (GameWorld.Instance != null && GameWorld.Instance.farm != null)
				{
					return (PlayerDataManager.Instance.PlayerData.Water < GameWorld.Instance.farm.CountItem(903));	
				}

				return false;
			}
			return true;
			
		}

		/// <summary>
		/// keys[0] holds an array whose first two elements become itemID and itemCount; the other
		/// fields are read with -1 or false as the fallback.
		/// </summary>
		public override void ParseDisplayCondition(DonkuQuestCatagory catagory, string condition)
		{
			JsonData json = JsonMapper.ToObject(condition);
			checkWater = json.GetChild(keys[2]).AsBoolean(false);
			containItem = json.GetChild(keys[1]).AsInt32(-1);
			donkuCount = json.GetChild(keys[3]).AsInt32(-1);
			IJsonWrapper val = null;
			if(json.TryGetChild(keys[0],out val))
			{
				itemID =  val.GetChild(0).AsInt32(-1);
				itemCount = val.GetChild(1).AsInt32(-1);
			}
		}
	}
}
