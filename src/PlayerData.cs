/*
 * Holds one player's saved state and converts it to and from a LitJson tree. The state covers
 * pets, coins, gems and water, farm JSON, fragments, music and tennis scores, poo positions, VIP
 * rooms and invited friends. ToJSONObject also pulls state from the PlayerInventory,
 * AchievementController and QuestManager singletons, and parse pushes the same keys back into
 * them, so the key names on both sides must match. parse appends rather than replaces, so it
 * expects a freshly constructed instance. RegisterScheduler then starts a one-minute tick that
 * grows active pets and uploads through Sync whenever a setter has set requireSync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Donku.Quest.Controller;
using Donku.Quest.Model;
using LitJson;
using UnityEngine;

public class PlayerData {
  /// <summary>
  /// Save format version written by ToJSONObject; parse rejects any tree whose version is lower, so
  /// raising this makes older saves unloadable.
  /// </summary>
  private const int CurrentVersion = 4;
  
  private string uuid;
  /// <summary>
  /// Starting coin balance for a new player; parse overwrites it through Money.
  /// </summary>
  private int money = 5000;
  private int gems;
  private int water;
  private int maxWater;
  private int extraWater;

  public event Action<McPet> OnPetChanged;

  public event Action OnScheduleUpdated;

  public event Action<McPet, McPetDef.UpdatedProperty, Dictionary<string, object>> OnPetValueUpdated;

  public PlayerDataChanged OnPlayerDataChanged;

  public Dictionary<int, int[]> showLvUpPetUID = new Dictionary<int, int[]>();

  /// <summary>
  /// Scheduler handler id; 0 means no interval is registered, which both RegisterScheduler and
  /// UnregisterScheduler rely on.
  /// </summary>
  private int handlerId;


  private McPet _currentPet;

  private PooData _poos;


  private PlayerDataVIPRoomData vipRoomData;
  
  /// <summary>
  /// UID saved as activePet; kept apart from _currentPet so initAfterLoad can resolve the pet
  /// reference later.
  /// </summary>
  private int _currentPetID;

  private List<McPet> _petList;


  /// <summary>
  /// Fragment string IDs collected per item ID; a set, so repeated AddFragment calls with the same
  /// ID count once.
  /// </summary>
  private Dictionary<int, HashSet<string>> fragments;

  private Dictionary<int, MusicGameData> _musicData = new Dictionary<int, MusicGameData>();
  /// <summary>
  /// Last growth tick time; OnPetUpdate and RegisterScheduler treat it as DateTime ticks of 100 ns.
  /// </summary>
  private long paraLastUpdate;
  public Boolean AddInvitedFriend(String fbid)
  {
      // Duplicate friend IDs are rejected with false, so IDs added through this method are kept
      // once each.
      if (_invitedFriend.Contains(fbid))
      {
          return false;
      }
      _invitedFriend.Add(fbid);
      return true;
  }
  private List<string> _invitedFriend = new List<string>();
  /// <summary>
  /// Sums the best score of every recorded song; 0 when nothing has been played.
  /// </summary>
  public int GetMusicTotalScore()
  {
      int score = 0;
      foreach (MusicGameData data in _musicData.Values)
      {
          score += data.BestScore;
      }
      return score;
  }
  public int GetMusicTotalStar()
  {
      int star = 0;
      foreach (MusicGameData data in _musicData.Values)
      {
          star += data.Star;
      }
      return star;
  }
  /// <summary>
  /// Returns null rather than throwing for an unplayed id, so callers must null-check.
  /// </summary>
  public MusicGameData GetMusicGameData(int id)
  {
      if (_musicData.ContainsKey(id))
      {
          return _musicData[id];
      }
      else
      {
           return null;
      }
  }
  public void AddMusicGameData(int id, int score)
  {
      // Keeps only the highest score per id: recording 120 and then 90 leaves BestScore at 120,
      // while a first score creates the entry.
      if (_musicData.ContainsKey(id))
      {
          if (_musicData[id].BestScore < score)
              _musicData[id].BestScore = score;
      }
      else
      {
          MusicGameData newData = new MusicGameData(id, score);
          _musicData.Add(id, newData);
      }
  }
  // Use this for initialization
  public PlayerData() {
    // Both timestamps start at the current local time expressed as total minutes since DateTime's
    // epoch; StatusLastUpdate stays 0 until a save or a tick sets it.
    var ot = DateTime.Now;
    TimeSpan t = new TimeSpan(ot.Ticks);
    ParaLastUpdate = (long)t.TotalMinutes;
    DirtyLastUpdate = (long)t.TotalMinutes;
    StatusLastUpdate = 0;
    _petList = new List<McPet>();
    vipRoomData = new PlayerDataVIPRoomData(this);
    fragments = new Dictionary<int, HashSet<string>>();
  }

  public int TennisBestScore
  {
      get
      {
          return _tennisBestScore;
      }
      set
      {
          _tennisBestScore = value;
      }
  }
  
  public long ParaLastUpdate {
    get {
      return paraLastUpdate;
    }
    set {
      paraLastUpdate = value;
    }
  }

  long dirtyLastUpdate;

  public long DirtyLastUpdate {
    get {
      return dirtyLastUpdate;
    }
    set {
      dirtyLastUpdate = value;
    }
  }

  long statusLastUpdate;

  public long StatusLastUpdate {
    get {
      return statusLastUpdate;
    }
    set {
      statusLastUpdate = value;
    }
  }

  /// <summary>
  /// UIDs of pets flagged active, re-evaluated each time the sequence is enumerated.
  /// </summary>
  public IEnumerable<int> ActivePetList { get { return _petList.Where(pet => pet.IsActive).Select(pet => pet.UID); } }

  public int CurrentPetID {
    get {
      if (_currentPet != null)
        return _currentPet.UID;
      else
        return -1;
    }
    // Setting an unknown UID is silently ignored, and setting the current pet's UID again raises
    // no OnPetChanged.
    set {
      if (null != _currentPet && _currentPet.UID == value)
        return;

      var pet = _petList.Find(pet2 => pet2.UID == value);
      if (pet != null) {
        _currentPetID = value;
        _currentPet = pet;
        if (null != OnPetChanged) OnPetChanged(_currentPet);
      } 
    }
  }

  public IList<McPet> PetList {
    get {
      return _petList.AsReadOnly();
    }
  }

  /// <summary>
  /// Enumerable.Last throws InvalidOperationException when there are no pets.
  /// </summary>
  public McPet LastPet {
    get {
      return _petList.Last<McPet>();
    }
  }

  public McPet CurrentPet {
    get {
      // Lazily picks the first pet through the CurrentPetID setter, so this getter can raise
      // OnPetChanged; it returns null when the list is empty.
      if (null == _currentPet && _petList.Count > 0)
        CurrentPetID = _petList[0].UID;

      return _currentPet;
    }
  }

  public PooData Poo {
    get {
      // Created on first access; parse also creates it before restoring saved positions.
      if (_poos == null)
        _poos = new PooData(this);

      return _poos;
    }
  }

  public VIPRoomData VIP {
    get {
      return vipRoomData;
    }
  }

  LitJson.JsonData farmData;

  public LitJson.JsonData FarmData {
    get {
      return farmData;
    }
    set {
      // Any replacement of the farm tree marks the data for upload on the next tick; parse assigns
      // the field directly, so loading does not.
      farmData = value;
      this.requireSync = true;
    }
  }

  /// <summary>
  /// Links the pet back to this player; unlike createNewPetData it neither checks slots nor syncs.
  /// </summary>
  public void addPet(McPet pet) {
    _petList.Add(pet);
    pet.playerData = this;
  }

  public bool removePet(McPet pet) {
    if (!_petList.Contains(pet))
      return false;

    // The back-reference is cleared only after confirming the pet belongs to this list.
    pet.playerData = null;
    return _petList.Remove(pet);
  }

  public void initAfterLoad() {
    // Resolves the saved current UID to a pet, giving null when no pet matches.
    _currentPet = _petList.Find(x => x.UID == _currentPetID);

    if (_petList.Count > 0) {
      // If no pet is active, up to the first three are activated: with five pets, indexes 0–2
      // become active.
      if (!_petList.Any(pet => pet.IsActive)) {
        var max = Mathf.Min(3, _petList.Count);
        for (var i = 0; i < max; i++)
          _petList[i].IsActive = true;
      }
    }
  }

  public void TriggerPetUpdate(McPet pet, McPetDef.UpdatedProperty prop, Dictionary<string, object> data) {
    if (null != OnPetValueUpdated)
      OnPetValueUpdated(pet, prop, data);
  }

  public bool HasFreeActiveSlots() {
    // At most four pets may be active at once: three active gives true, four gives false.
    return _petList.Count(pet => pet.IsActive) < 4;
  }

  public bool HasFreeVIPSlots() {
    // VIP rooms enumerate as key/value pairs whose value is an int[] of slot UIDs, with 0 marking
    // an empty slot.
    return vipRoomData.SelectMany(room => room.Value).Any(slot => slot == 0);
  }

  public int[] FindPetSlot(int uid) {
    // Returns the slot array of the first room containing uid, or null when no room does; passing
    // 0 finds a room with an empty slot.
    return vipRoomData.Select(room => room.Value).FirstOrDefault(room => room.Any(slot => slot == uid));
  }

  public McPet createNewPetData(int petID, float height = 160, float weight = 70) {
    // A new pet takes an active slot if fewer than four are active, otherwise a free VIP slot;
    // with neither, null is returned before anything changes.
    bool activeSlot = true;

    if (!HasFreeActiveSlots()) {
      if (!HasFreeVIPSlots()) {
        return null;
      } else {
        activeSlot = false;
      }
    }

    try {
      var pet = new McPet();
      pet.PID = petID;
      // The new UID is one above the highest existing UID and never below 1: UIDs 1, 2 and 5 give
      // 6, and an empty list gives 1.
      pet.UID = (_petList.Count > 0) ? Math.Max(1, _petList.Max(p => p.UID) + 1) : 1;
      Debug.Log("UID CREATE" + pet.UID);
      pet.playerData = this;
      pet.Height = height;
      pet.Weight = weight;

      _petList.Add(pet);

      pet.IsActive = activeSlot;

      if (!activeSlot) {
        // HasFreeVIPSlots returned true above, so FindPetSlot(0) finds a room and IndexOf finds
        // the zero slot that receives the new UID.
        var slots = FindPetSlot(0);
        slots[Array.IndexOf(slots, 0)] = pet.UID;
      }

      PlayerInventory.Instance.AddMilk();

      // Uploads immediately when online and sync is not paused.
      Sync();
        
      return pet;
    } catch(Exception e) {
        UnityEngine.Debug.LogException(e);
        // Logs and rethrows, so the pet may already be in the list when the caller sees the
        // exception.
        throw;
    }
  }

  public JsonData ToJSONObject() {
    JsonData root = new JsonData();
    root["version"] = CurrentVersion;
    // Saving also stamps statusLastUpdate with the current Unix time as a side effect.
    root["statusLastUpdate"] = statusLastUpdate = (DateTimeHelper.ToUnixTime(System.DateTime.UtcNow));
    root["dirtyLastUpdate"] = DirtyLastUpdate;
    root["paraLastUpdate"] = ParaLastUpdate;
    root["activePet"] = _currentPetID;
    root["tennisminigame"] = _tennisBestScore;
    JsonData pets = new JsonData();
    pets.SetJsonType(JsonType.Array);
    foreach (McPet pet in _petList) {
      JsonData p = new JsonData();
      p["alias"] = pet.Alias;
      p["pid"] = pet.PID;
      p["uid"] = pet.UID;
      p["name"] = pet.Name;
      p["active"] = pet.IsActive;
      p["energy"] = pet.Energy;
      p["hunger"] = pet.Hunger;
      p["fun"] = pet.Fun;
      p["xp"] = pet.XP;
      p["temperature"] = pet.Temperature;
      // This key spelling must stay identical to the one parse reads back.
      p["sickess"] = pet.Sickness;
      p["death"] = pet.Death;
      p["hygiene"] = pet.Hygiene;
      p["weight"] = pet.Weight;
      p["height"] = pet.Height;
      // Skill
      p["creativity"] = pet.Creativity;
      p["leadership"] = pet.Leadership;
      p["sociability"] = pet.Sociability;
      p["kindness"] = pet.Kindness;
      p["endurance"] = pet.Endurance;

      p["wakeUpTime"] = pet.WakeUpTime;

      p["exerciseId"] = pet.ExerciseId;
      p["exerciseInstanceId"] = pet.ExerciseInstanceId;
      p["endExerciseMultiBuff"] = pet.HasMultiDonkuBuff;
      p["endExerciseTime"] = pet.EndExerciseTimeStamp;
      p["pooTime"] = pet.PooTime;
      var evolHistory = new JsonData();
      evolHistory.SetJsonType(JsonType.Array);
      for (var i = 0; i < pet.EvolutionHistory.Length; i++)
      {
          evolHistory.Add(pet.EvolutionHistory[i]);
      }
      p["evolHistory"] = evolHistory;
      pets.Add(p);
    }
    root["pets"] = pets;


    JsonData inventory = new JsonData();
    inventory.SetJsonType(JsonType.Array);
    foreach (KeyValuePair<ItemData, ItemInstance> item in PlayerInventory.Instance) {
      JsonData i = new JsonData();
      i["id"] = item.Key.ID;
      i["quantity"] = item.Value.quantity;
      inventory.Add(i);
    }
    root["inventory"] = inventory;

    root["money"] = money;
    root["gems"] = gems;
    root["water"] = water;
    root["maxWater"] = maxWater;
    root["extraWater"] = extraWater;

    root["farm"] = farmData;

    // Achievement status
    var achiev = new JsonData();
    achiev.SetJsonType(JsonType.Array);
    // Event, event-pet-status and VIP achievements are left out of the save.
    foreach (BaseAchievement bs in AchievementController.Instance.GetAll())
    {
        if(bs.Data.Category == (int)AchievementDef.Category.kEvent || bs.Data.Category == (int)AchievementDef.Category.kEventPetStatus || bs.Data.Category == (int)AchievementDef.Category.kVIP)
            continue;
        JsonData a = new JsonData();
        achiev.Add(a);
        a["id"] = bs.Data.Id;
        a["isDone"] = bs.IsDone;
        a["isGet"] = bs.IsGet;
        a["doneTime"] = bs.DoneTime;
        a["finishDate"] = bs.FinishDate;
    }
    root["achievements"] = achiev;

    var minigameArray = new JsonData();
    minigameArray.SetJsonType(JsonType.Array);

    foreach (var data in _musicData.Values.ToList())
    {
        JsonData mg = new JsonData();
        minigameArray.Add(mg);
        mg["id"] = data.ID;
        mg["score"] = data.BestScore;
    }
    root["musicminigame"] = minigameArray;
     

    var poos = new JsonData();
    poos.SetJsonType(JsonType.Array);
    foreach (var p in Poo.AllPoos) {
      var d = new JsonData();
      poos.Add(d);
      d["x"] = p.x;
      d["y"] = p.y;
    }

    root["poo"] = poos;


    var quests = new JsonData();
    quests.SetJsonType(JsonType.Array);
    // Each quest's progress is taken from its first condition only.
    foreach (var q in QuestManager.Instance.allQuest().Values.ToList()) {
        var qd = new JsonData();
        qd["code"] = q.Code;
        qd["current"] = q?.Order ?? -1;
        qd["isClaimed"] = q?.IsClaimed ?? false;
        qd["isDone"] = q?.GetCondition(0).IsDone ?? false;
        qd["currentDoneTime"] = q?.GetCondition(0).CurDoneTime ?? 0;
        qd["expireTime"] = q?.GetCondition(0).LastStartTime ?? 0;
        quests.Add(qd);
    }
    
    var pendingQuestData = new JsonData();
    pendingQuestData.SetJsonType(JsonType.Array);
    
    var dic = QuestManager.Instance.allPendingQuest();
    // Only the head of each pet's pending queue is saved, with that pet's cooldown duration and
    // start time; empty queues are skipped.
    foreach (var entry in dic.Keys.ToList())
    {
        var queue = dic[entry];
        if(queue.Count > 0)
        {
        var qd = new JsonData();
        qd["petUid"] = entry;
        qd["qid"] = ((DonkuQuest) queue[0]).Id;
        qd["cd"] = QuestManager.Instance.GetCoolDownHandler(entry).CoolDownDuration;
        qd["cdStTime"] = QuestManager.Instance.GetCoolDownHandler(entry).CoolDownStartTime;
        pendingQuestData.Add(qd);
        }
    }
    Debug.Log("pendingQuestData" + pendingQuestData.ToJson());
    // Pending quests go to PlayerPrefs under pendQuest rather than into the returned tree, and
    // parse reads them back from there.
    PlayerPrefs.SetString("pendQuest", pendingQuestData.ToJson());
    root["quest"] = quests;

    var vipgroup = new JsonData();

    vipgroup.SetJsonType(JsonType.Object);
    // VIPRoomData writes its own keys into this object node, and its Load reads them back in
    // parse.
    vipRoomData.Save(vipgroup);

    root["vip"] = vipgroup;

    var fset = new JsonData();
    fset.SetJsonType(JsonType.Object);

    foreach(KeyValuePair<int, HashSet<string>> fEntry in fragments) {
        // Each fragment set becomes a JSON array keyed by the item ID as a string, built by
        // serializing and re-parsing the array.
        fset[fEntry.Key.ToString()] = JsonMapper.ToObject(JsonMapper.ToJson(fEntry.Value.ToArray()));
    }

    root["fragments"] = fset;
    root["InvitedFriend"] = JsonMapper.ToObject(JsonMapper.ToJson(_invitedFriend));
    return root;
  }

  public string ToJSONString() {
    JsonData json = ToJSONObject();

    return json.ToJson();
  }

  /// <summary>
  /// Parses the text with JsonMapper and hands the tree to the overload below.
  /// </summary>
  public bool parse(string data) {
    JsonData root = JsonMapper.ToObject(data);
    return parse(root);
  }

  public bool parse(JsonData root) {
    // Returns false for saves older than CurrentVersion before touching any state; newer versions
    // are accepted.
    if (root.GetChild("version").AsInt32() < CurrentVersion)
      return false;

    statusLastUpdate = root.GetChild("statusLastUpdate").AsInt64();
    DirtyLastUpdate = root.GetChild("dirtyLastUpdate").AsInt64();
    ParaLastUpdate = root.GetChild("paraLastUpdate").AsInt64();

    // Pets are appended to the existing list, which is why parse expects a new instance.
    foreach (JsonData pet in root["pets"]) {
      McPet p = new McPet() {
        Alias = pet.GetChild("alias").AsString(String.Empty),
        PID = pet.GetChild("pid").AsInt32(),
        UID = pet.GetChild("uid").AsInt32(),
        Name = pet.GetChild("name").AsString(String.Empty),

        Energy = pet.GetChild("energy").AsSingle(),
        Hunger = pet.GetChild("hunger").AsSingle(),
        Fun = pet.GetChild("fun").AsSingle(),
        XP = pet.GetChild("xp").AsInt32(),
        Temperature = pet.GetChild("temperature").AsSingle(),
        Sickness = pet.GetChild("sickess").AsSingle(),
        Death = pet.GetChild("death").AsSingle(),
        Hygiene = pet.GetChild("hygiene").AsSingle(),
        Weight = pet.GetChild("weight").AsSingle(),
        Height = pet.GetChild("height").AsSingle(),
        // Attributes
        Creativity = pet.GetChild("creativity").AsSingle(),
        Leadership = pet.GetChild("leadership").AsSingle(),
        Sociability = pet.GetChild("sociability").AsSingle(),
        Kindness = pet.GetChild("kindness").AsSingle(),
        Endurance = pet.GetChild("endurance").AsSingle(),

        WakeUpTime = pet.GetChild("wakeUpTime").AsSingle(),

        ExerciseId = pet.GetChild("exerciseId").AsInt32(-1),
        ExerciseInstanceId = pet.GetChild("exerciseInstanceId").AsInt32(-1),
        EndExerciseTimeStamp = pet.GetChild("endExerciseTime").AsDouble(),
        HasMultiDonkuBuff = pet.GetChild("endExerciseMultiBuff").AsBoolean(),

        IsActive = pet.GetChild("active").AsBoolean(),
        PooTime = pet.GetChild("pooTime").AsSingle(),
        playerData = this
      };
      Debug.Log("pet " + p.PID + " count " + p.IsActive);
      // Saved history values are written by index into the pet's existing EvolutionHistory array,
      // so the saved array cannot be longer than it.
      var evolHistory = pet.GetChild("evolHistory");
      if (evolHistory != null)
      {
          for (var i = 0; i < evolHistory.Count; i++)
          {
              p.EvolutionHistory[i] = evolHistory.GetChild(i).AsInt32();
          }
      }

      p.IsInitialized = true;

      _petList.Add(p);
    }

    // Falls back to the first pet when activePet is negative or matches no pet; with no pets the
    // current ID becomes -1.
    var activePetId = root.GetChild("activePet").AsInt32();
    if (activePetId >= 0)
    {
        _currentPet = _petList.FirstOrDefault(pet => pet.UID == activePetId);
    }
    
    if (_currentPet == null)
    {
        _currentPet = _petList.FirstOrDefault();
    }

    _currentPetID = _currentPet != null ? _currentPet.UID : -1;

    var inv = PlayerInventory.Instance;
    // Saved quantities are added to whatever PlayerInventory already holds.
    foreach (JsonData item in root["inventory"]) {
      inv.AddItem(item.GetChild("id").AsInt32(), item.GetChild("quantity").AsInt32());
    }

    if (_poos == null)
      _poos = new PooData(this);

    var pooChildren = root.GetChild("poo");
    if (null != pooChildren)
      _poos.RestoreAllPoos(pooChildren.Cast<JsonData>().Select(d => new Vector2(d.GetChild("x").AsSingle(), d.GetChild("y").AsSingle())));

    // These are assigned through the properties, so each raises OnPlayerDataChanged and sets
    // requireSync. Water is clamped against MaxWater as it stands at that moment, before MaxWater
    // and ExtraWater are restored. The ExtraWater setter then adds its difference from the
    // previous extra amount to water.
    Money = root.GetChild("money").AsInt32();
    Gems = root.GetChild("gems").AsInt32();
    Water = root.GetChild("water").AsInt32();
    MaxWater = root.GetChild("maxWater").AsInt32();
    ExtraWater = root.GetChild("extraWater").AsInt32();

    farmData = root.GetChild("farm");


    var achiev = AchievementController.Instance;
    foreach (JsonData ad in root.GetChild("achievements")) {
      achiev.SetData(
        ad.GetChild("id").AsInt32(),
        ad.GetChild("doneTime").AsSingle(),
        ad.GetChild("isDone").AsBoolean(),
        ad.GetChild("isGet").AsBoolean(),
        ad.GetChild("finishDate").AsInt64());
    }

      IJsonWrapper tennisBestScore = null;
      // Saves without this key leave the tennis score untouched.
      if (root.TryGetChild("tennisminigame", out tennisBestScore))
      {
          _tennisBestScore = tennisBestScore.AsInt32();
      }
      
      JsonData musicArray = null;
      if(root.TryGetChild("musicminigame", out musicArray))
      {
          
        foreach (JsonData mg in musicArray)
        {
           // Goes through AddMusicGameData, so a duplicate id in the save keeps the higher score.
           AddMusicGameData(mg.GetChild("id").AsInt32(), mg.GetChild("score").AsInt32());
        }
      }

      JsonData questData = null;
      if (root.TryGetChild("quest", out questData))
      {
          foreach (IJsonWrapper q in questData)
          {
              var isClaimed = q.GetChild("isClaimed").AsBoolean();
              var currentId = q.GetChild("current").AsInt32();
              var isDone = q.GetChild("isDone").AsBoolean();
              var expireTime = q.GetChild("expireTime").AsInt64();
              var curDoneTime = q.GetChild("currentDoneTime").AsInt32();

              // A single saved quest loads through loadDataToQuest without its claimed flag; two
              // or more use loadDataToQuestV2, which also receives isClaimed.
              if (questData.Count == 1)
                  QuestManager.Instance.loadDataToQuest(currentId, isDone, curDoneTime, expireTime);
              else
                  QuestManager.Instance.loadDataToQuestV2(currentId, isDone, curDoneTime, expireTime, isClaimed);

          }   
      }  

    // Pending quests come from the PlayerPrefs string written by the last ToJSONObject on this
    // device, not from root.
    var pendingQuestArray = PlayerPrefs.GetString("pendQuest", string.Empty);
    if (pendingQuestArray.Length > 0) 
    {
        var dataArray = JsonMapper.ToObject(pendingQuestArray);
        foreach (IJsonWrapper dataEntry in dataArray)
        {
            var petUid = dataEntry.GetChild("petUid").AsInt32();
            var qId = dataEntry.GetChild("qid").AsInt32();
            var cd = dataEntry.GetChild("cdStTime").AsInt64();
            var remainingCd = dataEntry.GetChild("cd").AsSingle();
            
            var q = (DonkuQuest) QuestManager.Instance.getQuestByID(qId);

            QuestManager.Instance.setPendingQuest(petUid,q,cd,remainingCd);
        }
    }
    vipRoomData.Load(root.GetChild("vip"));
    // Existing sets are emptied but kept, then refilled with the saved IDs for each item key.
    foreach (var fSet in fragments.Values) {
        fSet.Clear();
    }
    IJsonWrapper fSetChild = null;
    if (root.TryGetChild("fragments", out fSetChild)) {
        foreach (var kvp in fSetChild.GetChildsKeyValuePair()) {
            HashSet<string> fragment = fragments.GetOrConstruct(Convert.ToInt32(kvp.Key));
            fragment.UnionWith(kvp.Value.GetChilds().Select(id => id.AsString()));
        }
    }

    // For fragment items 105–111 with none in inventory, the count is rebuilt from the number of
    // collected fragment IDs. For example, item 107 with three stored IDs and zero in inventory
    // receives AddItem(107, 3).
    int[] fragmentIds = new int[]{ 105, 106, 107, 108, 109, 110, 111 };
    foreach (int fId in fragmentIds) {
        int itemId = fId;
        HashSet<string> hashSet;
        if(inv.GetItemCount(itemId) == 0 && fragments.TryGetValue(itemId, out hashSet) && hashSet.Count > 0)
            inv.AddItem(itemId, hashSet.Count);
    }
    JsonData invitedFrden = null;
    if (root.TryGetChild("InvitedFriend", out invitedFrden))
    {
        Debug.Log("InvitedFriend" + invitedFrden.ToString());
        foreach (IJsonWrapper data in invitedFrden)
        {
             Debug.Log("inviteData" + data.AsString());
            // Friends are appended here without the duplicate check that AddInvitedFriend applies.
            _invitedFriend.Add(data.AsString());
        }
    }

      Debug.LogFormat("Pets loaded: {0}", string.Join(", ", _petList.Select(p => p.PID.ToString()).ToArray()));
    return true;
  }

  public int Money {
    get {
      return money;
    }
    set {
      // Every change notifies listeners with the tag "Money" and flags the data for the next sync.
      money = value;
      if (null != OnPlayerDataChanged)
        OnPlayerDataChanged("Money");

      requireSync = true;
    }
  }

  public int Gems {
    get {
      return gems;
    }
    set {
      gems = value;
      // The gems notification uses the tag "Gem", not "Gems".
      if (null != OnPlayerDataChanged)
        OnPlayerDataChanged("Gem");

      requireSync = true;
    }
  }



  public int Water {
    get {
      return water;
    }
    set {
      // Water cannot exceed MaxWater, which is base plus extra capacity: with base 20 and extra 5,
      // setting 30 stores 25.
      water = System.Math.Min(value, MaxWater);
      if (null != OnPlayerDataChanged)
          OnPlayerDataChanged("Water");

      requireSync = true;
    }
  }

  public int MaxWater {
    get {
      // Reports base plus extra capacity, while the setter changes only the base.
      return maxWater + extraWater;
    }
    set {
      var diff = maxWater - water;
      maxWater = value;

      if (null != OnPlayerDataChanged)
          OnPlayerDataChanged("Water");

      requireSync = true;
    }
  }

  public int ExtraWater {
    get {
      return extraWater;
    }
    set {
      // Water shifts by the change in extra capacity without clamping: raising extra from 0 to 5
      // with water 10 leaves water at 15.
      var diff = value - extraWater;
      extraWater = value;
      water += diff;
      if (null != OnPlayerDataChanged)
          OnPlayerDataChanged("Water");

      requireSync = true;
    }
  }

  public bool checkEnoughMoney(float cost) {
    // Compares as float, so fractional costs work: 10 coins against a cost of 10.5 gives false.
    return (money - cost) >= 0;
  }

  public bool checkEnoughGem(float cost) {
    return (gems - cost) >= 0;
  }

  public bool CheckPurchaseItem(McDef.ItemType type, float cost) {
    // Item types other than coins and gems always pass; a shortfall posts the matching
    // notification event and returns false.
    if (type == McDef.ItemType.kSpecialMoney) {
        if (!checkEnoughMoney(cost)) {
            NotificationHelper.Instance.notice("Event/CoinsNotEnoughEvent");
            return false;
        }
    }
    else if (type == McDef.ItemType.kSpecialGems) {
        if (!checkEnoughGem(cost)) {
            NotificationHelper.Instance.notice("Event/GemsNotEnoughEvent");
            return false;
        }
    }

    return true;
  }

  public void Pay(McDef.ItemType type, int cost) {
    // The absolute value is charged, so a cost of -20 or 20 both remove 20; other item types
    // charge nothing.
    if (type == McDef.ItemType.kSpecialMoney)
      Money -= Mathf.Abs(cost);
    else if (type == McDef.ItemType.kSpecialGems)
      Gems -= Mathf.Abs(cost);
  }

  public void Pay(ItemData item) {
      // Charges coins and gems independently, skipping zero or negative costs.
      if (item.Cost > 0)
        Money -= item.Cost;

      if (item.CostGem > 0)
        Gems -= item.CostGem;
  }
  /// <summary>
  /// Current UTC time in ticks, the unit OnPetUpdate uses for paraLastUpdate.
  /// </summary>
  private static long CurrentTicks {
    get {
      return DateTime.UtcNow.Ticks;
    }
  }

  public void RegisterScheduler() {
    // Prevent registing twice
    if (handlerId != 0)
      return;

    // Runs one update right away, so growth since the last saved tick is applied before the
    // interval starts.
    OnPetUpdate();

    // The interval resumes from paraLastUpdate read as UTC ticks and fires every minute; the
    // returned id blocks a second registration.
    handlerId = McScheduler.Instance.ResumeInterval(new DateTime(paraLastUpdate, DateTimeKind.Utc), TimeSpanAccurate.FromMinute(1), OnPetUpdate, McScheduler.ScheduleFlags.DoNotQueue);

    foreach (var pet in _petList) {
      if (!pet.IsActive)
        continue;
      // Only active pets get their exercise-end timers started or fired.
      pet.InitOrTriggerEndExerciseTimer();
    }
  }

  public void UnregisterScheduler() {
    var s = McScheduler.Instance;

    // Resetting the id lets RegisterScheduler register again later; if the scheduler instance
    // tests false, the id is kept.
    if (s && handlerId != 0) {
      s.RemoveHandler(handlerId);
      handlerId = 0;
    }
  }

  void OnPetUpdate() {
    var ticks = CurrentTicks;
    // 6E+8 ticks is one minute (60 s at 100 ns per tick): a gap of 1.2E+9 ticks gives a delta of 2
    // minutes for each active pet.
    float minuteDelta = (float)(ticks - paraLastUpdate) / 6E+8f;

    foreach (var pet in _petList) {
      if (pet.IsActive) pet.CalculateGrowth(minuteDelta);
    }

    // Advancing the marker after growth means the next tick measures only the time since this one.
    paraLastUpdate = ticks;
    statusLastUpdate = DateTimeHelper.ToUnixTime(System.DateTime.Now);
    
    PlayerDataManager.Instance.HandleMilkBottle();
    // A pending change is uploaded here; if Sync cannot upload, the flag stays set and is retried
    // on the next minute.
    if (requireSync)
      Sync();
    
    TriggerUpdate();
  }

  public void TriggerUpdate() {
    if (null != OnScheduleUpdated)
      OnScheduleUpdated();
  }

  public void Sync() {
    // requireSync is cleared only when an upload is actually requested, so changes made offline or
    // while paused stay pending.
    if (LoginHandler.onlineMode && !LoginHandler.pauseSync) {
      APIManager.getInstance().requestUploadPlayerData();
      requireSync = false;
    }
  }
  public void MarkRequireSync() {
    requireSync = true;
  }

  public bool requireSync = false;

  public McPet GetPetByID(int id) {
    return _petList.FirstOrDefault(pet => pet.UID == id);
  }

  public string UUID {
    get {
      // Read from PlayerPrefs once and cached for later calls.
      if (uuid == null)
        uuid = PlayerPrefs.GetString("uuid", String.Empty);

      return uuid;
    }
  }

  public bool HasFragment(string fragmentId) {
     // Searches every item's set, so a fragment ID counts no matter which item it was filed under.
     return fragments.Values.Any(f => f.Contains(fragmentId));
  }

  public int GetFragmentCount(int itemId) {
    // Reads the inventory count, not the size of the fragment set.
    return PlayerInventory.Instance.GetItemCount(itemId);
  }

  public int getTotalCrystal()
  {
      int totalCrystal = 0;
      // Counts for items 105–111 are read through PlayerDataManager.Instance.PlayerData rather
      // than this instance. Each item adds 100 only when its count exceeds 100, so the total
      // ranges from 0 to 700: a count of 150 adds 100, and exactly 100 adds nothing.
      for (int i = 0; i < 7; i++)
      {
          int frgNo = PlayerDataManager.Instance.PlayerData.GetFragmentCount(105 + i);
          if (frgNo > 100)
          {
              totalCrystal += 100;
          }
      }
      return totalCrystal;
  }

  public void AddFragment(int itemId, string fragmentId) {
    // Creates the set for the item on first use; the fragment is only stored here and is not added
    // to the inventory.
    var w = fragments.GetOrConstruct(itemId);
    w.Add(fragmentId);
  }

  private int _tennisBestScore;
}
