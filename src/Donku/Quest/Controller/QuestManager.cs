/*
 * Keeps the loaded quest table, each pet's list of pending quests and a cooldown handler per pet
 * in one lazily created shared instance, and picks which quest a pet sees. getCurrentQuest ignores
 * the cooldown while any compulsory quest is still available, then getRenewOrCurrent asks
 * getQuestV2 for the best available quest and swaps it into the pet's pending list when the last
 * entry is claimed, expired or hidden. checkQuestCondition feeds progress events to a pet's
 * pending quests and shows the mission HUD once per finished quest. FinishQuest restarts that
 * pet's cooldown and clears the shown mark. OnClickGO sends the current pet's unfinished quest to
 * a scene, shop or facility chosen by its category.
 */
using System;
using System.Collections.Generic;
using Donku.Quest.Model;
using System.Linq;

namespace Donku.Quest.Controller
{
	public class QuestManager
	{
		private static QuestManager mQuestManager;

		/// <summary>
		/// Quest table keyed by quest id and replaced wholesale by initData; every pool lookup and
		/// getQuestByID reads from it.
		/// </summary>
		private Dictionary<int, DonkuQuest> quests = new Dictionary<int, DonkuQuest>();

		/// <summary>
		/// Cooldown handlers keyed by pet instance id; GetCoolDownHandler creates each on first
		/// request, and nothing here removes them.
		/// </summary>
		private Dictionary<int, QuestCoolDownHandler> coolDownHandlers = new Dictionary<int, QuestCoolDownHandler>(); 

		/// <summary>
		/// Pending quests per pet instance id; getRenewOrCurrent treats the last entry as the pet's
		/// current quest. The lists are handed out by reference, so a caller that adds to one
		/// changes this state directly.
		/// </summary>
		private Dictionary<int, List<Quest.Model.Quest>> pendingQuest = new Dictionary<int, List<Quest.Model.Quest>>(); 

		/// <summary>
		/// Ids of quests whose completion HUD has already been shown. checkQuestCondition skips
		/// these until FinishQuest removes the id.
		/// </summary>
		private List<int> checkedQuest = new List<int>();

		public QuestManager()
		{
		}

		public static QuestManager Instance
		{
			get
			{
				if (mQuestManager == null)
				{
					mQuestManager = new QuestManager();
				}
				return mQuestManager;
			}
		}

		/// <summary>
		/// Returns the live dictionary rather than a copy, so changes made by callers affect later
		/// quest selection.
		/// </summary>
		public Dictionary<int, List<Quest.Model.Quest>> allPendingQuest()
		{
			return pendingQuest;
		}

		public Dictionary<int, DonkuQuest> allQuest()
		{
			return quests;
		}
		

		/// <summary>
		/// Returns the stored handler for the pet, or adds a fresh one when none is stored and
		/// returns that.
		/// </summary>
		public QuestCoolDownHandler GetCoolDownHandler(int petInstanceID)
		{
			QuestCoolDownHandler qcdh = null;
			coolDownHandlers.TryGetValue(petInstanceID,out qcdh);
			if (qcdh != null)
			{
				return qcdh;
			}
			else
			{
				coolDownHandlers.Add(petInstanceID,new QuestCoolDownHandler());
				return coolDownHandlers[petInstanceID];
			}
		}

		/// <summary>
		/// Builds a new dictionary from qs, so adding or removing entries in qs afterwards does not
		/// change the table; the quest objects themselves are shared.
		/// </summary>
		public void initData(Dictionary<int, DonkuQuest> qs)
		{
			quests.Clear();
			quests = new Dictionary<int, DonkuQuest>(qs);
		}

		/// <summary>
		/// Sends one progress event (category, condition, amount 1) to each of the pet's pending
		/// quests in list order. It stops at the first quest that is done, unclaimed and not yet
		/// announced, so quests after it do not get this event. That quest's id is recorded so
		/// later calls skip it. Returns true only when the HUD was triggered.
		/// </summary>
		public bool checkQuestCondition(int catagory, int petInstanceID,  int condition)
		{
			var l = getPendingQuest(petInstanceID);
			foreach (DonkuQuest pendingQuest in l)
			{
				pendingQuest.onCheckQuestFinish(new object[] {catagory, condition, 1});
				if (pendingQuest.checkIsDone() && !pendingQuest.IsClaimed && !checkedQuest.Contains(pendingQuest.Id))
				{
					TriggerQuestFinishShow(petInstanceID);
					checkedQuest.Add(pendingQuest.Id);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reuses an open mission HUD or creates and pushes one. In the selfie scene it switches
		/// the HUD's canvas to screen-space overlay, then points the HUD at the pet and plays the
		/// completion sound.
		/// </summary>
		private void TriggerQuestFinishShow(int petInstanceID)
		{
			DonkuMissionHUD hud = (DonkuMissionHUD)HUDController.Instance.findHUD<DonkuMissionHUD>();
			if (hud == null)
			{
				hud = (DonkuMissionHUD)HUDController.createHUD(string.Empty, string.Empty, "DonkuMissionHUD", HUD.HUDType.kCustom);
				hud.push();
			}
			if (SceneManager.Instance.getCurrentScene() == "SelfieScene")
			{
				hud.getCanvas.renderMode = UnityEngine.RenderMode.ScreenSpaceOverlay;
			}
			hud.SetMission(petInstanceID);
			McAppController.instance.SEManager.PlaySE("mission_complete");
		}

		/// <summary>
		/// Does nothing for a null quest. Otherwise it runs the quest's own finish step and
		/// restarts the pet's cooldown from the current UTC Unix time with the configured length.
		/// It then makes sure the pet has a pending list and drops the quest's announced mark, so
		/// checkQuestCondition can report it again if it is redone. Finally it posts the completion
		/// notification.
		/// </summary>
		public void FinishQuest(int petInstanceID, DonkuQuest q)
		{
			if (q != null)
			{
				
				q.onFinish(q);
				QuestCoolDownHandler qcdh = GetCoolDownHandler(petInstanceID);
				qcdh.Start(petInstanceID, DateTimeHelper.ToUnixTime(DateTime.UtcNow), GDSetting.datas["MISSION_COOLDOWN_TIME"]);
				
				getPendingQuest(petInstanceID);

				if (checkedQuest.Contains(q.Id))
				{
					checkedQuest.Remove(q.Id);
				}


				NotificationHelper.Instance.notice("Event/DonkuMissionCompleteEvent");	
			}

		}

		/// <summary>
		/// True when no compulsory quest is displayable, unexpired and unclaimed, which includes an
		/// empty compulsory pool.
		/// </summary>
		public bool IsFinishCompusoloryMission()
		{
			var qs = getAvailableQuestsByPool(DonkuQuestPool.Compusolory);
			return qs.Count == 0;
		}
		
		/// <summary>
		/// The first available compulsory quest is returned outright, with no pending-list
		/// filtering. Otherwise the other four pools are merged and sorted by ascending Priority;
		/// OrderBy keeps pool order for ties. IsInPending may then drop one quest already pending
		/// for another pet. The first remaining quest is returned, or null when none remain.
		/// </summary>
		public Quest.Model.Quest getQuestV2(int petInstanceID)
		{
			var qs = getAvailableQuestsByPool(DonkuQuestPool.Compusolory);
			if (qs.Count > 0)
			{
				return qs[0];
			}

			List<DonkuQuest> list = new List<DonkuQuest>();
			list.AddRange(getAvailableQuestsByPool(DonkuQuestPool.Donku));
			list.AddRange(getAvailableQuestsByPool(DonkuQuestPool.Place));
			list.AddRange(getAvailableQuestsByPool(DonkuQuestPool.Time));
			list.AddRange(getAvailableQuestsByPool(DonkuQuestPool.Random));
			list = list.OrderBy(d => d.Priority).ToList();
			IsInPending(petInstanceID, list);
			if (list.Count > 0)
			{
				var q = list.ElementAt(0);
				return q;
			}
			return null;
		}

		/// <summary>
		/// Walks other pets' pending lists (over a snapshot of the keys) and removes from qs the
		/// first quest it finds there, then stops. At most one quest is taken out even if several
		/// are pending elsewhere. The result tells whether a removal happened.
		/// </summary>
		private bool IsInPending(int petInstanceid, List<DonkuQuest> qs)
		{
			foreach (int pet in pendingQuest.Keys.ToList())
			{
				if (pet == petInstanceid)
				{
					continue;
				}
				var pendigv1 = pendingQuest[pet];
				foreach (DonkuQuest q in pendigv1)
				{
					if (qs.Contains(q))
					{
						qs.Remove(q);
						return true;
					}
				}
			}
			return false;
		}

		public Quest.Model.Quest getQuestByID(int id)
		{
			DonkuQuest q = null;
			if (quests.TryGetValue(id, out q))
			{
				return q;
			}
			return null;
		}

		/// <summary>
		/// Keeps quests that can display, are not expired and are not claimed; an empty pool is
		/// returned as is.
		/// </summary>
		public List<DonkuQuest> getAvailableQuestsByPool(DonkuQuestPool pool)
		{
			var allQuest = getQuestsByPool(pool);
			if (allQuest.Count > 0)
			{
				return allQuest.Where(d => d.CanDisplay() && !d.isExpired() && !d.IsClaimed).ToList();
			}
			return allQuest;
		}

		/// <summary>
		/// Scans the whole table on each call and returns a new list, which is empty when the table
		/// or the pool is empty.
		/// </summary>
		public List<DonkuQuest> getQuestsByPool(DonkuQuestPool pool)
		{
			var qs = quests.Values.ToList();
			if (qs.Count > 0)
			{
				return qs.Where(d => d.DonkuQuestPool == pool).ToList();
			}
			return new List<DonkuQuest>();
		}

		/// <summary>
		/// Returns the stored list for the pet, first creating and storing an empty one when
		/// absent, so anything a caller adds to the result is kept.
		/// </summary>
		public List<Quest.Model.Quest> getPendingQuest(int petInstanceID)
		{
			var foods = new List<Quest.Model.Quest>();
			if (pendingQuest.ContainsKey(petInstanceID))
			{
				return pendingQuest[petInstanceID];
			}
			pendingQuest.Add(petInstanceID, foods);
			return pendingQuest[petInstanceID];
		}

		/// <summary>
		/// Fetches a candidate from getQuestV2 first; with no candidate the pet gets null even if
		/// its pending list holds a quest. With a candidate, the last pending entry decides. If it
		/// is claimed, expired or no longer displayable, it is replaced by the candidate, whose
		/// first condition's start time is set to now. If it is done but unclaimed, it is kept so
		/// it can be claimed. In any other case it is also kept. An empty or missing list simply
		/// receives the candidate.
		/// </summary>
		private Quest.Model.Quest getRenewOrCurrent(int petInstanceID)
		{
			var q = getQuestV2(petInstanceID);
			if (q != null)
			{
				List<Quest.Model.Quest> foods = new List<Quest.Model.Quest>();
				if (pendingQuest.TryGetValue(petInstanceID, out foods))
				{
					if (foods.Count > 0)
					{
						var last = (DonkuQuest)pendingQuest[petInstanceID].Last();
						if (last.DonkuQuestPool == DonkuQuestPool.Compusolory && last.IsClaimed)
						{
							((DonkuQuest) q).GetCondition(0).LastStartTime = DateTimeHelper.ToUnixTime(DateTime.UtcNow);
							pendingQuest[petInstanceID].Remove(last);
							pendingQuest[petInstanceID].Add(q);
							return q;
						}
						else if (!last.IsClaimed && last.checkIsDone())
						{
							return last;
						}
						else if (last.isExpired() || last.IsClaimed || !last.CanDisplay())
						{
							((DonkuQuest) q).GetCondition(0).LastStartTime = DateTimeHelper.ToUnixTime(DateTime.UtcNow);
							pendingQuest[petInstanceID].Remove(last);
							pendingQuest[petInstanceID].Add(q);
							return q;
						}
						return last;
					}
					else
					{
						pendingQuest[petInstanceID].Add(q);
						return q;
					}
				}
				else
				{
					pendingQuest.Add(petInstanceID,new List<Quest.Model.Quest>(){q});	
					return q;
				}
			}
			return null;
		}

		/// <summary>
		/// While a compulsory quest is still available the cooldown is ignored. After that a quest
		/// is offered only while the pet's handler reports IsVaild, otherwise null.
		/// </summary>
		public Quest.Model.Quest getCurrentQuest(int petInstanceID)
		{

			if (IsFinishCompusoloryMission())
			{
				if (GetCoolDownHandler(petInstanceID).IsVaild)
				{
					return getRenewOrCurrent(petInstanceID);	
				}
				else
				{
					return null;
				}
			}
			else
			{
				return getRenewOrCurrent(petInstanceID);	
			}
		}

		/// <summary>
		/// Restores a saved pending quest; pet ids of zero or below are ignored. The cooldown
		/// resumes with cd minus the seconds elapsed since starttime. For example, cd 3600 with a
		/// start 1000 s ago gives 2600, while a start 4000 s ago gives -400, which is raised to 1
		/// so the handler still starts.
		/// </summary>
		public void setPendingQuest(int petid, Quest.Model.Quest q, long starttime, float cd)
		{

			if (petid > 0)
			{

				List<Quest.Model.Quest> foods = getPendingQuest(petid);
				foods.Add(q);	
				
				var actualcd = cd - TimeSpanAccurate.ToAccurateSecondF((DateTime.UtcNow - DateTimeHelper.FromUnixTime(starttime)));
				GetCoolDownHandler(petid).Start(petid, starttime, actualcd < 0 ? 1: actualcd);
			}
		}

		/// <summary>
		/// Applies saved state to the quest's first condition, storing the expireTime argument as
		/// LastStartTime. Unknown ids are ignored.
		/// </summary>
		public void loadDataToQuestV2(int questID, bool isDone, int currentDoneTime, long expireTime,bool isClaimed)
		{
			DonkuQuest q = (DonkuQuest)getQuestByID(questID);
			if (q != null)
			{
				q.IsClaimed = isClaimed;
				q.GetCondition(0).IsDone = isDone;
				q.GetCondition(0).CurDoneTime = currentDoneTime;
				q.GetCondition(0).LastStartTime = expireTime;
			}
		}

		/// <summary>
		/// When the saved id is above the configured TUTORIAL_END_ID, marks every compulsory quest
		/// claimed and gives each the same done flag and count with a zero start time. Ids at or
		/// below that value change nothing.
		/// </summary>
		public void loadDataToQuest(int questID, bool isDone, int currentDoneTime, long expireTime)
		{
			if (questID > GDSetting.datas["TUTORIAL_END_ID"])
			{
				var allquest = getQuestsByPool(DonkuQuestPool.Compusolory);
				foreach (var dq in allquest)
				{
					dq.IsClaimed = true;
					dq.GetCondition(0).IsDone = isDone;
					dq.GetCondition(0).CurDoneTime = currentDoneTime;
					dq.GetCondition(0).LastStartTime = 0;
				}
			}
		}

		/// <summary>
		/// Acts on the current pet's quest only while it is not done. It dispatches on Catagory and
		/// reads the item id and target count from the first condition. Several branches open the
		/// shop for the needed item when the farm lacks it.
		/// </summary>
		public void OnClickGO()
		{
			DonkuQuest q = (DonkuQuest)getCurrentQuest(PlayerDataManager.Instance.PlayerData.CurrentPetID);

			if (q != null && !q.checkIsDone())
			{
				var conn = q.GetCondition(0);
				switch (q.Catagory)
				{
				case (int)DonkuQuestCatagory.FARM_HARVEST:
					GoGrowFood(conn);
					break;
				case (int)DonkuQuestCatagory.EAT:
					GoHarvest(conn.Itemid, conn.DoneTime);
					break;
				case (int)DonkuQuestCatagory.FeedFoodByGroup:
					GoFeedFoodByGroup(conn.Itemid);
					break;
				case (int)DonkuQuestCatagory.FeedFood:
					GoFeedFood(conn.Itemid);
					break;
				case (int)DonkuQuestCatagory.UsingFacility:
				case (int)DonkuQuestCatagory.MultiDonkuUsingFacility:
				case (int)DonkuQuestCatagory.Shower:
					// Item 67 is handled apart from facilities: it opens the bedroom scene only
					// when the current pet has no ExerciseId above zero and is not IsSleeped.
					switch (conn.Itemid)
					{
						case 67:
							if (PlayerDataManager.Instance.PlayerData.CurrentPet.ExerciseId > 0 || PlayerDataManager.Instance.PlayerData.CurrentPet.IsSleeped)
							{
								NotificationHelper.Instance.notice("Event/BusyPetEvent");
							}
							else
							{
								SceneManager.Instance.replaceScene("BedRoomScene");
							}
							break;
						default:
							// For an owned facility, two specific ids open fixed scenes and any
							// other id is interacted with through its farm handler; an unowned
							// facility opens the shop.
							if (GameWorld.Instance.farm.hasFacility(conn.Itemid))
							{
								if (conn.Itemid == 11)
								{
									SceneManager.Instance.replaceScene("MiniGame2Select");	
								}
								else if (conn.Itemid == 10)
								{
									SceneManager.Instance.replaceScene("MiniGame3Start");	
								}
									
								else if ((FarmFacilityHandler)GameWorld.Instance.farm.FindInstance(conn.Itemid).Handler != null)
								{
									hideCallBack();
									
									((FarmFacilityHandler)GameWorld.Instance.farm.FindInstance(conn.Itemid).Handler).Interact(0);	

								}
							}
							else
							{
								showBuyFacilty(conn.Itemid);
							}
							break;
					}
					break;
				case (int)DonkuQuestCatagory.BuyFacility:
					showBuyFacilty(conn.Itemid);
					break;
				case 6:
					if (GameWorld.Instance.farm.hasFacility(901))
					{
						SceneManager.Instance.replaceScene("GymRoomScene");
					}
					else
					{
						showBuyFacilty(901);
					}
					break;
				case (int)DonkuQuestCatagory.BuyEgg:
					GoBuyEgg(conn.Itemid);
					break;
				case 10:
					if (GameWorld.Instance.CallDonku())
					{
						GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeCloseUp;
						hideCallBack();

					}
					break;
				case 11:

					if (NativeUtils.hasAuthorizeCamera())
					{
						SceneManager.Instance.replaceScene("SelfieScene");	
					}
					else
					{
						// Without camera permission the player is asked first; only button 1
						// starts the permission flow, which is passed the selfie scene name.
						HUD ar = HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/148"),HUD.HUDType.kTrueFalse);
						ar.OnAlertButtonDidClickEvent +=
							delegate(HUD name, int button)
						{
							if (button == 1)
							{
								NativeUtils.OpenCameraAuth("SelfieScene");	
							}
						};
						ar.push();
					}
	
					break;
				case 14:
					var nextExtensions = GameWorld.Instance.farm.GetNextAvailableExtensionId();
					showBuyFacilty(nextExtensions);
					break;
				}
			}
		}

		/// <summary>
		/// Opens the shop HUD with the given item ids and needs at least one id, since items[0] is
		/// read. When the first id is a building, it also subscribes OnBuyFaciltiyCallback to a
		/// notification named after that id, so buying the building reruns OnClickGO.
		/// </summary>
		private void showBuyFacilty(params int[] items)
		{
			hideCallBack();
			HUD buyHUD = HUDController.createHUD(string.Empty, string.Empty, "ShopHUD", HUD.HUDType.kCustom, Utils.dictionaryWithKeyValues("items", items));
			buyHUD.push();

			var itemData = StaticDataManager.Instance.GetItemData(items[0]);
			if (itemData != null && itemData.Type == (int)ItemData.ItemType.kBuilding)
			{
				NotificationHelper.Instance.register("Event/QuestCompulsoryFarmEvent/" + items[0], OnBuyFaciltiyCallback);
			}

		}

		/// <summary>
		/// The payload must be a boxed int. For a building id this reruns OnClickGO and then
		/// unsubscribes from that item's notification.
		/// </summary>
		private void OnBuyFaciltiyCallback(object id)
		{
			int pursetItemid = (int) id;
			ItemData itemData = StaticDataManager.Instance.GetItemData(pursetItemid);
			if (itemData.Type == (int) ItemData.ItemType.kBuilding)
			{
				OnClickGO();
				NotificationHelper.Instance.unregister("Event/QuestCompulsoryFarmEvent/" + pursetItemid, OnBuyFaciltiyCallback);
			}
		}

		/// <summary>
		/// Scans farm data for entries producing itemid. The count is overwritten by each owned
		/// match, so it is the count of the last match, not a total, while the instance is the
		/// first one found. With enough items the farm camera aims at that instance; otherwise item
		/// 903's handler is used if built, else the shop opens for it.
		/// </summary>
		private void GoHarvest(int itemid, int count)
		{
			bool fidiffood = false;
			int numdiffood = 0;

			FarmManager fmanager = GameWorld.Instance.farm;
			Builder.FarmItemInstance instance = null;
			foreach (var f in StaticDataManager.Instance.FarmData)
			{
				if (f.foodId == itemid)
				{
					if (fmanager.HasItem(f.ID))
					{
						fidiffood = true;
						numdiffood = fmanager.CountItem(f.ID);
						if(!instance)
							instance = fmanager.FindInstance(f.ID);
					}
				}
			}

			if (fidiffood && numdiffood >= count)
			{
				if(instance)
				{
					FarmCameraController cameraController = GameWorld.Instance.CameraLerp.GetCameraHandler(2) as FarmCameraController; 
					if(cameraController)
					{
						cameraController.Aim = instance.ContentTransform.position;
					}
					hideCallBack();
				}
			}
			else if (GameWorld.Instance.farm.FindInstance(903) != null)
			{
				if ((FarmGrowablePlaceholder)GameWorld.Instance.farm.FindInstance(903).Handler != null)
				{
					hideCallBack();
					
					((FarmGrowablePlaceholder)GameWorld.Instance.farm.FindInstance(903).Handler).Interact(0);	

				}
			}
			else
			{
				showBuyFacilty(903);
			}
		}

		/// <summary>
		/// Adds the quantity of every instance; an empty list gives 0.
		/// </summary>
		private int SumItemCount(List<ItemInstance> iteminstance)
		{
			int result = 0;
			for (int i = 0; i < iteminstance.Count; i++)
			{
				result += iteminstance[i].quantity;
			}

			return result;
		}

		/// <summary>
		/// When none of the group's food is in the inventory, a non-baby pet is sent to the shop
		/// for the group's foods minus item 76, and a baby pet to the meal screen. When any food is
		/// held, the meal screen opens.
		/// </summary>
		private void GoFeedFoodByGroup(int groupID)
		{
			List<Food> foods = StaticDataManager.Instance.getFoodsByGroup(groupID);
			List<ItemInstance> iteminstances =
				PlayerInventory.Instance.GetItemsInstance(foods.Select(d => d.ID).ToArray());

			var foodids = foods.Select(f => f.ID).ToArray();

			var count = SumItemCount(iteminstances);
			if (iteminstances.Count == 0 || count == 0)
			{
				if (PlayerDataManager.Instance.PlayerData.CurrentPet.growthState != McPetDef.McPetGrowthState.Baby)
				{
					List<int> foodidList = new List<int>(foods.Select(d => d.ID).ToList());
					if(foodidList.Contains(76))
					foodidList.Remove(76);
					foodids = foodidList.ToArray();

					showBuyFacilty(foodids);
				}
				else if (PlayerDataManager.Instance.PlayerData.CurrentPet.growthState ==
				         McPetDef.McPetGrowthState.Baby)
				{
					NotificationHelper.Instance.notice("Event/DonkuShowFoodMealEvent");
				}
				
			}
			else
			{
				// goto feed page.
				NotificationHelper.Instance.notice("Event/DonkuShowFoodMealEvent");
			}

		}

		/// <summary>
		/// Item 76 passes even with zero stock, but only a baby pet with a successful CallDonku
		/// enters kGameModeFeedMilk; otherwise an alert shows. Other items need stock and a
		/// successful CallDonku to open the feed UI with that item selected.
		/// </summary>
		private void GoFeedFood(int itemid)
		{
			int count = PlayerInventory.Instance.GetItemCount(itemid);
			if (count <= 0 && itemid != 76)
			{
				NotificationHelper.Instance.notice("Event/FoodNotEnoughEvent");
			}
			else
			{
				if (itemid == 76 && PlayerDataManager.Instance.PlayerData.CurrentPet.growthState == McPetDef.McPetGrowthState.Baby)
				{
					if (GameWorld.Instance.CallDonku())
					{
						GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeFeedMilk;
					}
					else
						HUDController.createHUD(string.Empty , LanguageMgr.getText("common/alert/124"),HUD.HUDType.kConfirm).push();
				}
				else if (itemid == 76 && PlayerDataManager.Instance.PlayerData.CurrentPet.growthState != McPetDef.McPetGrowthState.Baby)
				{
					HUDController.createHUD(string.Empty , LanguageMgr.getText("common/alert/124"),HUD.HUDType.kConfirm).push();

				}
				else if (GameWorld.Instance.CallDonku())
				{
					ItemInstance instance = PlayerInventory.Instance.GetItemInstance(itemid);
					if (instance != null)
					{
						GameWorld.Instance.Scene.setUIMode(DonkuUIDef.UI_MODE.kFeedPet, Utils.dictionaryWithKeyValues("selectedItem", instance));
					}
				}
				else
					HUDController.createHUD(string.Empty , LanguageMgr.getText("common/alert/124"),HUD.HUDType.kConfirm).push();
				

			}
		}

		/// <summary>
		/// Opens the egg shop when the farm already holds the item, otherwise the shop for that
		/// item.
		/// </summary>
		private void GoBuyEgg(int itemid)
		{
			if (GameWorld.Instance.farm.FindInstance(itemid) != null)
			{
				SceneManager.Instance.replaceScene("EggShop");
			}
			else
			{
				showBuyFacilty(itemid);
			}
		}


		/// <summary>
		/// Ignores the condition and follows the same item 903 path as GoHarvest's fallback.
		/// </summary>
		private void GoGrowFood(QuestCondition conn)
		{
			
			if (GameWorld.Instance.farm.FindInstance(903) != null)
			{
				if ((FarmGrowablePlaceholder)GameWorld.Instance.farm.FindInstance(903).Handler != null)
				{
   					hideCallBack();
					
					((FarmGrowablePlaceholder)GameWorld.Instance.farm.FindInstance(903).Handler).Interact(0);	

				}
			}
			else
			{
				showBuyFacilty(903);
			}

		}

		private void hideCallBack()
		{
		}
	}
}
