// One catch of the fishing pond: the item and its relative weight for each growth stage (an egg
// catches nothing).
public class FishItemData
{
    public readonly int itemId;
    readonly int[] rates;

    public FishItemData(int item, int baby_rate, int teen_rate, int mature_rate)
    {
        itemId = item;
        rates = new[] { 0, baby_rate, teen_rate, mature_rate };
    }

    public float GetProb(McPetDef.McPetGrowthState state)
    {
        return rates[(int)state];
    }
}
