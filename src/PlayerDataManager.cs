/*
 * Keeps the single in-memory copy of the player's game data, profile and extra data, and moves
 * them between three text files and the server. load reads all three files, parses them the first
 * time only, registers the data's scheduler and logs totals to analytics. If parsing fails it
 * falls back to blank objects. save writes the same three files back and then asks the API to
 * upload, but only once the profile is filled in. SetPlayerData is the one place where the data
 * object is swapped, so the old object's scheduler is always unregistered first.
 */
using System;
using LitJson;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using UnityEngine;

public class PlayerDataManager
{
	/// <summary>
	/// Stays null until load, loadPlayerData or createNewData runs, and save does nothing while it
	/// is null.
	/// </summary>
	private PlayerData _playerData;
	private PlayerProfile _PlayerProfile;
	/// <summary>
	/// Starts as an empty instance, so callers can read ExtraPlayerData before any load.
	/// </summary>
	private ExtraPlayerData _ExtraPlayerData = new ExtraPlayerData ();

	/// <summary>
	/// Stored in PlayerPrefs under "uuid" by every save that gets past the profile checks.
	/// </summary>
	public string playerUid = string.Empty;

	public PlayerDataManager ()
	{
	}

	/// <summary>
	/// Created lazily on the first read of Instance and reused afterwards.
	/// </summary>
	private static PlayerDataManager _instance = null;
	public static PlayerDataManager Instance {
		get { 
			if (_instance == null) {
				_instance = new PlayerDataManager ();
			}

			return _instance;
		}
	}

	public ExtraPlayerData ExtraPlayerData {
		get { 
			return _ExtraPlayerData;
		}
	}

	public PlayerData PlayerData {
		get {
			return _playerData;
		}
	}

	public PlayerProfile PlayerProfile {
		get {
			return _PlayerProfile;
		}

		set {
			_PlayerProfile = value;
		}
	}

	/// <summary>
	/// Passing the object already held does nothing. Otherwise the old object's scheduler is
	/// unregistered so it stops running, and null is replaced by a blank PlayerData. Callers pass
	/// false when they still have to parse into the object, and register the scheduler themselves
	/// afterwards.
	/// </summary>
	private void SetPlayerData(PlayerData newPlayerData, bool registerScheduler)
	{
		if (_playerData != null) 
		{
			if (_playerData == newPlayerData) 
			{
				return;
			}

			_playerData.UnregisterScheduler ();
		}

		_playerData = newPlayerData ?? new PlayerData();

		if(registerScheduler)
		{
			_playerData.RegisterScheduler ();
		}
	}

	public void save ()
	{
		if (_playerData == null) {
			return;
		}

		// Skips saving while the profile looks unfinished, for example an empty name, a height of
		// 9.5 or a weight of 4, so half-entered data never overwrites the files.
		if (string.IsNullOrEmpty(_PlayerProfile.Name) || _PlayerProfile.Height < 10f || _PlayerProfile.Weight < 5f) {
			return;
		}
		
		FileUtils.Instance.writeTextFile (_playerData.ToJSONString (), "playerData", ".txt");
		FileUtils.Instance.writeTextFile( _PlayerProfile.ToJSONString(), "playerProfile", ".txt" );
		FileUtils.Instance.writeTextFile( _ExtraPlayerData.ToJSONString(), "extraPlayerData", ".txt" );
		PlayerPrefs.SetString ("uuid", playerUid);
		// Runs after the files are written, and returns at once when offline or when sync is
		// paused.
		UploadProfile ();
	}

	public void load (bool createIfNotExists = true)
	{
		string str = FileUtils.Instance.loadTextFile ("playerData", ".txt");
		string str2 = FileUtils.Instance.loadTextFile( "playerProfile", ".txt" );
		string str3 = FileUtils.Instance.loadTextFile( "extraPlayerData", ".txt" );

		// An empty playerData text counts as no save. It creates new data only when
		// createIfNotExists is true, and otherwise leaves the current state alone.
		if (str.Length > 0) 
		{
			try 
			{
				// Only the first successful load parses the files. Later calls keep the in-memory
				// data and just log the text.
				if (_playerData == null) 
				{
					// The scheduler stays unregistered here and is registered only after parse and
					// initAfterLoad have run.
					SetPlayerData (null, false);
					
					Debug.Log ("Load Data from file...");
					_playerData.parse (str);
					_PlayerProfile = new PlayerProfile (str2);
					_playerData.initAfterLoad();
					_playerData.RegisterScheduler();
					_ExtraPlayerData = new ExtraPlayerData(str3);
					AnalyticsManager.LogAC("PLAYER_TOTAL_RUNNING_DISTANCE", Convert.ToString(Instance.PlayerProfile.TotalRun));  //สะสมการวิ่งทั้งหมด(ระยะทาง)
					AnalyticsManager.LogAC("PLAYER_TOTAL_STEP", Convert.ToString(Instance.PlayerProfile.TotalStepCount));//จำนวน Step รวม
					// Days since the profile was created, as a fractional double turned into a
					// string.
					AnalyticsManager.LogAC("PLAYER_TOTAL_PLAYED", Convert.ToString((DateTime.UtcNow - Instance.PlayerProfile.CreateDate).TotalDays) );//จำนวนวันทั้งหมดที่เล่น
					AnalyticsManager.LogAC("PLAYER_TOTAL_RAISE", Convert.ToString(Instance.PlayerProfile.TotalDonkuRased));//จำนวนองค์คูคุ เพาะ

					// Runs last because it reads the current pet that was just parsed.
					HandleMilkBottle ();
				}
				Debug.Log ("Load : " + str);
			}
			catch (Exception e) 
			{
				// Any parse failure replaces all three objects with blank ones, with the scheduler
				// registered. The next save then overwrites the old files.
				Debug.LogError (e);

				SetPlayerData (null, true);
				_PlayerProfile = new PlayerProfile ();
				_ExtraPlayerData = new ExtraPlayerData();

				Debug.Log ("Parse JSON Error. New Data will be created.");
			}
		} 
		else if (createIfNotExists)
		{
			createNewData();
		}
	}

	/// <summary>
	/// An Egg or Baby pet gets milk added, and any other growth state has it removed. With no
	/// current pet, nothing happens.
	/// </summary>
	public void HandleMilkBottle()
	{
		if (_playerData.CurrentPet == null) {
			return;
		}

		if (_playerData.CurrentPet.growthState != McPetDef.McPetGrowthState.Baby && _playerData.CurrentPet.growthState != McPetDef.McPetGrowthState.Egg) {
			PlayerInventory.Instance.RemoveMilk ();
		} else {
			PlayerInventory.Instance.AddMilk ();
		}
	}

	/// <summary>
	/// Always replaces the current data, even after a load, and leaves the profile and extra data
	/// untouched.
	/// </summary>
	public void loadPlayerData( JsonData jsonData )
	{
		Debug.Log("Load Player Data");
		SetPlayerData (null, false);
		_playerData.parse( jsonData );
		_playerData.initAfterLoad();
		_playerData.RegisterScheduler();

	}
	
	public void loadPlayerProfile( JsonData jsonData )
	{
		_PlayerProfile = new PlayerProfile( jsonData );
	}

	public void createNewData()
	{
		SetPlayerData (null, true);
		_PlayerProfile = new PlayerProfile();
		_ExtraPlayerData = new ExtraPlayerData();
		// Fresh data starts with milk added, which matches the Egg/Baby case in HandleMilkBottle.
		PlayerInventory.Instance.AddMilk ();
		Debug.Log ("New Data.");
	}

	/// <summary>
	/// True once the player data holds at least one pet. It does not look at PlayerProfile.
	/// </summary>
	public bool hasProfile {
		get 
		{
			return _playerData.PetList.Count > 0;
		}
	}

	public bool hasPlayerProfile {
		get 
		{
			return _PlayerProfile.Name.Length > 0;
		}
	}

	public void UploadProfile()
	{
		if (!LoginHandler.onlineMode || LoginHandler.pauseSync) {
			return;
		}

		APIManager.getInstance ().requestUploadProfile ();
		APIManager.getInstance ().requestUploadPlayerData ();
	}
}
