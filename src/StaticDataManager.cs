/*
 * Loads the game's static tables from the database "db" into memory at startup and then serves
 * them through lookup methods. initData opens the connection, runs every loader in a fixed order,
 * closes the connection, then loads one more sprite atlas and registers a listener. Some loaders
 * fill this class's own dictionaries and lists; others pass rows on to other singletons such as
 * the evolution rules, quest, achievement, language, setting and sprite controllers. Items of
 * every type share _allItemDict, keyed first by Item.type and then by item id, next to
 * dictionaries for each type. Many getters return null or an empty result for unknown ids instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Donku.Quest.Controller;
using Donku.Quest.Model;
using LitJson;
using UnityEngine;

public class StaticDataManager
{
	/// <summary>
	/// A JSON object whose values are all strings; each is "2,2" except dirtness, which is "-1".
	/// </summary>
	public const string defaultAttr = 
		"{\"agreeableness\":\"2,2\","
		+ "\"conscientiousness\":\"2,2\","
		+ "\"dirtness\":\"-1\","
		+ "\"extraversion\":\"2,2\","
		+ "\"happiness\":\"2,2\","
		+ "\"neuroticism\":\"2,2\","
		+ "\"obesity\":\"2,2\","
		+ "\"openness\":\"2,2\","
		+ "\"sleepness\":\"2,2\","
		+ "\"statiation\":\"2,2\","
		+"\"death\":\"2,2\"}";

	public StaticDataManager ()
	{
	}

	private static StaticDataManager _instance = null;

	/// <summary>
	/// Created lazily on first access; the constructor is public, so this property is not the only
	/// way to get an instance.
	/// </summary>
	public static StaticDataManager Instance {
		get {
			if (_instance == null) {
				_instance = new StaticDataManager ();
			}
			return _instance;
		}
	}

	private float version = 1.0f;

	/// <summary>
	/// Reads the version saved in PlayerPrefs under "DBversion"; when that key has never been set,
	/// the field's 1.0 is returned.
	/// </summary>
	public  float GetDBVersion() {
		return PlayerPrefs.GetFloat ("DBversion", version);
	}

	/// <summary>
	/// The order matters: ExtractFarmRegionItemData reads the type 4 bucket that initExtraItemData
	/// fills, so it must run after it. Every loader must also run between connect and close,
	/// because each one queries through the open DBAccess connection.
	/// </summary>
	public void initData ()
	{
		
		DBAccess.Instance.connect ("db");
		initDonku ();
		initFood ();
		initFarmData ();
		initFacility ();
		initExtraItemData ();
		ExtractFarmRegionItemData();
		initDGSetting ();
		initAchievement ();
		initLanguage ();
		InitMusicGameData ();
		InitEggShopData ();
		InitPlayerLevels ();
		InitFishData ();
        initDonkuQuest();
        initCCSprite();
        InitTipsData();
        InitFragmentConverter();
        InitPlinkoData();
        InitLvUpRewardData();
        DBAccess.Instance.close();
        CCSpriteController.Instance.loadSpriteAltas("UI/UI03_home");
        DonkuCommonListener.Instance.registerListener();
    }

    /// <summary>
    /// Keeps one reward per level: if two rows share a level, the first row returned wins and later
    /// ones are ignored.
    /// </summary>
    private void InitLvUpRewardData()
    {
        var rows = DBAccess.Instance.ExecuteCommandRaw("SELECT * FROM LvupReward");
        foreach (DBAccess.RawEntry row in rows)
        {
            var lv = row.GetInteger("lv", 0);
            var itemid = row.GetInteger("itemid", 0);
            var count = row.GetInteger("count", 0);

            if (!_lvUpData.ContainsKey(lv))
            {
                _lvUpData.Add(lv, new LvUpRewardData(lv, itemid, count));
            }
        }
    }

    /// <summary>
    /// Groups rewards by slot id and keeps every row, in the order returned. For example, three
    /// rows with slotid 2 give _plinkoData[2] a list of three entries.
    /// </summary>
    private void InitPlinkoData()
    {
        var rows = DBAccess.Instance.ExecuteCommandRaw("SELECT * FROM PlinkoReward");
        foreach (DBAccess.RawEntry row in rows)
        {
            int id = row.GetInteger("id", 0);
            int itemId = row.GetInteger("itemid", 0);
            int count = row.GetInteger("count", 0);
            int slotId = row.GetInteger("slotid", 0);
            int conditionMoney = row.GetInteger("conditionMoney", 0);
            var data = new PlinkoStaticData(id, itemId, count, slotId, conditionMoney);
            if (!_plinkoData.ContainsKey(slotId))
            {
                _plinkoData.Add(slotId, new List<PlinkoStaticData>());
            }
            _plinkoData[slotId].Add(data);
        }
    }

    /// <summary>
    /// Groups tips by their group column. The first row of a group creates that group's list, and
    /// every row is then appended to it.
    /// </summary>
    private void InitTipsData()
    {
        var fullData = DBAccess.Instance.ExecuteCommandRaw("SELECT * FROM Tips");
        foreach (DBAccess.RawEntry row in fullData)
        {
            int id = row.GetInteger("id", 0);
            int group = row.GetInteger("group", 0);
            string img = row.GetString("img", string.Empty);
            float minSize = row.GetFloat("minsize", 0);
            if (_tipsData.ContainsKey(group))
            {
                _tipsData[group].Add(new TipsStaticData(id, group, img, minSize));
            }
            else
            {
                _tipsData.Add(group, new List<TipsStaticData>());
                _tipsData[group].Add(new TipsStaticData(id, group, img, minSize));
            }
        }
    }

    /// <summary>
    /// Each row names one sprite asset inside an asset bundle at relativePath. It is fetched from
    /// that bundle and loaded as an atlas into CCSpriteController.
    /// </summary>
    private void initCCSprite()
    {
        var convos = DBAccess.Instance.ExecuteCommandRaw("SELECT * FROM CCSprite");
        foreach (DBAccess.RawEntry convo in convos)
        {
            string name = convo.GetString("name", string.Empty);
            string relativePath = convo.GetString("relativePath", string.Empty);

            Debug.Log($"Load Sprite {relativePath}/{name}");
            CCSpriteController.Instance.loadSpriteAltas(AAssetBundleController.Instance.GetBundleAssets<Sprite>(relativePath, name));
        }
    }

    /// <summary>
    /// Builds the whole quest dictionary first and hands it to QuestManager in a single call. A
    /// duplicate quest id makes Dictionary.Add throw before the hand-off happens.
    /// </summary>
    private void initDonkuQuest()
    {
        var quests = new Dictionary<int, DonkuQuest>();
        var rows = DBAccess.Instance.ExecuteCommandRaw("SELECT * FROM Quest");

        foreach (DBAccess.RawEntry row in rows)
        {
            int id = row.GetInteger("id", 0);
            int code = row.GetInteger("code", 0);
            var order = row.GetInteger("order", 0);
            var content = row.GetString("content", string.Empty);
            int category = row.GetInteger("category", 0);
            var condition = row.GetString("condition", string.Empty);
            var expReward = row.GetInteger("xp_reward", 0);
            var coinReward = row.GetInteger("coin_reward", 0);
            var gemReward = row.GetInteger("gem_reward", 0);
            var questPoolType = row.GetInteger("type", 0);
            var priority = row.GetInteger("priority", 0);
            var displayConditionJson = row.GetString("display_condition", string.Empty);

            DonkuQuest quest = new DonkuQuest(id, string.Empty, content, condition, expReward, coinReward, gemReward, code, order, category, priority);
            // The integer type column is cast straight to DonkuQuestPool, so its values must match
            // that enum's members.
            quest.parseDisplayCondition(displayConditionJson, (DonkuQuestPool)questPoolType);

            quests.Add(quest.Id, quest);
        }
        QuestManager.Instance.initData(quests);
    }

    /// <summary>
    /// Each row does three things: it registers an evolution rule under its growth state, it stores
    /// the model data keyed by its code string, and it maps its src name to its numeric code.
    /// Convert.ToInt32 throws if code is not an integer string.
    /// </summary>
    private void initDonku ()
	{
		
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM Donku");

		foreach (DBAccess.RawEntry row in rows) {

			int id = row.GetInteger ("id", 0);
			string code = row.GetString ("code", string.Empty);
			string src = row.GetString ("src", string.Empty);
			string evolRange = row.GetString ("evol_range", string.Empty);
			int growthState = row.GetInteger ("growthstate", 0);
			string whiteList = row.GetString("white_list", string.Empty);
			string blackList = row.GetString("black_list", string.Empty);
			
			DonkuEvolController.Instance.addEvolRules (growthState, new DonkuEvolController.EvolRule (Convert.ToInt32 (code), growthState, new DonkuEvolController.GrowthAttribute (evolRange), new DonkuEvolController.EvolParentGroup (evolRange)));
			
			McPetData data = new McPetData (id, code, src, whiteList, blackList);
			// Dictionary.Add throws when two rows share a code; the _petIdTable indexer below
			// instead lets the last row win for a repeated src.
			_petModelTable.Add (data.Code, data);
			
			_petIdTable [src] = Convert.ToInt32 (code);
		}
	}

	private void initFood ()
	{
		
		// Type 1 items joined to their Food row through Item.refid. Each food is stored both in
		// the food dictionary and in bucket 1 of _allItemDict.
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT `Item`.*, `eff_attri`, `feed`, `static`, `group` FROM `Item` INNER JOIN `Food` ON `Food`.`id` = `Item`.`refid` WHERE `type` = 1");

		foreach (DBAccess.RawEntry row in rows) {
			
			Food data = new Food (row);
			// Add throws on a duplicate food id, while the bucket assignment below just
			// overwrites.
			_allFoodDict.Add (data.ID, data);
			_allItemDict.GetOrConstruct (1) [data.ID] = data;
		}
	}

	private void initFacility ()
	{
		// Type 3 items joined to Facility. Facility.type is aliased to facilitytype so that it
		// does not clash with Item.type.
		var rows = DBAccess.Instance.ExecuteCommandRaw (
			"SELECT `Item`.*, `Facility`.`type` AS `facilitytype`, `ref_attri`, `time`, `water`, `max_ppl`,`max_quantity`, `multi_bonus_attri`, `static` FROM `Item` INNER JOIN `Facility` ON `Facility`.`id` = `Item`.`refid` WHERE `Item`.`type` = 3");
		foreach (DBAccess.RawEntry row in rows) {
			
			Facility data = new Facility (row);
            _facilityItemDict.Add (data.ID, data);
            _allItemDict.GetOrConstruct(3)[data.ID] = data;
		}
	}

	private void initFarmData ()
	{
		// Type 2 items joined to Farm; they are stored both as crop data and in bucket 2.
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT `Item`.*, `eff_attri`, `data` FROM `Item` INNER JOIN `Farm` ON `Farm`.`id` = `Item`.`refid` WHERE `type` = 2");
		foreach (DBAccess.RawEntry row in rows) {
			
			CropFoodData data = new CropFoodData (row);

            _farmItemDict.Add (data.ID, data);
            _allItemDict.GetOrConstruct(2)[data.ID] = data;
        }
	}

	private void InitEggShopData ()
	{
		// Type 6 items joined to EggShop and Donku, newest EggShop id first. Add throws if two
		// rows produce the same item id.
		var eggShops = DBAccess.Instance.ExecuteCommandRaw (
			"SELECT `Item`.*,`EggShop`.donku_id AS eggDonkuId,`Donku`.src AS donkuSrc FROM `Item` INNER JOIN `Donku` ON `Donku`.id = `EggShop`.donku_id INNER JOIN `EggShop` ON `EggShop`.donku_id  = `Item`.refid WHERE type = 6 order by EggShop.id desc");
		foreach (DBAccess.RawEntry row in eggShops)
		{
			EggShopData data = new EggShopData (row);
           
			_eggShopData.Add(data.ID, data);
			_allItemDict.GetOrConstruct (6)[data.ID] = data;
		}
	}

	/// <summary>
	/// Types 4 and 5 have no joined table, so they go only into the shared item dictionary, as
	/// plain ItemData.
	/// </summary>
	private void initExtraItemData ()
	{
		var rowsType4 =
			DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM `Item` WHERE `type` = 4");
		foreach (DBAccess.RawEntry row in rowsType4)
		{
			ItemData data = new ItemData (row);
			_allItemDict.GetOrConstruct (4)[data.ID] = data;
		}

		var rowsType5 =
			DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM `Item` WHERE `type` = 5");
		foreach (DBAccess.RawEntry row in rowsType5)
		{
			ItemData data = new ItemData (row);
			_allItemDict.GetOrConstruct (5)[data.ID] = data;
		}
	}

	/// <summary>
	/// Only type 4 items whose id divided by 100 gives 8 are regions, meaning ids 800 to 899.
	/// Integer division puts 805 in (805 / 100 = 8) and leaves 905 out. The indexer on
	/// _allItemDict[4] throws if no type 4 rows were loaded.
	/// </summary>
	private void ExtractFarmRegionItemData()
	{
		foreach (var row in _allItemDict[4])
		{
			if (row.Key / 100 != 8)
			{
				continue;
			}

			// The action JSON holds the region's x, y, w and h, plus "c", an array of two-element
			// [x, y] pairs that become the region's coordinates.
			var jsonData = row.Value.ActionJson;
			_farmRegionData[row.Key] = new IrregularFarmRegion(new FarmRegion(
				jsonData.GetChild("x").AsInt32(),
				jsonData.GetChild("y").AsInt32(),
				jsonData.GetChild("w").AsInt32(),
				jsonData.GetChild("h").AsInt32()
			), jsonData.GetChild("c").GetChilds()
				.Select(c => new Coordinate2D(c.GetChild(0).AsInt32(), c.GetChild(1).AsInt32()))
			);
		}
	}

	/// <summary>
	/// Game settings are stored by name using their release value. A repeated name makes Add throw.
	/// </summary>
	private void initDGSetting ()
	{
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM `GDSetting`");
		foreach (DBAccess.RawEntry row in rows) {
			
			string name = row.GetString ("name", string.Empty);
			row.GetFloat ("debug", 0);
			float release = row.GetFloat ("release", 0);

			GDSetting.datas.Add (name, release);
		}
	}

	/// <summary>
	/// Chooses the achievement class from the category, checking the named categories first. For
	/// other categories it falls back to Daily when type is 0 and OneTime otherwise.
	/// </summary>
	private void initAchievement ()
	{
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM `Acheivement`");
		foreach (DBAccess.RawEntry row in rows) {

			int id = row.GetInteger ("id", 0);
			string name = row.GetString ("name", string.Empty);
			string desc = row.GetString ("desc", string.Empty);
			int catagory = row.GetInteger ("catagory", 0);
			int type = row.GetInteger ("type", 0);
			string content = row.GetString ("content", string.Empty);
			int reward = row.GetInteger ("reward", 0);
			int order = row.GetInteger ("order", 0);

			BaseAchievement data;
			if (catagory == (int)AchievementController.AchievementCatagory.kAchCatagoryGYM) {
				data = new DailyAchievement (new AcheivementData (id, name, desc, catagory, type, reward, order, content));
			} else if (catagory == (int)AchievementController.AchievementCatagory.kAchCatagoryGAME) {
				data = new ForeverAchievement (new AcheivementData (id, name, desc, catagory, type, reward, order, content));
			} else if (catagory == (int)AchievementController.AchievementCatagory.kAchCatagoryINVITE) {
				data = new ForeverAchievement (new AcheivementData (id, name, desc, catagory, type, reward, order, content));
			} else if (catagory == 11) {
				data = new PeriodAchievement (new AcheivementData (id, name, desc, catagory, type, reward, order, content));
				if ((TimeSpanAccurate.ToAccurateSecondF (DateTime.Now - ((PeriodAchievement)data).StartDate) >= 0) && 
					(TimeSpanAccurate.ToAccurateSecondF (DateTime.Now - ((PeriodAchievement)data).EndDate) <= 0)) {
				} else {
					continue;
				}
			} else if (catagory == (int)AchievementController.AchievementCatagory.kAchCatagoryRATE) {
				data = new OneTimeAcheiement (new AcheivementData (id, name, desc, catagory, type, reward, order, content));
			} else if (catagory == (int)AchievementController.AchievementCatagory.kAchCatagoryVIDEO) {
				data = new VideoAchievement(new AcheivementData(id, name, desc, catagory, type, reward, order, content));
			} else if (type == 0) {
				data = new DailyAchievement(new AcheivementData(id, name, desc, catagory, type, reward, order, content));
			} else {
				data = new OneTimeAcheiement (new AcheivementData (id, name, desc, catagory, type, reward, order, content));
			}
			AchievementController.Instance.addDefaultAcheivementData (data);
		}
	}

	/// <summary>
	/// Each row registers four texts: the same key, with each language's suffix appended, maps to
	/// that language's column.
	/// </summary>
	private void initLanguage ()
	{
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM `Language`");

		foreach (DBAccess.RawEntry row in rows) {
			
			int id = row.GetInteger("id", 0);
			
			string key = row.GetString ("key", string.Empty);
			string englishValue = row.GetString ("en", string.Empty);
			string traditionalChineseValue = row.GetString ("tc", string.Empty);
			string simplifyChineseValue = row.GetString ("sc", string.Empty);
			string japaneseValue = row.GetString ("jp", string.Empty);

			LanguageMgr.Instance.addLanguageText (key + LanguageMgr.getSuffixByLang (LanguageMgr.LanguageType.LANG_EN), englishValue);
			LanguageMgr.Instance.addLanguageText (key + LanguageMgr.getSuffixByLang (LanguageMgr.LanguageType.LANG_TC), traditionalChineseValue);
			LanguageMgr.Instance.addLanguageText (key + LanguageMgr.getSuffixByLang (LanguageMgr.LanguageType.LANG_SC), simplifyChineseValue);
			LanguageMgr.Instance.addLanguageText (key + LanguageMgr.getSuffixByLang (LanguageMgr.LanguageType.LANG_JP), japaneseValue);
		}
	}

	/// <summary>
	/// Each song carries three star score thresholds and three BPM values taken from separate
	/// columns. A missing column becomes 0.
	/// </summary>
	private void InitMusicGameData ()
	{
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM `SongTable`");
		foreach (DBAccess.RawEntry row in rows)
		{
			int id = row.GetInteger ("id", 0);
			string name = row.GetString ("name", string.Empty);
			string style = row.GetString ("style", string.Empty);

			float difficulty = row.GetFloat ("difficulty", 0);
			int[] starScore = new int[3];
			starScore [0] = row.GetInteger ("star1_score", 0);
			starScore [1] = row.GetInteger ("star2_score", 0);
			starScore [2] = row.GetInteger ("star3_score", 0);

			string scr = row.GetString ("scr", string.Empty);
			int unlockLevel = row.GetInteger ("unlock", 0);

			int[] bpm = new int[3];
			bpm [0] = row.GetInteger ("Bpm", 0);
			bpm [1] = row.GetInteger ("Bpm2", 0);
			bpm [2] = row.GetInteger ("Bpm3", 0);
			
			_musicGameData.Add (id, new MusicStaticData (id, name, style, difficulty, starScore, bpm, scr, unlockLevel));
		}
	}

	/// <summary>
	/// Stores the exp of each row at its level through Helper.AllocateAndAssign. GetExperience
	/// later indexes this list by level.
	/// </summary>
	private void InitPlayerLevels ()
	{
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM `DonkuLevel`");
		foreach (DBAccess.RawEntry row in rows)
		{
			Helper.AllocateAndAssign (_plevelData, row.GetInteger ("level", 0), row.GetInteger ("exp", 0));
		}
		_plevelData.TrimExcess ();
	}

	/// <summary>
	/// Each fishing row becomes one entry holding an item id and three rates read from the baby,
	/// teen and mature columns.
	/// </summary>
	private void InitFishData ()
	{
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM `Fishing`");
		foreach (DBAccess.RawEntry row in rows)
		{
			_fishData.Add (new FishItemData (row.GetInteger ("item", 0), row.GetInteger ("baby_rate", 0), row.GetInteger ("teen_rate", 0), row.GetInteger ("mature_rate", 0)));
		}
		_plevelData.TrimExcess ();
	}

	/// <summary>
	/// Maps a fragment item id to the item it converts into and the quantity. The indexer lets the
	/// last row win for a repeated itemid.
	/// </summary>
	private void InitFragmentConverter ()
	{
		var rows = DBAccess.Instance.ExecuteCommandRaw ("SELECT * FROM `FragmentConverter`");
		foreach (DBAccess.RawEntry row in rows)
		{
			var id = row.GetInteger ("itemid", 0);
			_fragConverter[id] = new FragmentItemMappingData () {
				sourceId = id,
				itemId = row.GetInteger ("convertid", 0),
				quantity = row.GetInteger ("quantity", 0)
			};
		}
	}

	/// <summary>
	/// Builds seven fixed idle-action entries in code instead of reading them from the database;
	/// their RandomWeight values add up to 140.
	/// </summary>
	private void _debug_init_PetIdleActionData ()
	{
		_petIdleActionTable.Add (new PetIdleActionData () {
			ActionID = PetAction.IDLE,
			IsHappy = 0,
			IsUpset = -1,
			IsAR = 0,
			RandomWeight = 15
		});
		_petIdleActionTable.Add (new PetIdleActionData () {
			ActionID = PetAction.MOVE,
			IsHappy = -1,
			IsUpset = 1,
			IsAR = 0,
			RandomWeight = 25
		});
		_petIdleActionTable.Add (new PetIdleActionData () {
			ActionID = PetAction.LOOKAROUND,
			IsHappy = 0,
			IsUpset = 0,
			IsAR = 0,
			RandomWeight = 10
		});
		_petIdleActionTable.Add (new PetIdleActionData () {
			ActionID = PetAction.TOUCH,
			IsHappy = 0,
			IsUpset = -1,
			IsAR = 0,
			RandomWeight = 10
		});
		_petIdleActionTable.Add (new PetIdleActionData () {
			ActionID = PetAction.SLEEP,
			IsHappy = 1,
			IsUpset = -1,
			IsAR = 0,
			RandomWeight = 10
		});
		_petIdleActionTable.Add (new PetIdleActionData () {
			ActionID = PetAction.SITDOWN,
			IsHappy = 1,
			IsUpset = -1,
			IsAR = 0,
			RandomWeight = 10
		});
		_petIdleActionTable.Add (new PetIdleActionData () {
			ActionID = PetAction.RANDOMAR,
			IsHappy = 0,
			IsUpset = 0,
			IsAR = 1,
			RandomWeight = 60
		});
	}

	// Data members



	private List<PetIdleActionData> _petIdleActionTable = new List<PetIdleActionData> ();

	public List<PetIdleActionData> PetIdleActionTable { get { return _petIdleActionTable; } }

	/// <summary>
	/// Keyed by the Donku code string, not by the numeric id.
	/// </summary>
	private Dictionary<string, McPetData> _petModelTable = new Dictionary<string, McPetData> ();

	/// <summary>
	/// Maps a prefab src name to its numeric Donku code.
	/// </summary>
	private Dictionary<string, int> _petIdTable = new Dictionary<string, int>();

	public List<McPetData> getAllDonkus ()
	{
		return _petModelTable.Values.ToList<McPetData> ();
	}
	#region Food
	private Dictionary<int, Food> _allFoodDict = new Dictionary<int, Food> ();

	public List<Food> getAllFoods ()
	{
		return _allFoodDict.Values.ToList<Food> ();
	}

	public List<Food> getFoodsByGroup (int groupid)
	{
		return _allFoodDict.Values.Where (d => d.GroupID == groupid).ToList<Food> ();
	}
	#endregion
	/// <summary>
	/// The int is turned into a string and looked up as a code, so this finds pets by code, not by
	/// ID.
	/// </summary>
	public McPetData getPetModelTexture (int pid)
	{
		return _petModelTable.GetOrDefault (pid.ToString ());
	}

	/// <summary>
	/// Searches by ID and takes the first match. Indexing [0] on an empty result throws, so the ID
	/// must exist.
	/// </summary>
	public McPetData getPetModelTextureByID (int pid)
	{
		return _petModelTable.Values.Where (x => x.ID == pid).ToList () [0];
	}

	private Dictionary<int, CropFoodData> _farmItemDict = new Dictionary<int, CropFoodData> ();

	/// <summary>
	/// Logs a warning and returns null when the id is missing. It also warns when the stored
	/// entry's ID differs from the key it was found under.
	/// </summary>
	public CropFoodData getFarmData (int id)
	{
		var data = _farmItemDict.GetOrDefault (id);
		if (data == null || data.ID != id)
		{
			Debug.LogWarningFormat ("Crop food data {0} not found!", id);
		}
		return data;
	}

	public ICollection<CropFoodData> FarmData
	{
		get { return _farmItemDict.Values; }
	}

	private Dictionary<int, Facility> _facilityItemDict = new Dictionary<int, Facility> ();

	public IEnumerable<Facility> AllFacilityDatas ()
	{
		return _facilityItemDict.Values;
	}

	public Facility getFacilityData (int itemID)
	{
		return _facilityItemDict.GetOrDefault(itemID);
	}
	
	public Food getFoodData (int itemID)
	{
		return _allFoodDict.GetOrDefault(itemID);
	}
	
	/// <summary>
	/// The outer key is Item.type, from 1 to 6, as filled by the loaders above. The inner key is
	/// the item id.
	/// </summary>
	private Dictionary<int, Dictionary<int, ItemData>> _allItemDict =
		new Dictionary<int, Dictionary<int, ItemData>> ();

	public IEnumerable<ItemData> AllItemDatas ()
	{
		// Flattens every type bucket into one sequence of items.
		return _allItemDict.Values.SelectMany (x => x).Select (x => x.Value);
	}

	public IEnumerable<ItemData> GetItemDatas (int category)
	{
		Dictionary<int, ItemData> categoryItem;
		_allItemDict.TryGetValue(category, out categoryItem);
		if (categoryItem == null)
		{
			return Enumerable.Empty<ItemData>();
		}
		else
		{
			return categoryItem.Values;	
		}
	}

	/// <summary>
	/// Filters on each item's own Category property, not on the outer type key. Passing -1 returns
	/// every item whose Category is above 0; any other value needs an exact match.
	/// </summary>
	public IEnumerable<ItemData> GetItemDatasForDisplay(int category)
	{
		var items = _allItemDict.Values.SelectMany (typeItem => typeItem.Values);
		return category == -1 ? items.Where (itemData => itemData.Category > 0) : items.Where (itemData => itemData.Category == category);
	}
	
	/// <summary>
	/// Checks each type bucket in turn and returns the first item found under that id, or null if
	/// no bucket has it.
	/// </summary>
	public ItemData GetItemData (int id)
	{
		ItemData data;
		foreach (var item in _allItemDict.Values)
		{
			if (item.TryGetValue (id, out data))
			{
				return data;
			}
		}
		return null;
	}

	private Dictionary<int, IrregularFarmRegion> _farmRegionData = new Dictionary<int, IrregularFarmRegion>();

	public IrregularFarmRegion GetRegionData(int id)
	{
		IrregularFarmRegion data;
		_farmRegionData.TryGetValue(id, out data);
		return data;
	}

	public ICollection<IrregularFarmRegion> GetAllRegions()
	{
		return _farmRegionData.Values;
	}

	public ICollection<int> GetAllRegionIds()
	{
		return _farmRegionData.Keys;
	}
	
	private List<FishItemData> _fishData = new List<FishItemData>();

	/// <summary>
	/// Callers get a read-only wrapper, so they cannot change the list through it.
	/// </summary>
	public IList<FishItemData> GetAllFishItem ()
	{
		return _fishData.AsReadOnly ();
	}

	/// <summary>
	/// Returns the outer type key of the first bucket holding the id, not ItemData.Category. It
	/// returns 0 when the id is absent.
	/// </summary>
	public int GetItemCategory (int id)
	{
		foreach (var item in _allItemDict)
		{
			if (item.Value.ContainsKey (id))
			{
				return item.Key;
			}
		}
		return 0;
	}
	
	private Dictionary<int, MusicStaticData> _musicGameData = new Dictionary<int, MusicStaticData> ();

	public MusicStaticData GetMusicGameData (int id)
	{
		if (_musicGameData.ContainsKey (id))
		{
			return _musicGameData [id];
		}
		
		return null;
	}
	
	public int GetMusicGameDataCount ()
	{
		return _musicGameData.Count;
	}
	
	private Dictionary<int, EggShopData> _eggShopData = new Dictionary<int, EggShopData> ();
	
	public List<EggShopData> GetEggShopDataList ()
	{
		return _eggShopData.Values.ToList<EggShopData> ();
	}
	
	public EggShopData GetEggShopData (int id)
	{
		if (_eggShopData.ContainsKey (id))
		{
			return _eggShopData [id];
		}
		
		return null;
	}

	public int GetLevel(int experience)
	{
		// Finds the level for an experience amount by binary search over the experience list,
		// which is indexed by level.
		return _plevelData.BinarySearchIndex(experience, BinarySearchMethod.FloorClosest | BinarySearchMethod.LastExact, 0, -1, null);
	}

	public int GetExperience(int level)
	{
		// The level is clamped to between 1 and Count - 1 before indexing. With 51 entries, level
		// 0 reads index 1 and level 99 reads index 50.
		return _plevelData[Mathf.Clamp(level, 1, _plevelData.Count - 1)];
	}

	public int GetPetIdByPrefabName(string prefabName)
	{
		int id;
		// Returns -1 for an unknown prefab name instead of throwing.
		return _petIdTable.TryGetValue(prefabName, out id) ? id : -1;
	}

	public List<string> GetAllPetPrefabName()
	{
		return _petIdTable.Keys.ToList();
	}

	private Dictionary<int, List<TipsStaticData>> _tipsData = new Dictionary<int, List<TipsStaticData>>();

	public List<TipsStaticData> GetTipsStaticData(int groupId)
	{
		if (_tipsData.ContainsKey(groupId))
		{
			return _tipsData[groupId];
		}

		return null;
	}

	/// <summary>
	/// Adds up the list sizes of all groups; for example, groups holding 3 and 4 tips give 7.
	/// </summary>
	public int GetTipsTotal()
	{
		var total = 0;
		foreach (var groupId in  _tipsData.Keys)
		{
			total += _tipsData[groupId].Count;
		}

		return total;
	}

	/// <summary>
	/// A linear search through every group; it returns the first tip with that id, or null.
	/// </summary>
	public TipsStaticData GetTipsStaticDataById(int id)
	{
		foreach (var groupId in  _tipsData.Keys)
		{
			foreach (var item in _tipsData[groupId])
			{
				if (item.Id == id)
				{
					return item;
				}
			}
		}

		return null;
	}

    private Dictionary<int, LvUpRewardData> _lvUpData = new Dictionary<int, LvUpRewardData>();

    public LvUpRewardData GetLvUpRewardData(int lv)
    {
        if (_lvUpData.ContainsKey(lv))
        {
            return _lvUpData[lv];
        }

        return null;
    }

    private Dictionary<int, FragmentItemMappingData> _fragConverter = new Dictionary<int, FragmentItemMappingData>();
    
    /// <summary>
    /// Never returns null: an unknown source id gets a new mapping with item 0 and quantity 0.
    /// </summary>
    public FragmentItemMappingData GetMapping(int sourceId)
    {
        FragmentItemMappingData itemMapping;
        if (!_fragConverter.TryGetValue(sourceId, out itemMapping))
        {
            itemMapping = new FragmentItemMappingData() {
                sourceId = sourceId,
                itemId = 0,
                quantity = 0
            };
        }
        return itemMapping;
    }


    private Dictionary<int, List<PlinkoStaticData>> _plinkoData = new Dictionary<int, List<PlinkoStaticData>>();

    public List<PlinkoStaticData> GetPlinkoDataBySlotId(int slotId)
    {
        if (_plinkoData.ContainsKey(slotId))
        {
            return _plinkoData[slotId];
        }

        return null;
    }

    /// <summary>
    /// Returns the live dictionary itself, so any change a caller makes also changes the data this
    /// class holds.
    /// </summary>
    public Dictionary<int, List<PlinkoStaticData>> GetPlinkoData()
    {
        return _plinkoData;
    }

    /// <summary>
    /// Index is the level and the value is its experience threshold, filled by InitPlayerLevels.
    /// </summary>
    private List<int> _plevelData = new List<int> ();
}

/// <summary>
/// Holds one tip row. The comma-separated image string is split into an array, so "a.png,b.png"
/// gives two entries, and an empty or null string leaves Imgs null.
/// </summary>
public class TipsStaticData
{
	private int _id;
	private int _group;
	private string[] _imgs;
	private float _minSize;

	public TipsStaticData()
	{
	}

	public TipsStaticData(int id, int group, string imgs, float minSize)
	{
		_id = id;
		_group = group;
		_minSize = minSize;
			
		if (!string.IsNullOrEmpty(imgs))
		{
			_imgs = imgs.Split(',');
		}
	}

	public int Id
	{
		get
		{
			return _id;
		}
		set
		{
			_id = value;
		}
	}

	public int Group
	{
		get
		{
			return _group;
		}
		set
		{
			_group = value;
		}
	}

	public string[] Imgs
	{
		get
		{
			return _imgs;
		}
		set
		{
			_imgs = value;
		}
	}

	public float MinSize
	{
		get
		{
			return _minSize;
		}
		set
		{
			_minSize = value;
		}
	}
}

public class TutorialStaticData
{
	public TutorialStaticData ()
	{
	}
}
