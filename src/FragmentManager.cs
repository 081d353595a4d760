/*
 * Polls Unity's location service every frame and moves it through start, an initialization timeout
 * and running. When the device has moved far enough since the last sync, it asks the server, after
 * login, for neighbouring fragment points and caches them by coordinate. Status changes, the start
 * of a sync and plain position updates go out through the three events. Other code reads cached
 * points with GetFragmentData or GetAllFragmentData and clears a collected extra item with
 * ConsumeExtraItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class FragmentManager : MonoBehaviour
{
	// Constants
	const float refreshTheshold = 0.01f;

	// Structures
	private struct FragmentData
	{
		public int fragment;
		public string fragmentId;
		public int extraItem;
		public float distance;
		public float radius;
		public DateTime extraItemDisappearTime;
	}

	// Location Service
	private LocationService locationService;

	// Https
	private APIManager api;

	// The status checking for location service data
	private LocationServiceStatus lastStatus;
	/// <summary>
	/// Set by StartService; CheckInitalize compares the elapsed time against initializationTime,
	/// which is 20 seconds.
	/// </summary>
	private DateTime startTime;
	private TimeSpan initializationTime;
	private MutableLocationInfo prevLocationInfo;
	private MutableLocationInfo lastSyncLocation;
	/// <summary>
	/// False until the first accepted reading, so that reading always triggers a server request.
	/// </summary>
	private bool hasSyncLocation;
	private bool tryStartService;

	// Collection
	private readonly Dictionary<GeoPoint, FragmentData> dataCollection = new Dictionary<GeoPoint, FragmentData>();

	// Delegations
	public event Action<LocationServiceStatus> OnStatusUpdated;
	public event Action OnBeginUpdateData;
	public event Action<DateTime, MutableLocationInfo> OnLocationUpdated;

	// Properties
	public LocationServiceStatus Status
	{
		get { return lastStatus; }
	}

	public FragmentPointData GetFragmentData(float longitude, float latitude)
	{
		FragmentData tmpData;
		GeoPoint key = new GeoPoint(longitude, latitude);

		// A missing key leaves tmpData at its default, so an unknown coordinate returns a point
		// with zero counts and a null id.
		dataCollection.TryGetValue(key, out tmpData);

		return Group(key, tmpData);
	}

	public IEnumerable<FragmentPointData> GetAllFragmentData()
	{
		// Drops points that have neither a fragment nor an extra item left to collect.
		return dataCollection.Where(kv => kv.Value.extraItem != 0 || kv.Value.fragment != 0). // 没有物件可以领取的位置
		                      Select(kv => Group(kv.Key, kv.Value));
	}

	void Awake()
	{
		locationService = Input.location;
		api = APIManager.getInstance();
	}

	void OnEnable()
	{
		// Only arms the start; the service itself is started by Update when its status reads
		// Stopped.
		if (NativeUtils.CheckLocationSettings())
		{
			tryStartService = true;
		}
		else
		{
			Debug.LogError("Location Service is disabled by user.");
			CheckStatusChanged(LocationServiceStatus.Failed);
		}
	}

	void OnDestroy()
	{
		if (locationService.status == LocationServiceStatus.Running)
		{
			locationService.Stop();
		}

		LoginHandler.CancelLoginCallback();
	}

	void Update()
	{
		switch (locationService.status)
		{
			case LocationServiceStatus.Stopped:
				CheckStatusChanged(LocationServiceStatus.Stopped);
				StartService();
				break;
			case LocationServiceStatus.Initializing:
				CheckStatusChanged(LocationServiceStatus.Initializing);
				CheckInitalize();
				break;
			case LocationServiceStatus.Running:
				// The location runs before the status check, so on the first Running frame
				// OnLocationUpdated handlers can fire before OnStatusUpdated reports Running.
				CheckLocationChanged(locationService.lastData);
				CheckStatusChanged(LocationServiceStatus.Running);
				break;
			case LocationServiceStatus.Failed:
				CheckStatusChanged(LocationServiceStatus.Failed);
				break;
		}
	}

	void StartService()
	{
		if (!tryStartService)
		{
			return;
		}

		if (!NativeUtils.CheckLocationSettings())
		{
			return;
		}

		if (locationService.status != LocationServiceStatus.Stopped)
		{
			return;
		}

		// Asks Unity for 2 m desired accuracy and updates after 0.1 m of movement.
		locationService.Start(2f, 0.1f);
		initializationTime = TimeSpanAccurate.FromSecond(20.0);
		startTime = DateTime.UtcNow;
	}

	void CheckInitalize()
	{
		if (locationService.status != LocationServiceStatus.Initializing)
		{
			return;
		}

		// After 20 seconds of initializing, the service stops and this component disables itself.
		// Clearing tryStartService keeps the Stopped branch from restarting it until OnEnable arms
		// it again.
		if (DateTime.UtcNow - startTime >= initializationTime)
		{
			locationService.Stop();
			tryStartService = false;
			enabled = false;
		}
	}

	void CheckStatusChanged(LocationServiceStatus currentStatus)
	{
		// Events fire only on a change. A status equal to lastStatus's initial default is
		// therefore not reported until some other status has been seen.
		if (currentStatus == lastStatus)
		{
			return;
		}

		lastStatus = currentStatus;

		if (OnStatusUpdated != null) OnStatusUpdated(currentStatus);
		
		Debug.LogFormat("Update status: {0}", currentStatus);
	}

	void CheckLocationChanged(MutableLocationInfo locationInfo)
	{
		// Location check
		if (locationInfo.timestamp <= prevLocationInfo.timestamp || prevLocationInfo.coord == locationInfo.coord)
		{
			return;
		}

		// Only a reading that is newer than, and at a different coordinate from, the previous one
		// gets here.
		prevLocationInfo = locationInfo;
		
		// Should refresh neighbours info?
		if (!hasSyncLocation || GeoPoint.Distance(lastSyncLocation.coord, locationInfo.coord, 6371.0088) > refreshTheshold)
		{
			// The radius 6371.0088 is the mean Earth radius in kilometres, so the 0.01 threshold
			// is about 10 metres from the last synced point.
			hasSyncLocation = true;
			
			if (OnBeginUpdateData != null) OnBeginUpdateData();

			// Set before the request completes, so readings taken while the request is pending
			// compare against where it was sent.
			lastSyncLocation = locationInfo;

			// If login is needed and fails, the scene is left instead of syncing.
			LoginHandler.RequestLoginIfNeeded(
				() => { api.requestFragmentNeighbour(locationInfo.longitude, locationInfo.latitude, UpdateData); },
				() =>
				{
					SceneManager.Instance.backScene();
				});
		}
		else
		{
			// Location Update
			if (OnLocationUpdated != null) OnLocationUpdated(DateTimeHelper.FromUnixTime(locationInfo.timestamp), locationInfo);
		}
	}

	/// <summary>
	/// Merges a server response into the cache. Coordinates absent from the response keep their old
	/// entries, and an entry that already exists keeps its extraItem and disappear time. Afterwards
	/// it raises OnLocationUpdated with prevLocationInfo, which may be newer than the location the
	/// request was sent from.
	/// </summary>
	void UpdateData(IEnumerable<FragmentPointData> pointData)
	{
		PlayerData player = PlayerDataManager.Instance.PlayerData;

		foreach (FragmentPointData data in pointData)
		{
			FragmentData tmpData;

			// Cache
			if (!dataCollection.TryGetValue(data.coordinate, out tmpData))
			{
				// A new entry starts with no extra item.
				tmpData.extraItem = 0;
				tmpData.extraItemDisappearTime = DateTime.MinValue;
			}

			tmpData.distance = data.distance;
			tmpData.radius = data.radius;
			tmpData.fragmentId = data.fragmentId;
			// Fragments the player already owns are stored as 0, so GetAllFragmentData hides the
			// point unless an extra item remains.
			tmpData.fragment = player.HasFragment(data.fragmentId) ? 0 : data.fragment;

			// FragmentData is a struct, so the modified copy has to be written back into the
			// dictionary.
			dataCollection[data.coordinate] = tmpData;
		}

		// Location Update
		if (OnLocationUpdated != null) OnLocationUpdated(DateTimeHelper.FromUnixTime(prevLocationInfo.timestamp), prevLocationInfo);
	}

	public void ConsumeExtraItem(float longitude, float latitude)
	{
		GeoPoint key = new GeoPoint(longitude, latitude);
		FragmentData tmpData;

		// Does nothing for an uncached coordinate; for a cached one the copy is changed and stored
		// again.
		if (dataCollection.TryGetValue(key, out tmpData))
		{
			tmpData.extraItem = 0;
			tmpData.extraItemDisappearTime = DateTime.MinValue;
			dataCollection[key] = tmpData;
		}
	}

	private static FragmentPointData Group(GeoPoint key, FragmentData value)
	{
		return new FragmentPointData
		{
			coordinate = key,
			distance = value.distance,
			radius = value.radius,
			fragment = value.fragment,
			fragmentId = value.fragmentId,
			extraItem = value.extraItem,
			extraItemDisappearTime = value.extraItemDisappearTime
		};
	}
}
