// Quest pools, the Quest.type column of the static database.
public enum DonkuQuestPool
{
    Compusolory = 1,
    Donku,
    Place,
    Time,
    Random,
}

// Quest categories, the Quest.category column, which is also the event passed first to
// QuestManager.checkQuestCondition.
public enum DonkuQuestCatagory
{
    FeedFood = 1,
    EAT = 2,                        // a crop harvested
    UsingFacility = 3,              // also a mini game played
    Medical = 4,
    BuyFacility = 5,
    MultiDonkuUsingFacility = 7,
    FARM_HARVEST = 8,               // a crop planted
    Shower = 9,
    BuyEgg = 12,
    FeedFoodByGroup = 13,
}
