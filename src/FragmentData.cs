using System;

// A fragment point near the player, as the server reports it: the fragment item at the
// coordinate, its id, and an extra item that disappears at the given time.
public struct FragmentPointData
{
    public GeoPoint coordinate;
    public float distance;
    public float radius;
    public int fragment;
    public string fragmentId;
    public int extraItem;
    public DateTime extraItemDisappearTime;
}

// A row of FragmentConverter: collecting item sourceId gives quantity of itemId.
public class FragmentItemMappingData
{
    public int sourceId;
    public int itemId;
    public int quantity;
}
