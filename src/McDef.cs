using System;

// Game-wide definitions shared by the shop, the farm, the tutorials and the settings.
public static class McDef
{
    // Item.type values of the static database (1 food, 2 crops, 3 facilities, 4 special items),
    // the vegetable-group item of quest conditions, and the two currencies.
    public enum ItemType
    {
        kFood = 1,
        Facility = 2,
        kFacility = 3,
        kSpecial = 4,
        kVegetableGroup = 902,
        kSpecialMoney = 999,
        kSpecialGems = 1000,
    }

    // Shop tabs, tested as flags.
    [Flags]
    public enum Category
    {
        Farm = 1,
        Facility = 2,
        Food = 4,
    }

    // Tutorial pages 0..10 (page 10 has no name in the code); total sizes the per-page arrays.
    public enum TutorialId
    {
        grow_harvest,
        ar,
        feeding,
        status,
        tennis,
        bathing,
        health_personality,
        health_volution,
        person_taining,
        barn,
        total = 11,
    }

    public enum McPetEmotion
    {
        NONE,
        HAPPY,
        ANGRY,
        CRY,
        SMILE,
        SLEEPY,
        SICK,
        DIRTY,
    }

    // Saved as an int in PlayerPrefs and on the settings slider (0..2).
    public enum QualityLv
    {
        Low,
        Mid,
        High,
    }

    // Crystal i is item 105 + i.
    public enum CrystalColor
    {
        Red,
        Orange,
        Yellow,
        Green,
        Blue,
        Indigo,
        Violet,
    }

    // Growth stages a facility admits.
    [Flags]
    public enum DonkuStageFlags
    {
        empty = 0,
        egg = 1,
        baby = 2,
        teen = 4,
        adult = 8,
    }

    public enum McThumbnailEditorStage
    {
        NONE,
        Bg,
        STICKER,
    }

    public enum PetWalkType
    {
    }
}
