using LitJson;

// One row of the Item table. Name is a plain name (screens use the language key
// common/item/<ID>). Type is the table's type column (see McDef.ItemType), Category the
// shop tab the item shows in (0 for none), and ActionJson the optional action column (null when
// empty). The subclasses add the columns of the table joined on refid.
public class ItemData
{
    public enum ItemType
    {
        kBuilding = 3,
    }

    public int ID { get; }
    public int Type { get; }
    public int ReferenceId { get; }
    public string Name { get; }
    public int Cost { get; }
    public int CostGem { get; }
    public int Order { get; }
    public int Category { get; }
    public JsonData ActionJson { get; }

    public ItemData(DBAccess.RawEntry entry)
    {
        ID = entry.GetInteger("id");
        Type = entry.GetInteger("type");
        ReferenceId = entry.GetInteger("refid");
        Name = entry.GetString("name");
        Cost = entry.GetInteger("cost");
        CostGem = entry.GetInteger("gem");
        Order = entry.GetInteger("order");
        Category = entry.GetInteger("category");
        string action = entry.GetString("action");
        if (action.Length > 0)
            ActionJson = JsonMapper.ToObject(action);
    }
}

// Item joined with Food: Feed is the hunger it restores, Calories (Item.calories, kcal) add
// weight, and static foods stay out of the shop.
public class Food : ItemData
{
    public int GroupID { get; }
    public bool IsStatic { get; }
    public McBuff BuffAttribute { get; }
    public float Feed { get; }
    public float Calories { get; }

    public Food(DBAccess.RawEntry entry)
        : base(entry)
    {
        GroupID = entry.GetInteger("group");
        IsStatic = entry.GetInteger("static") != 0;
        BuffAttribute = new McBuff(entry.GetString("eff_attri", "{}"));
        Feed = entry.GetFloat("feed");
        Calories = entry.GetFloat("calories");
    }
}

// Item joined with Facility. Time is the exercise length in minutes; an empty buff column gives
// a null buff. Water is what the facility adds to the farm's water capacity and MaxQuantity how
// many the farm may hold.
public class Facility : ItemData
{
    public bool IsStatic { get; }
    public int MaxPeople { get; }
    public int MaxQuantity { get; }
    public int Water { get; }
    public float Time { get; }
    public McBuff BuffAttribute { get; }
    public McBuff MultipleDonkuBuff { get; }

    public Facility(DBAccess.RawEntry entry)
        : base(entry)
    {
        IsStatic = entry.GetInteger("static") != 0;
        MaxPeople = entry.GetInteger("max_ppl");
        MaxQuantity = entry.GetInteger("max_quantity");
        Water = entry.GetInteger("water");
        Time = entry.GetFloat("time");
        string buff = entry.GetString("ref_attri"), multi = entry.GetString("multi_bonus_attri");
        BuffAttribute = buff.Length > 0 ? new McBuff(buff) : null;
        MultipleDonkuBuff = multi.Length > 0 ? new McBuff(multi) : null;
    }
}

// Item joined with EggShop and Donku: the egg of pet DonkuId, whose prefab is DonkuSrc.
public class EggShopData : ItemData
{
    public int DonkuId { get; }
    public string DonkuSrc { get; }

    public EggShopData(DBAccess.RawEntry entry)
        : base(entry)
    {
        DonkuId = entry.GetInteger("eggDonkuId");
        DonkuSrc = entry.GetString("donkuSrc");
    }
}

// A stack of one item in the player's inventory.
public class ItemInstance
{
    public int id;
    public int quantity;
}
