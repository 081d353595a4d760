/*
 * Loads static lookup tables from a SQLite file into keyed dictionaries on a shared singleton,
 * then opens the next scene. A remote version file is fetched first, and the database is
 * downloaded again only when the stored version is lower or the local file is missing. The
 * download callbacks run in order: check, optional download, read, scene change. The remote
 * version waits in a field between the first two steps and is saved only once the file is on disk.
 * Each parent table is read before its level table, because every parent row allocates the per-ID
 * array that its level rows then fill at index Lv minus one.
 */
namespace TALNEZO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using SimpleJSON;
    using UnityEngine;

    public class TALNEZOMathTable
    {
		public const string MATHTABLE_DL_LINK = "https://assets.example/MathTable/";

        /// <summary>
        /// Created on first use by Instance. The SD row getters below read level data only through
        /// this object, so tables loaded into any other instance made with the public constructor
        /// are invisible to them.
        /// </summary>
        private static TALNEZOMathTable _instance;

        /// <summary>
        /// Default returned by GetDBVersion when no version has been saved in PlayerPrefs; as a
        /// plain float field it is 0 unless assigned.
        /// </summary>
        private float version;

        private Dictionary<string, object> gameSetting;

        // building table
        public Dictionary<int, SDBuilding> BuildingData;

        // building level table
        public Dictionary<int, SDBuildingLv[]> BuildingLvData;

        // army table
        public Dictionary<int, SDArmy> ArmyData;

        // army level table
        public Dictionary<int, SDArmyLv[]> ArmyLvData;

        // sphere
        public Dictionary<int, SDSphere> SphereData;

        // sphere level
        public Dictionary<int, SDSphereLv[]> SphereLvData;

        // building count
        public Dictionary<int, SDBuildingCount> BuildingCount;

        // shield shop
        public Dictionary<int, SDShieldShop> ShieldShop;

        // castle keep
        public Dictionary<int, SDCastleKeep> CastleKeep;

        // castle keep wave
        public Dictionary<int, SDCastleKeepWave> CastleKeepWave;

        // raiding cost
        public Dictionary<int, SDRaidingCost> RaidingCost;

        // kidnap rate
        public Dictionary<int, SDKidnapRate> KidnapRate;

        // loot global rate
        public Dictionary<int, SDLootGlobalRatio> LootGlobalRatio;

        // loot rate
        public Dictionary<int, SDLootRatio> LootRatio;

        /// <summary>
        /// The first entry is the database name passed to DBAccess.connect in readMathTable;
        /// updateMathTable copies every entry from the bundled resources.
        /// </summary>
        private static string[] mathTableList = { "talnezo" };

        /// <summary>
        /// Lazy singleton: the first read builds an instance with empty tables, and every later
        /// read returns that same object.
        /// </summary>
        public static TALNEZOMathTable Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TALNEZOMathTable();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Every dictionary is created empty here, so Clear and the Add calls in the readers never
        /// meet a null table.
        /// </summary>
        public TALNEZOMathTable()
        {
            this.BuildingData = new Dictionary<int, SDBuilding>();
            this.BuildingLvData = new Dictionary<int, SDBuildingLv[]>();
            this.ArmyData = new Dictionary<int, SDArmy>();
            this.ArmyLvData = new Dictionary<int, SDArmyLv[]>();
            this.SphereData = new Dictionary<int, SDSphere>();
            this.SphereLvData = new Dictionary<int, SDSphereLv[]>();
            this.BuildingCount = new Dictionary<int, SDBuildingCount>();
            this.ShieldShop = new Dictionary<int, SDShieldShop>();
            this.CastleKeep = new Dictionary<int, SDCastleKeep>();
            this.CastleKeepWave = new Dictionary<int, SDCastleKeepWave>();
            this.RaidingCost = new Dictionary<int, SDRaidingCost>();
            this.KidnapRate = new Dictionary<int, SDKidnapRate>();
            this.LootGlobalRatio = new Dictionary<int, SDLootGlobalRatio>();
            this.LootRatio = new Dictionary<int, SDLootRatio>();
        }

      

        /// <summary>
        /// Returns the saved database version, or the version field when nothing has been saved
        /// yet. With nothing saved, a remote version of 1.0 compares as 0 &lt; 1.0 and forces a
        /// download.
        /// </summary>
        public float GetDBVersion()
        {
            return PlayerPrefs.GetFloat("GFGDBVersion", version);
        }

        /// <summary>
        /// readMathTable calls this first, so a second load starts from empty tables instead of
        /// throwing on duplicate keys in Dictionary.Add.
        /// </summary>
        public void Clear()
        {
            this.BuildingData.Clear();
            this.BuildingLvData.Clear();
            this.ArmyData.Clear();
            this.ArmyLvData.Clear();
            this.SphereData.Clear();
            this.SphereLvData.Clear();
            this.BuildingCount.Clear();
            this.ShieldShop.Clear();
            this.CastleKeep.Clear();
            this.CastleKeepWave.Clear();
            this.RaidingCost.Clear();
            this.KidnapRate.Clear();
            this.LootGlobalRatio.Clear();
            this.LootRatio.Clear();
        }

        /// <summary>
        /// Only starts the asynchronous chain. Nothing is loaded when this returns; the tables are
        /// filled inside the completion callbacks.
        /// </summary>
        public void initMathTable()
        {
            // On failure a saved table is read and the scene opens, as when the version is current;
            // with no saved table the handler only logs and startup stops at this point.
            DownloadHandler.Instance.Get(new DownloadOperation("https://assets.example/testing/GFGversion.json", this.OnMathTableDownloadCheckComplete, this.OnDownloadTaskFail, this.OnDownloadTaskProgress, 0));
        }

        /// <summary>
        /// Remote version taken from the check response and kept until OnDownloadComplete has
        /// written the file, which is the only place it is saved.
        /// </summary>
        private float newVersion;

        private void OnMathTableDownloadCheckComplete(DownloadOperation task) 
        {
            string s = System.Text.Encoding.UTF8.GetString(task.Response.Data);
            // The response is expected to be JSON with a numeric "version" and a string "path"
            // that holds the database download address.
            JSONNode talnezo_version_info = JSONNode.Parse(s);
            float version = talnezo_version_info["version"].AsFloat;
            string dlLink = (string)talnezo_version_info["path"];
            newVersion = version;
            // Either condition triggers a download. With saved 1.2 and remote 1.3 the first test
            // is true. With saved 1.3 and remote 1.3 the file is fetched only if it is missing.
            // With saved 1.4 and remote 1.3 the existing file is kept.
            if (GetDBVersion() < version || !FileUtils.Instance.isFileExist(FileUtils.Instance.getInternalPath() + "talnezo.sqlite"))
            {
                // Reuses the same failure and progress handlers as the version check, so a failed
                // file download also falls back to any existing local copy.
                DownloadHandler.Instance.Get(new DownloadOperation(dlLink, this.OnDownloadComplete, this.OnDownloadTaskFail, this.OnDownloadTaskProgress, 0));
            }
            else
            {
                // The local file is current, so it is read directly and the scene switch follows
                // the same path as after a fresh download.
                readMathTable();
				SceneManager.Instance.replaceScene("WorriesWorld");
            }
        }

        private void OnDownloadComplete(DownloadOperation task)
        {
            string targetFileName = FileUtils.Instance.getInternalPath() + "talnezo.sqlite";
            // Overwrites any previous copy. If this throws, the version below is never saved, and
            // the next start still sees the old version and downloads again.
            File.WriteAllBytes(targetFileName, task.Response.Data);
            // Saved only after the bytes are on disk, so the stored version never claims a file
            // that was not written.
            PlayerPrefs.SetFloat("GFGDBVersion", newVersion);
            PlayerPrefs.Save();
            readMathTable();
            SceneManager.Instance.replaceScene("WorriesWorld");
        }

        /// <summary>
        /// Shared by both downloads. If a local file exists, startup continues with it, even when
        /// that copy is older than the remote version.
        /// </summary>
        public void OnDownloadTaskFail(DownloadOperation task)
        {
            Debug.Log("[download talnezo fail]");
            if (FileUtils.Instance.isFileExist(FileUtils.Instance.getInternalPath() + "talnezo.sqlite"))
            {
                readMathTable();
                SceneManager.Instance.replaceScene("WorriesWorld");
            }
        }

        public void OnDownloadTaskProgress(DownloadOperation task)
        {

        }

        /// <summary>
        /// Copies each bundled database from Resources under "MathTable/" into the persistent data
        /// folder, overwriting existing files. A missing resource leaves source null, and the bytes
        /// access then throws NullReferenceException.
        /// </summary>
        public void updateMathTable()
        {
            foreach (var mathTableName in mathTableList)
            {
                string destFile = Application.persistentDataPath + "//" + mathTableName + ".sqlite";
                TextAsset source = Resources.Load("MathTable/" + mathTableName, typeof(TextAsset)) as TextAsset;
                File.WriteAllBytes(destFile, source.bytes);
            }
        }

        public void readMathTable()
        {
            // Empties all tables first; a read that fails part way leaves only the tables already
            // filled.
            this.Clear();
            var db = DBAccess.Instance;
            // Opens the database named by the first mathTableList entry; the connection is closed
            // on both the success and the failure path below.
            db.connect(mathTableList[0]);

            try
            {
                // special treat here - building
                this._readBuildingMathTable();
                // Fills ArmyData from army, gives each ID an array of MaxLV slots in ArmyLvData,
                // then places army_lv rows into those slots.
                this._readMathTable<SDArmy, SDArmyLv>(this.ArmyData, "army", x => x.ID, x => x.MaxLV, this.ArmyLvData, "army_lv", x => x.ID, x => x.Lv);
                this._readMathTable<SDSphere, SDSphereLv>(this.SphereData, "sphere", x => x.ID, x => x.MaxLV, this.SphereLvData, "sphere_lv", x => x.ID, x => x.Lv);
                // Single tables each keyed by a different column: castle_keep by level,
                // raiding_cost and loot_ratio by town level, kidnap_rate and loot_global_ratio by
                // level difference.
                this._readMathTable<SDBuildingCount>(this.BuildingCount, "building_max_count", x => x.ID);
                this._readMathTable<SDCastleKeep>(this.CastleKeep, "castle_keep", x => x.LV);
                this._readMathTable<SDCastleKeepWave>(this.CastleKeepWave, "castle_keep_wave", x => x.ID);
                this._readMathTable<SDRaidingCost>(this.RaidingCost, "raiding_cost", x => x.TownLV);
                this._readMathTable<SDShieldShop>(this.ShieldShop, "shield_shop", x => x.ID);
                this._readMathTable<SDKidnapRate>(this.KidnapRate, "kidnap_rate", x => x.LvDiff);
                this._readMathTable<SDLootGlobalRatio>(this.LootGlobalRatio, "loot_global_ratio", x => x.LvDiff);
                this._readMathTable<SDLootRatio>(this.LootRatio, "loot_ratio", x => x.TownLV);

                // Closes the connection only after the last table has been read; every reader goes
                // through DBAccess.Instance and needs it open.
                db.close();
            }
            catch (Exception e)
            {
                // Closes the connection before passing the exception on, so a failed load does not
                // leave the database open.
                db.close();
                throw e;
            }
        }

        /// <summary>
        /// Builds one T per row, lets T fill itself from the column dictionary, and adds it under
        /// the key chosen by idGetter. Two rows with the same key make Add throw ArgumentException.
        /// </summary>
        private void _readMathTable<T>(Dictionary<int, T> mathTable, string tableName, Func<T, int> idGetter) where T : SDAbstract, new()
        {
            List<Dictionary<string, object>> table = DBAccess.Instance.readTable(tableName);
            foreach (Dictionary<string, object> row in table)
            {
                T data = new T();
                data.setData(row);

                mathTable.Add(idGetter(data), data);
            }
        }

        /// <summary>
        /// Reads a parent table and its level table as a pair. The parent rows must come first,
        /// because each one allocates the level array that the second pass fills.
        /// </summary>
        private void _readMathTable<T, U>(Dictionary<int, T> mathTable, string tableName, Func<T, int> idGetter, Func<T, int> maxLVGetter, Dictionary<int, U[]> lvTable, string lvTableName, Func<U, int> lvIdGetter, Func<U, int> lvGetter) where T : SDAbstract, new() where U : SDAbstract, new()
        {
            List<Dictionary<string, object>> table = DBAccess.Instance.readTable(tableName);
            foreach (Dictionary<string, object> row in table)
            {
                T data = new T();
                data.setData(row);

                mathTable.Add(idGetter(data), data);
                // The array length comes from the parent's max level, so the level rows for this
                // ID must have Lv values from 1 to MaxLV. A MaxLV of 0 gives an empty array that
                // accepts no level rows.
                lvTable.Add(idGetter(data), new U[maxLVGetter(data)]);
            }

            // Runs after every parent row is loaded, so any level row whose ID has a parent row
            // finds its array.
            this._readLvMathTable(lvTable, lvTableName, lvIdGetter, lvGetter);
        }

        /// <summary>
        /// Places each level row into the array its parent allocated. A row whose ID has no parent
        /// throws KeyNotFoundException, and a level outside 1..MaxLV throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void _readLvMathTable<T>(Dictionary<int, T[]> lvTable, string lvTableName, Func<T, int> lvIdGetter, Func<T, int> lvGetter) where T : SDAbstract, new()
        {
            List<Dictionary<string, object>> table = DBAccess.Instance.readTable(lvTableName);
            foreach (Dictionary<string, object> row in table)
            {
                T data = new T();
                data.setData(row);

                // Levels are one-based in the table and zero-based in the array. For ID 7 with
                // MaxLV 5, the row with Lv 5 goes to slot 4, and slots with no row stay null.
                lvTable[lvIdGetter(data)][lvGetter(data) - 1] = data;
            }
        }

        /// <summary>
        /// Works like _readLvMathTable but always writes into BuildingLvData. T is the concrete
        /// level subclass, so the stored object keeps its extra fields for the casts in the
        /// building getters.
        /// </summary>
        private void _readBuildingLvMathTable<T>(string lvTableName, Func<T, int> lvIdGetter, Func<T, int> lvGetter) where T : SDBuildingLv, new()
        {
            List<Dictionary<string, object>> table = DBAccess.Instance.readTable(lvTableName);
            foreach (Dictionary<string, object> row in table)
            {
                T data = new T();
                data.setData(row);

                this.BuildingLvData[lvIdGetter(data)][lvGetter(data) - 1] = data;
            }
        }

        /// <summary>
        /// Building rows are spread over several tables: the common table decides each building's
        /// subclass, two extra tables add fields to the defense and obstacle entries, and four
        /// level tables fill the per-building arrays.
        /// </summary>
        private void _readBuildingMathTable()
        {
            List<Dictionary<string, object>> table = DBAccess.Instance.readTable("building_common");
            foreach (Dictionary<string, object> row in table)
            {
                BuildingType entryType = ShortCut.Get<BuildingType>(row, "type");
                // Only the five listed types are created. A row of any other type gets no
                // BuildingData entry and no level array, so later rows that refer to its ID throw.
                switch (entryType)
                {
                    case BuildingType.STORAGE:
                        // create building instance
                        this._createBuildingRecord<SDStorageBuilding>(this.BuildingData, row);
                        break;
                    case BuildingType.PRODUCT:
                        // create building instance
                        this._createBuildingRecord<SDProductBuilding>(this.BuildingData, row);
                        break;
                    case BuildingType.ARMFACTORY:
                        // create building instance
                        this._createBuildingRecord<SDArmFactoryBuilding>(this.BuildingData, row);
                        break;
                    case BuildingType.DEFENSE:
                        // create building instance
                        this._createBuildingRecord<SDDefenseBuilding>(this.BuildingData, row);
                        break;
                    case BuildingType.OBSTACLE:
                        this._createBuildingRecord<SDObstacleBuilding>(this.BuildingData, row);
                        break;
                }
            }

            List<Dictionary<string, object>> defenses = DBAccess.Instance.readTable("building_defense");
            foreach (Dictionary<string, object> row in defenses)
            {
                // The row's ID must already exist from building_common as a defense building;
                // otherwise the lookup throws KeyNotFoundException or the cast throws
                // InvalidCastException.
                SDDefenseBuilding building = (SDDefenseBuilding) this.BuildingData[ShortCut.Get<int>(row, "id")];
                building.setDefenseData(row);
            }

            List<Dictionary<string, object>> obstacles = DBAccess.Instance.readTable("building_obstacle");
            foreach (Dictionary<string, object> row in obstacles)
            {
                SDObstacleBuilding building = (SDObstacleBuilding) this.BuildingData[ShortCut.Get<int>(row, "id")];
                building.setObstacleData(row);
            }

            // Obstacle buildings get no level table here, so their level arrays keep only null
            // slots after loading.
            this._readBuildingLvMathTable<SDStorageBuildingLv>("building_storage_lv", x => x.ID, x => x.Lv);
            this._readBuildingLvMathTable<SDProductBuildingLv>("building_product_lv", x => x.ID, x => x.Lv);
            this._readBuildingLvMathTable<SDArmFactoryBuildingLv>("building_arm_factory_lv", x => x.ID, x => x.Lv);
            this._readBuildingLvMathTable<SDDefenseBuildingLv>("building_defense_lv", x => x.ID, x => x.Lv);
        }

        /// <summary>
        /// Creates the building as subclass B, so later casts to that subclass succeed. It also
        /// allocates the building's empty level array with one slot per level up to MaxLV.
        /// </summary>
        private void _createBuildingRecord<B>(Dictionary<int, SDBuilding> mathTable, Dictionary<string, object> entry) where B : SDBuilding, new()
        {
            B building = new B();
            building.setData(entry);
            mathTable.Add(building.ID, building);
            this.BuildingLvData.Add(building.ID, new SDBuildingLv[building.MaxLV]);
        }
    }

    /// <summary>
    /// Base for every row type. The readers need the parameterless constructor and this virtual
    /// setData to build any row type generically; subclasses call the base and then read their own
    /// columns.
    /// </summary>
    public class SDAbstract
    {
        public virtual void setData(Dictionary<string, object> entry) { }
    }

    public class SDArmy : SDAbstract
    {
        public int ID
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int FactoryLV
        {
            get;
            set;
        }

        public int MaxLV
        {
            get;
            set;
        }

        public int Space
        {
            get;
            set;
        }

        public int TrainingTime
        {
            get;
            set;
        }

        public MoveType MoveType
        {
            get;
            set;
        }

        public float AttRangeMin
        {
            get;
            set;
        }

        public float AttRangeMax
        {
            get;
            set;
        }

        public float AttSpeed
        {
            get;
            set;
        }

        public DamageType DamageType
        {
            get;
            set;
        }

        public float DamageRadius
        {
            get;
            set;
        }

        public MoveType Target
        {
            get;
            set;
        }

        public float MoveSpeed
        {
            get;
            set;
        }

        public int PreferTarget
        {
            get;
            set;
        }

        public float KillerRatio
        {
            get;
            set;
        }

        /// <summary>
        /// Reads one army row. ShortCut.Get converts each named column to the property's type,
        /// including the enum columns.
        /// </summary>
        public override void setData(Dictionary<string, object> entry)
        {
            base.setData(entry);
            this.ID = ShortCut.Get<int>(entry, "id");
            this.Name = ShortCut.Get<string>(entry, "name");
            this.FactoryLV = ShortCut.Get<int>(entry, "factory_lv");
            this.MaxLV = ShortCut.Get<int>(entry, "max_lv");
            this.Space = ShortCut.Get<int>(entry, "space");
            this.TrainingTime = ShortCut.Get<int>(entry, "training_time");
            this.MoveType = ShortCut.Get<MoveType>(entry, "move_type");
            this.AttRangeMin = ShortCut.Get<float>(entry, "att_range_min");
            this.AttRangeMax = ShortCut.Get<float>(entry, "att_range_max");
            this.AttSpeed = ShortCut.Get<float>(entry, "att_speed");
            this.DamageType = ShortCut.Get<DamageType>(entry, "damage_type");
            this.DamageRadius = ShortCut.Get<float>(entry, "damage_radius");
            // The target column is read as the same MoveType enum as the unit's own movement type.
            this.Target = ShortCut.Get<MoveType>(entry, "target");
            this.MoveSpeed = ShortCut.Get<float>(entry, "move_speed");
            this.PreferTarget = ShortCut.Get<int>(entry, "prefer_target");
            this.KillerRatio = ShortCut.Get<float>(entry, "killer_ratio");
        }

        /// <summary>
        /// lv is a zero-based array index, so getHp(0) returns the Lv 1 row. The level getters
        /// below all share this indexing and need readMathTable to have run.
        /// </summary>
        public int getHp(int lv)
        {
            return TALNEZOMathTable.Instance.ArmyLvData[this.ID][lv].Hp;
        }

        public int getDamage(int lv)
        {
            return TALNEZOMathTable.Instance.ArmyLvData[this.ID][lv].Damage;
        }

        public int getLabLV(int lv)
        {
            return TALNEZOMathTable.Instance.ArmyLvData[this.ID][lv].LabLV;
        }

        public int getUpgradeCube(int lv)
        {
            return TALNEZOMathTable.Instance.ArmyLvData[this.ID][lv].UpgradeCube;
        }

        public int getUpgradeTime(int lv)
        {
            return TALNEZOMathTable.Instance.ArmyLvData[this.ID][lv].UpgradeTime;
        }

        public int getTrainingCube(int lv)
        {
            return TALNEZOMathTable.Instance.ArmyLvData[this.ID][lv].TrainingCube;
        }
    }

    /// <summary>
    /// One row per army ID and level. The loader keys it by ID and stores it at slot Lv minus one
    /// of that army's array.
    /// </summary>
    public class SDArmyLv : SDAbstract
    {
        public int ID;
        public int Lv;
        public int Hp;
        public int Damage;
        public int LabLV;
        public int UpgradeCube;
        public int UpgradeTime;
        public int TrainingCube;

        public override void setData(Dictionary<string, object> entry)
        {
            base.setData(entry);
            this.ID = ShortCut.Get<int>(entry, "id");
            this.Lv = ShortCut.Get<int>(entry, "lv");
            this.Hp = ShortCut.Get<int>(entry, "hp");
            this.Damage = ShortCut.Get<int>(entry, "damage");
            this.LabLV = ShortCut.Get<int>(entry, "lab_lv");
            this.UpgradeCube = ShortCut.Get<int>(entry, "upgrade_cube");
            this.UpgradeTime = ShortCut.Get<int>(entry, "upgrade_time");
            this.TrainingCube = ShortCut.Get<int>(entry, "training_cube");
        }
    }

    public class SDBuilding : SDAbstract
    {
        public int ID
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public BuildingType Type
        {
            get;
            set;
        }

        public Vector2 Size
        {
            get;
            set;
        }

        public int MaxLV
        {
            get;
            set;
        }

        public bool CanPassThrough
        {
            get;
            set;
        }

        public bool CanBeTargeted
        {
            get;
            set;
        }

        public CurrencyType BuildCostType
        {
            get;
            set;
        }

        public bool IsHidden
        {
            get;
            set;
        }

        public override void setData(Dictionary<string, object> entry)
        {
            base.setData(entry);
            this.ID = ShortCut.Get<int>(entry, "id");
            this.Name = ShortCut.Get<string>(entry, "name");
            this.Type = ShortCut.Get<BuildingType>(entry, "type");
            // Footprint built from two integer columns, with size_x as the vector's x and size_y
            // as its y.
            this.Size = new Vector2(ShortCut.Get<int>(entry, "size_x"), ShortCut.Get<int>(entry, "size_y"));
            this.MaxLV = ShortCut.Get<int>(entry, "max_lv");
            // Flag columns count as true only when equal to 1, so any other number, such as 2,
            // reads as false.
            this.CanPassThrough = ShortCut.Get<int>(entry, "can_pass_through") == 1;
            this.CanBeTargeted = ShortCut.Get<int>(entry, "can_be_targeted") == 1;
            this.BuildCostType = ShortCut.Get<CurrencyType>(entry, "build_cost_type");
            this.IsHidden = ShortCut.Get<int>(entry, "is_hidden") == 1;
        }

        /// <summary>
        /// lv is zero-based, as in SDArmy: getTownLV(2) reads the Lv 3 row of this building.
        /// Obstacle buildings have null slots here.
        /// </summary>
        public int getTownLV(int lv)
        {
            return TALNEZOMathTable.Instance.BuildingLvData[this.ID][lv].TownLV;
        }

        public int getHP(int lv)
        {
            return TALNEZOMathTable.Instance.BuildingLvData[this.ID][lv].HP;
        }

        public int getBuildCost(int lv)
        {
            return TALNEZOMathTable.Instance.BuildingLvData[this.ID][lv].BuildCost;
        }

        public int getBuildTime(int lv)
        {
            return TALNEZOMathTable.Instance.BuildingLvData[this.ID][lv].BuildTime;
        }

        public string getModel(int lv)
        {
            return TALNEZOMathTable.Instance.BuildingLvData[this.ID][lv].Model;
        }

        public string getTexture(int lv)
        {
            return TALNEZOMathTable.Instance.BuildingLvData[this.ID][lv].Texture;
        }

        public int getBoostCost(int lv)
        {
            return TALNEZOMathTable.Instance.BuildingLvData[this.ID][lv].BoostCost;
        }
    }

    public class SDBuildingCount : SDAbstract
    {
        public int ID
        {
            get;
            set;
        }

        public List<int> MaxCount;

        /// <summary>
        /// Stores eight per-level limits from the columns lv1 through lv8. MaxCount[0] holds lv1
        /// and MaxCount[7] holds lv8.
        /// </summary>
        public override void setData(Dictionary<string, object> entry)
        {
            base.setData(entry);
            this.ID = ShortCut.Get<int>(entry, "id");
            this.MaxCount = new List<int>();
            for (int i = 1; i <= 8; i++)
                this.MaxCount.Add(ShortCut.Get<int>(entry, "lv" + i));
        }
    }

    public class SDBuildingLv : SDAbstract
    {
        public int ID;
        public int Lv;
        public int TownLV;
        public int HP;
        public int BuildCost;
        public int BuildTime;
        public string Model;
        public string Texture;
        public int BoostCost;

        public override void setData(Dictionary<string, object> entry)
        {
            base.setData(entry);
            this.ID = ShortCut.Get<int>(entry, "id");
            this.Lv = ShortCut.Get<int>(entry, "lv");
            this.TownLV = ShortCut.Get<int>(entry, "town_lv");
            this.HP = ShortCut.Get<int>(entry, "hp");
            this.BuildCost = ShortCut.Get<int>(entry, "build_cost");
            this.BuildTime = ShortCut.Get<int>(entry, "build_time");
            this.Model = ShortCut.Get<string>(entry, "model");
            this.Texture = ShortCut.Get<string>(entry, "texture");
            this.BoostCost = ShortCut.Get<int>(entry, "boost_cost");
        }
    }

    /// <summary>
    /// Keyed in its table by LV, not by an ID column.
    /// </summary>
    public class SDCastleKeep : SDAbstract
    {
        public int LV
        {
            get;
            set;
        }

        public int MainHP
        {
            get;
            set;
        }

        public int SubHP
        {
            get;
            set;
        }

        public int SubCount
        {
            get;
            set;
        }

        public int DefLV
        {
            get;
            set;
        }

        public int DefCount
        {
            get;
            set;
        }

        public List<int> WavePool
        {
            get;
            set;
        }

        public int BombDamage
        {
            get;
            set;
        }

        public int BombCapacity
        {
            get;
            set;
        }

        public int BombRefillCost
        {
            get;
            set;
        }

        public int BombHP
        {
            get;
            set;
        }

        public float BombSpeed
        {
            get;
            set;
        }

        public override void setData(Dictionary<string, object> entry)
        {
            base.setData(entry);
            this.LV = ShortCut.Get<int>(entry, "lv");
            this.MainHP = ShortCut.Get<int>(entry, "main_hp");
            this.SubHP = ShortCut.Get<int>(entry, "sub_hp");
            this.SubCount = ShortCut.Get<int>(entry, "sub_count");
            this.DefLV = ShortCut.Get<int>(entry, "def_lv");
            // wave_pool holds comma-separated integers: "3,5,7" becomes [3, 5, 7]. Each piece must
            // parse as an integer, or Convert.ToInt32 throws FormatException.
            string[] tempWavePool = ShortCut.Get<string>(entry, "wave_pool").Split(',');
            this.WavePool = new List<int>();
            foreach (string row in tempWavePool)
                this.WavePool.Add(Convert.ToInt32(row));
            this.BombDamage = ShortCut.Get<int>(entry, "bomb_damage");
            this.BombCapacity = ShortCut.Get<int>(entry, "bomb_capacity");
            this.BombRefillCost = ShortCut.Get<int>(entry, "bomb_refill_cost");
            this.BombHP = ShortCut.Get<int>(entry, "bomb_hp");
            this.BombSpeed = ShortCut.Get<float>(entry, "bomb_speed");
        }
    }

    public class SDCastleKeepWave : SDAbstract
    {
        public int ID
        {
            get;
            set;
        }

        public int WaveTime
        {
            get;
            set;
        }

        public List<int> WaveCount;
        public List<int> WaveArmy;

        public override void setData(Dictionary<string, object> entry)
        {
            base.setData(entry);
            this.ID = ShortCut.Get<int>(entry, "id");
            this.WaveTime = ShortCut.Get<int>(entry, "wave_time");
            this.WaveCount = new List<int>();
            this.WaveArmy = new List<int>();
            // Six paired wave columns: WaveCount[i] and WaveArmy[i] both come from wave i+1. For
            // example, index 0 reads wave1_count and wave1_army.
            for (int i = 1; i <= 6; i++)
                this.WaveCount.Add(ShortCut.Get<int>(entry, "wave" + i + "_count"));
            for (int i = 1; i <= 6; i++)
                this.WaveArmy.Add(ShortCut.Get<int>(entry, "wave" + i + "_army"));
        }
    }

    /// <summary>
    /// Has no columns beyond SDBuilding. _createBuildingRecord builds this subclass for ARMFACTORY
    /// rows, and its level slots then hold SDArmFactoryBuildingLv objects.
    /// </summary>
    public class SDArmFactoryBuilding : SDBuilding
    {
        public override void setData(Dictionary<string, object> entry)
        {
            base.setData(entry);
        }

        public int getQueueLimit(int lv)
        {
            // The cast works because _readBuildingLvMathTable filled this building's slots with
            // SDArmFactoryBuildingLv objects. lv is zero-based, and an unfilled slot is null.
            return ((SDArmFactoryBuildingLv) TALNEZOMathTable.Instance.BuildingLvData[this.ID][lv]).QueueLimit;
        }
    }

    public class SDArmFactoryBuildingLv : SDBuildingLv
    {
        public int QueueLimit;

        public override void setData(Dictionary<string, object> entry)
        {
            base.setData(entry);
            // Reads the one extra column of the arm factory level table after the common level
            // columns.
            this.QueueLimit = ShortCut.Get<int>(entry, "queue_limit");
        }
    }
}
