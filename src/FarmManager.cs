using System.Linq;
using Builder;
using Donku.Quest.Controller;
using LitJson;

// The player's farm: templates come from the "farm" bundle by item id, the layout is kept in
// PlayerData.FarmData, items 800-899 are farm extensions (regions), and the water capacity is what
// the placed facilities give, less one per growing crop.
public class FarmManager : AbstractBuilderManager
{
    // GameWorld may create the free extensions and ask for water before this farm's Awake has
    // loaded the layout; until then nothing is laid out or saved.
    bool loaded;

    protected override string farmTemplatePath => "farm";

    public override string farmItemId => "FarmItem";

    protected override void Awake()
    {
        RegisterOverlapProvider(PooProvider.Instance);
        base.Awake();
    }

    protected override FarmItemTemplate GetTemplate(int templateId)
    {
        FarmItemTemplate template;
        if (!templates.TryGetValue(templateId, out template)
            && (template = AAssetBundleController.Instance.GetBundleAsset<FarmItemTemplate>(farmTemplatePath, templateId.ToString())))
        {
            templates[templateId] = template;
        }

        return template;
    }

    public override void Create(int templateId)
    {
        if (templateId / 100 != 8)
        {
            base.Create(templateId);
        }
        else if (AddExtension(templateId) && loaded)
        {
            var region = StaticDataManager.Instance.GetRegionData(templateId).bounds;
            SpawnGrid(region);
            UpdateBoundaries(FarmRegion.Boundary(regions));
            Save();
        }
    }

    // Counts an extension once and adds its region; true when the region is new.
    bool AddExtension(int templateId)
    {
        var region = StaticDataManager.Instance.GetRegionData(templateId);
        if (region == null || HasItem(templateId))
        {
            return false;
        }

        createdItems.Add(templateId, 1);
        return regions.Add(region.bounds);
    }

    // A new item's handler starts when its placement ends; a placed or moved room links up with
    // its neighbours.
    public override void Apply()
    {
        var placing = createMode;
        base.Apply();
        if (placing && !createMode)
        {
            SelectedInstance.InitHandler();
            Save();
        }

        (SelectedInstance?.Handler as VIPRoomHandler)?.UpdateChainData();
    }

    // confirm ends a purchase: the placed item is paid for and counts for quests.
    public void Apply(bool confirm)
    {
        Apply();
        if (!confirm || !purchaseMode || createMode)
        {
            return;
        }

        purchaseMode = false;
        var item = StaticDataManager.Instance.GetItemData(SelectedInstance.Template.Id);
        var playerData = PlayerDataManager.Instance.PlayerData;
        playerData.Pay(item);
        AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagoryBuyingFacility, 0, item.ID, 1f);
        QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.BuyFacility, playerData.CurrentPet.UID, item.ID);
        NotificationHelper.Instance.notice(NotificationDef.kQuestCompulsoryFarm + "/" + item.ID, item.ID);
    }

    public bool hasFacility(int templateId) => HasItem(templateId);

    public bool reachMaxFacility(int templateId)
    {
        var facility = StaticDataManager.Instance.getFacilityData(templateId);
        return facility != null && CountItem(templateId) >= facility.MaxQuantity;
    }

    public void UpdateWaterAmount()
    {
        var staticData = StaticDataManager.Instance;
        int capacity = 0, crops = 0;
        foreach (var templateId in createdItems)
        {
            var facility = staticData.getFacilityData(templateId);
            if (facility != null)
            {
                capacity += facility.Water * createdItems[templateId];
            }
        }

        foreach (var crop in staticData.FarmData)
        {
            crops += createdItems[crop.ID];
        }

        var playerData = PlayerDataManager.Instance.PlayerData;
        playerData.MaxWater = capacity;
        playerData.Water = playerData.MaxWater - crops;
    }

    // An item still being placed for purchase is left out.
    public override void Save()
    {
        var data = new JsonData();
        data["version"] = serializedVersion;
        var list = data["items"] = new JsonData();
        list.SetJsonType(JsonType.Array);
        foreach (var instance in items.Values)
        {
            if (createMode && instance.Id == selectedItemId)
            {
                continue;
            }

            var item = new JsonData();
            item["id"] = instance.Id;
            item["template"] = instance.Template.Id;
            item["x"] = instance.X;
            item["y"] = instance.Y;
            item["quadrant"] = instance.Quadrant;
            instance.OnSaveData(item);
            list.Add(item);
        }

        var extensions = data["extensions"] = new JsonData();
        extensions.SetJsonType(JsonType.Array);
        foreach (var templateId in createdItems)
        {
            if (templateId / 100 == 8)
            {
                extensions.Add(templateId);
            }
        }

        PlayerDataManager.Instance.PlayerData.FarmData = data;
    }

    // Runs in Awake, before the grids are laid and the boundary is worked out; the water amount
    // and the rooms' links follow the loaded layout.
    protected override void Load()
    {
        var data = PlayerDataManager.Instance.PlayerData.FarmData;
        foreach (var extension in data.GetChild("extensions").GetChilds())
        {
            AddExtension(extension.AsInt32());
        }

        foreach (JsonData item in data.GetChild("items").GetChilds())
        {
            var instance = Create(item.GetChild("template").AsInt32(), item.GetChild("id").AsInt32(), item.GetChild("x").AsInt32(), item.GetChild("y").AsInt32(), item.GetChild("quadrant").AsInt32(), false);
            if (instance)
            {
                instance.OnLoadData(item);
            }
        }

        loaded = true;
        UpdateWaterAmount();
        Instances.Select(instance => instance.Handler).OfType<VIPRoomHandler>().FirstOrDefault()?.UpdateChainData();
    }
}
