/*
 * Checks StaticDataManager and the controllers that read it, all after one shared boot. It covers
 * item lookups by id and category, the facility foods, the first egg-shop entry and a GDSetting
 * value, then DonkuEvolController's evolution picks, and finally QuestManager's pools and its
 * compulsory-quest state.
 */
using System;
using System.Linq;
using Donku.Quest.Controller;
using Xunit;

// The static database as StaticDataManager loads it, and the lookups and rules the jobs rest on.
public class DataTests
{
    /// <summary>
    /// The field is static, so the boot runs once, on the first read of Data.Value, and every test
    /// of this class shares the resulting StaticDataManager.
    /// </summary>
    static readonly Lazy<StaticDataManager> Data = new Lazy<StaticDataManager>(() =>
    {
        TestWorld.Boot();
        return StaticDataManager.Instance;
    });

    [Fact]
    public void InitDataLoadsItemsByIdAndType()
    {
        var data = Data.Value;
        Assert.IsType<Food>(data.GetItemData(40));
        Assert.Equal(3, data.GetItemCategory(30));
        Assert.Equal((int)ItemData.ItemType.kBuilding, data.GetItemData(30).Type);
        // Every facility item must cast to CropFoodData and name a foodId that getFoodData finds.
        Assert.All(data.GetItemDatas((int)McDef.ItemType.Facility).Cast<CropFoodData>(), c => Assert.NotNull(data.getFoodData(c.foodId)));
        Assert.Equal(606, data.GetEggShopDataList().First().ID);
        Assert.Equal(10, GDSetting.datas["TUTORIAL_END_ID"]);
    }

    [Fact]
    public void EvolutionPrefersAMatchingTraitOverTheCommonParent()
    {
        // Reading Data.Value only forces the shared boot; the checks themselves go through
        // DonkuEvolController's singleton.
        Assert.NotNull(Data.Value);
        var traits = new DonkuEvolController.CurrentGrowthAttribute();
        // A baby 201 with default traits gives 301, and with kindness 50 the result becomes 304;
        // an adult 404 gives -1.
        Assert.Equal(301, DonkuEvolController.Instance.checkEvol(McPetDef.McPetGrowthState.Baby, traits, 201));
        traits.kindness = 50;
        Assert.Equal(304, DonkuEvolController.Instance.checkEvol(McPetDef.McPetGrowthState.Baby, traits, 201));
        Assert.Equal(-1, DonkuEvolController.Instance.checkEvol(McPetDef.McPetGrowthState.Adult, traits, 404));
    }

    [Fact]
    public void CompulsoryQuestsComeFirstAndEveryPoolIsFilled()
    {
        Assert.NotNull(Data.Value);
        var quests = QuestManager.Instance;
        foreach (DonkuQuestPool pool in Enum.GetValues(typeof(DonkuQuestPool)))
            Assert.NotEmpty(quests.getQuestsByPool(pool));
        // On a fresh load the compulsory missions are not yet finished, and getQuestV2(1) returns
        // the quest whose Id is 1.
        Assert.False(quests.IsFinishCompusoloryMission());
        Assert.Equal(1, ((Donku.Quest.Model.DonkuQuest)quests.getQuestV2(1)).Id);
    }
}
