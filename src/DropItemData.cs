using UnityEngine;

// One piece of loot: which item and how many. The manager fills targetPos where the caller gives none.
public class DropItemData
{
    public int itemId;
    public int count;

    protected DropItemData(int itemId, int count)
    {
        this.itemId = itemId;
        this.count = count;
    }
}

// A UI icon; targetPos is local to the rect the icons are shown under.
public class DropItemData2D : DropItemData
{
    public Vector2 targetPos;

    public DropItemData2D(int itemId, int count, Vector2 targetPos) : base(itemId, count)
    {
        this.targetPos = targetPos;
    }
}

// A 3D item flying to a world position (camera-local for GetFragmentItem).
public class DropItemData3D : DropItemData
{
    public Vector3 targetPos;

    public DropItemData3D(int itemId, int count, Vector3 targetPos) : base(itemId, count)
    {
        this.targetPos = targetPos;
    }
}

public delegate void OnDroppedItemEnd(DroppedItem item);
