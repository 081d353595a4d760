using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Shows loot that the caller has already given to the player: 2D icons drop from a world point onto the UI
// and fly to their button (coins to the gold button, pet stats and XP to the pet status, anything else to the
// food button); 3D crystals fly from a farm fragment to their target. Items are pooled; a hidden one is in HIDE.
public class DropItemMgr : MonoBehaviour
{
    // A new item starts in PRE_SHOW (GetFragmentItem, made outside the pool, is shown from there).
    public enum DroppedItemState { PRE_SHOW, HIDE, DROPPING, STAYING, GETTING }

    // PlayerInventory's special items: 82 coins, 83..87 creativity, leadership, sociability, kindness,
    // endurance, 88 XP.
    private const int ITEM_MONEY = 82;
    private const int ITEM_XP = 88;
    // An icon nobody taps flies to its button this long after it was shown (the drop takes 1s).
    private const float AUTO_GET_TIME = 2f;

    public static DropItemMgr instance;

    private readonly Stack<DroppedItem> free2D = new Stack<DroppedItem>();
    private readonly Stack<DroppedItem> free3D = new Stack<DroppedItem>();
    private readonly Dictionary<DroppedItem, float> shownAt = new Dictionary<DroppedItem, float>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    void Update()
    {
        foreach (var pair in shownAt)
        {
            if (pair.Key.state == DroppedItemState.STAYING && Time.time - pair.Value >= AUTO_GET_TIME)
                pair.Key.ToInventory();
        }
    }

    // One 2D item for each field of the result above zero, in PlayerInventory's item order; stamina,
    // strength and agility have no item.
    public static IEnumerable CreateDropItemData(BuffResult result)
    {
        int[] counts = { result.money, (int)result.c, (int)result.l, (int)result.s, (int)result.k, (int)result.e, result.xp };
        for (int i = 0; i < counts.Length; i++)
        {
            if (counts[i] > 0) yield return new DropItemData2D(ITEM_MONEY + i, counts[i], Vector2.zero);
        }
    }

    public void ShowDropItem(Vector3 worldPos, List<DropItemData2D> items, IDropItemMgr ui, Camera worldCam, Camera uiCam)
    {
        RectTransform parent = ui.GetTargetTransform();
        foreach (var d in items)
        {
            Vector2 target = d.itemId == ITEM_MONEY ? ui.GetGoldBtnScreenPos()
                : d.itemId > ITEM_MONEY && d.itemId <= ITEM_XP ? ui.GetPetStatusScreenPos() : ui.GetFoodBtnScreenPos();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, target, uiCam, out d.targetPos);
            var item = (DroppedItem2D)Take(free2D, "Prefab/DroppedItem2D", parent);
            item.SetData(d, uiCam, worldCam, ui, null);
            item.Show(Vector3.zero, worldPos);
            shownAt[item] = Time.time;
        }
    }

    public void CreateDropCystal(Transform from, DropItemData3D data)
    {
        var item = Take(free3D, "Prefab/DroppedItem3D", transform);
        item.transform.position = from.position;
        item.transform.rotation = from.rotation;
        item.SetData(data, null);
        item.Show(Vector3.zero, from.position);
    }

    // Called by the item when its flight is over: back to HIDE and into the pool.
    public void KillDropItem(DroppedItem item)
    {
        if (item.EndCallback != null) item.EndCallback(item);
        shownAt.Remove(item);
        item.Reset();
        (item is DroppedItem2D ? free2D : free3D).Push(item);
    }

    // A pooled item, or a new one from the prefab.
    private DroppedItem Take(Stack<DroppedItem> free, string prefab, Transform parent)
    {
        DroppedItem item;
        if (free.Count > 0) item = free.Pop();
        else
        {
            item = Instantiate(Resources.Load<GameObject>(prefab)).GetComponent<DroppedItem>();
            item.Reset();
        }
        item.transform.SetParent(parent, false);
        item.mgr = this;
        return item;
    }
}
