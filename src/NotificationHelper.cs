/*
 * Event-name constants and a process-wide publish/subscribe hub. Callers register an
 * Action<object> under a string name, notice invokes every callback registered for that name with
 * an optional payload, and unregister removes a callback. Lists are created lazily per name in a
 * Hashtable.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using SytaLor.Notification;
using UnityEngine;

/// <summary>
/// String keys passed to NotificationHelper.register and notice; a publisher and its listener must
/// use the same constant.
/// </summary>
public class NotificationDef
{
	public const string kQuestCoolDownEnd = "Event/QuestCoolDownEndEvent";
	public const string kQuestCompulsoryFarm = "Event/QuestCompulsoryFarmEvent";

	public const string kNetworkDidChangeEvent = "Event/NetworkDidChangeEvent";
	public const string kDonkuQuestComplete = "Event/DonkuMissionCompleteEvent";
	public const string kDonkuCompulsoryQuestComplete = "Event/DonkuCompulsoryQuestCompleteEvent";
	public const string kDonkuShowFoodMeal =  "Event/DonkuShowFoodMealEvent";

	//gold and game not enough
	public const string kGemsNotEnoughEvent = "Event/GemsNotEnoughEvent";
	public const string kCoinsNotEnoughEvent = "Event/CoinsNotEnoughEvent";
	//The environment and hygiene
	public const string kEnableBathEvent = "Event/EnableBathEvent";
	//condition immediately
	public const string kFirstAidFirstEvent = "Event/FirstAidFirstEvent";
	//rasio
	public const string kWaterNotEnoughEvent = "Event/WaterNotEnoughEvent";
	public const string kFoodNotEnoughEvent = "Event/FoodNotEnoughEvent";
	//busy state 
	public const string kBusyPetEvent ="Event/BusyPetEvent";
	public const string kBlockWayEvent = "Event/BlockWayEvent";
	
	public const string kAllQuestFinishedEvent = "Event/AllQuestFinished";
	
	public const string kCheckNetworkEvent = "Event/CheckNetwork";
	
	//state menu show
	public const string kIsHungryEvent = "Event/isHungeyEvent";
	public const string kIsSickEvent = "Event/isSickEvent";
	public const string kIsUnhappyEvent = "Event/isUnhappyEvent";
	public const string kIsSleepEvent = "Event/isSleepEvent";
	
	//state menu close
	public const string kIsHungryFinishEvent = "Event/isHungryFinishEvent";
	public const string kIsSickFinishEvent = "Event/isSickFinishEvent";
	public const string kIsUnhappyFinishEvent = "Event/isUnhappyFinishEvent";
	public const string kIsSleepFinishEvent = "Event/isSleepFinishEvent";

    // Web socket event names
    public const string kEventSocketConnected = "net/socket/connected";
    public const string kEventSocketDisconnected = "net/socket/disconnected";
    public const string kEventSocketRecivedMessage = "net/socket/received";

    public const string kEventChatUserList = "net/socket/chat/userlist";
    public const string kEventChatReceive = "net/socket/chat/receive";
    public const string kEventChatBoardcast = "net/socket/chat/boardcast";

}

public class NotificationHelper
{
	/// <summary>
	/// Created lazily on the first Instance access and shared from then on.
	/// </summary>
	private static NotificationHelper mNotificationHelper = null;
	private Hashtable mapper = new Hashtable();
	
	public NotificationHelper()
	{
	}
	
	public static NotificationHelper Instance
	{
		get
		{
			if (mNotificationHelper == null)
			{
				mNotificationHelper = new NotificationHelper();
			}
			return mNotificationHelper;
		}
	}
	
	/// <summary>
	/// Returns false and adds nothing if the same delegate is already registered, so a callback
	/// runs at most once per notice.
	/// </summary>
	public bool register(string eventName, Action<object> callback)
	{
		List<Action<object>> l = getNotificationEventList (eventName);

		if (!l.Contains (callback))
		{
			l.Add (callback);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns false when the callback was not registered. Looking up an unknown name still creates
	/// an empty list for it.
	/// </summary>
	public bool unregister(string eventName, Action<object> callback)
	{
		List<Action<object>> l = getNotificationEventList (eventName);
		
		if (l.Contains (callback))
		{
			l.Remove (callback);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Always returns a list, creating and storing an empty one for a new name, so callers never
	/// get null.
	/// </summary>
	private List<Action<object>> getNotificationEventList(string eventName)
	{
		List<Action<object>> l = null;
		
		if (mapper.ContainsKey(eventName))
		{
			l = mapper[eventName] as List<Action<object>>;
		}
		
		else
		{
			l = new List<Action<object>>();
			
			mapper.Add(eventName, l);
		}
		
		return l;
	}

	public void notice(string eventName, object data = null)
	{
		// Callbacks run from a copy of the list, so a callback can register or unregister during
		// dispatch without changing the list being enumerated.
		var feedback = new List<Action<object>> (getNotificationEventList (eventName));

		if (null != feedback && feedback.Count > 0)
		{
			foreach (var L in feedback)
			{
				// Null entries in the list are skipped.
				if (null != L)
				{
					L (data);
				}
			}
		}
	}
}
