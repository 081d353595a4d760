// Constants compared with the int columns of the static database.
public static class GameDef
{
    public static class ItemType
    {
        // Item.type of a pet egg; its refid is the Donku id.
        public const int ITEM_PETPMODEL = 6;
    }
}

public static class AchievementDef
{
    // Achievement categories that are never saved with the player data.
    public enum Category
    {
        kEvent = 12,
        kEventPetStatus,
        kVIP,
    }
}

public static class ShopTabType
{
    // Item.type of the farm crystals and decorations.
    public const int kDecoration = 5;
}

// Level-up reward item ids.
public enum GPBoolID
{
    PET_LVUP_MONEY = 82,
    PET_LVUP_CRYSTAL = 117,
}

// Idle action ids of PetIdleActionData.ActionID.
public static class PetAction
{
    public const int IDLE = 0, MOVE = 1, LOOKAROUND = 2, TOUCH = 3, SLEEP = 4, SITDOWN = 5, RANDOMAR = 6;
}

// A season lasts 5 days; its name is the asset name of its textures.
public enum Seasons
{
    Spring = 1,
    Summer,
    Autumn,
    Winter,
}

public enum Weathers
{
    Sunny,
    Rainny,
    Cloudy,
    Snowy,
    unknown,
}

// A crop's state is the number of its stages that have ended: the third ends at harvest, the
// fourth (the wither period) at wither.
public enum FarmGrowableState
{
    Harvest = 3,
    Wither,
}
