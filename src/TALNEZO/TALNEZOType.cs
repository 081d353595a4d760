namespace TALNEZO
{
    // Kinds read from the math table rows, by number or by name (ShortCut.Get).
    public enum BuildingType
    {
        STORAGE = 0,
        PRODUCT,
        ARMFACTORY,
        DEFENSE,
        OBSTACLE,
    }

    // What a building costs, is refilled with or produces (the resources of Capacity and the gem
    // prices of the shield shop).
    public enum CurrencyType
    {
        COIN = 0,
        CUBE,
        GEM,
    }

    // One target, or everything within damage_radius.
    public enum DamageType
    {
        SINGLE = 0,
        SPLASH,
    }

    // How a unit moves; as a target column, which units can be attacked.
    public enum MoveType
    {
        GROUND = 0,
        AIR,
        BOTH,
    }
}
