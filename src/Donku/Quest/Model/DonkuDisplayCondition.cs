/*
 * Decides whether a Donku-pool quest may be shown. The quest's JSON condition is parsed into
 * player and pet thresholds, and CanDisplay then checks the current PlayerData and farm against
 * those thresholds for the quest's category. Categories with no case, or a case whose threshold is
 * -1, allow display.
 */
using UnityEngine;
using LitJson;

namespace Donku.Quest.Model
{
	public class DonkuDisplayCondition : QuestDisplayCondition
	{
		int totalDonku;
		int growthState;
		int money;

		bool isslept = true;
		bool isFull = true;
		bool isExer = true;
		bool isdirty = true;
		int containItemID = -1;

		/// <summary>
		/// Indexes into this array select the JSON key for each field: 0 totalDonku, 1 growthState,
		/// 2 isslept, 3 isFull, 4 isExer, 5 containItemID, 6 isdirty, 7 money.
		/// </summary>
		string[] keys = new string[]{"numhoku","growthstate","isslept","isfull","isexer","contain","isdirty","money"};
		public DonkuDisplayCondition (DonkuQuestCatagory catagory,string condition):base(catagory,condition)
		{
			
		}
		
		public override bool CanDisplay ()
		{
			switch(_cat)
			{
				case DonkuQuestCatagory.BuyEgg:
					// When totalDonku is -1 the case breaks out to the final return true, so the
					// quest is shown.
					if(totalDonku != -1)
					{
						return PlayerDataManager.Instance.PlayerData.PetList.Count == totalDonku && PlayerDataManager.Instance.PlayerData.Money >= money;
					}
				break;
			case DonkuQuestCatagory.FeedFood:
			case DonkuQuestCatagory.FeedFoodByGroup:
					if(growthState != -1)
					{
						// growthState is stored one higher than the pet's enum value, hence the
						// +1; for example, enum value 0 matches a parsed growthstate of 1. Display
						// also requires Hunger to be below full, that is, not exactly 100.
						return PlayerDataManager.Instance.PlayerData.CurrentPet.IsSleeped == isslept
						&& (int)PlayerDataManager.Instance.PlayerData.CurrentPet.growthState + 1 == growthState
						&& (PlayerDataManager.Instance.PlayerData.CurrentPet.ExerciseId > 0) == isExer
							&& PlayerDataManager.Instance.PlayerData.CurrentPet.Hunger != 100f;
					}
				break;
			case DonkuQuestCatagory.UsingFacility:
			return PlayerDataManager.Instance.PlayerData.CurrentPet.IsSleeped == isslept
				&& (PlayerDataManager.Instance.PlayerData.CurrentPet.ExerciseId > 0) == isExer
					&& (int)PlayerDataManager.Instance.PlayerData.CurrentPet.growthState + 1 == growthState;
				case DonkuQuestCatagory.BuyFacility:
					if(growthState != -1)
					{
						return PlayerDataManager.Instance.PlayerData.CurrentPet.IsSleeped == isslept
						&& (int)PlayerDataManager.Instance.PlayerData.CurrentPet.growthState + 1 == growthState
						&& (PlayerDataManager.Instance.PlayerData.CurrentPet.ExerciseId > 0) == isExer
						&& GameWorld.Instance.farm.HasItem(containItemID) == false;
					}
				break;
			case DonkuQuestCatagory.MultiDonkuUsingFacility:
				// Counts active pets whose exercise and sleep flags both match; display needs
				// exactly totalDonku such pets, not at least that many.
				int petCount = 0;
				foreach(int id in PlayerDataManager.Instance.PlayerData.ActivePetList)
				{
					McPet p = PlayerDataManager.Instance.PlayerData.GetPetByID(id);
					
					if((p.ExerciseId > 0) == isExer && p.IsSleeped == isslept)
					{
						petCount = petCount + 1;
					}
				}
				return petCount == totalDonku;
			case DonkuQuestCatagory.Shower:
				return PlayerDataManager.Instance.PlayerData.CurrentPet.IsSleeped == isslept
					&& (PlayerDataManager.Instance.PlayerData.CurrentPet.ExerciseId > 0) == isExer
						&& PlayerDataManager.Instance.PlayerData.CurrentPet.Hygiene <= 0;
			}

			// Categories without a case, or with an unset threshold, fall through to here and are
			// shown.
			return true;
		}
		
		public override void ParseDisplayCondition (DonkuQuestCatagory catagory, string condition)
		{
			
			// -1, true and 0 are passed as fallback values to AsInt32 and AsBoolean for each key.
			JsonData json = JsonMapper.ToObject(condition);
			
			totalDonku = json.GetChild(keys[0]).AsInt32(-1);
			
			growthState = json.GetChild(keys[1]).AsInt32(-1);
			
			containItemID = json.GetChild(keys[1]).AsInt32(-1);

			isslept = json.GetChild(keys[2]).AsBoolean(true);
			
			isFull = json.GetChild(keys[3]).AsBoolean(true);
			
			isExer = json.GetChild(keys[4]).AsBoolean(true);
			
			containItemID = json.GetChild(keys[5]).AsInt32(-1);
			
			isdirty = json.GetChild(keys[6]).AsBoolean(true);
			
			money = json.GetChild(keys[7]).AsInt32(0);

		}
		
	}
}
