/*
 * Tracks VIP rooms as a map from room id to slot array and as a flat order list in which a 0
 * separates groups of rooms. For example, [5,7,0,9] means group {5,7} followed by group {9}.
 * Removing, reordering or assigning rooms changes that list and calls OnRequireUpdate, which
 * raises OnOrderUpdated and, in the PlayerData subclass, marks the parent for sync.
 * TidyUpOrderList collapses repeated separators and runs on every Load and Save. Group queries
 * find a room's group by scanning for the nearest 0 on each side. They may add empty slot entries
 * for rooms they meet without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class PlayerDataVIPRoomData : VIPRoomData {
    private readonly PlayerData parent;

    public PlayerDataVIPRoomData(PlayerData parent) { this.parent = parent; }

    /// <summary>
    /// Marks the owning PlayerData for sync before the event fires, so listeners already see it
    /// flagged.
    /// </summary>
    protected override void OnRequireUpdate() {
        if (parent != null) {
            parent.MarkRequireSync();
        }

        base.OnRequireUpdate();
    }
}

public class VIPRoomData : ICollection<KeyValuePair<int, int[]>>, IDictionary<int, int[]> {
    /// <summary>
    /// One shared zero-length array is returned for missing or null slots. Its length is 0, so no
    /// caller can write into it.
    /// </summary>
    private static readonly int[] emptySlots = new int[0];

    private readonly List<int>          vipRoomOrder = new List<int>();
    /// <summary>
    /// Room ids are kept only when positive, because 0 in vipRoomOrder means a group separator.
    /// </summary>
    private readonly Dictionary<int, int[]> vipRoomSlots = new Dictionary<int, int[]>();

    public event Action OnOrderUpdated;

    bool ICollection<KeyValuePair<int, int[]>>.IsReadOnly { get { return false; } }

    /// <summary>
    /// These interface adders skip ids of 0 or below and do not call OnRequireUpdate.
    /// </summary>
    void IDictionary<int, int[]>.Add(int key, int[] value) {
        if (key <= 0) {
            return;
        }

        vipRoomSlots[key] = value ?? emptySlots;
    }

    void ICollection<KeyValuePair<int, int[]>>.Add(KeyValuePair<int, int[]> item) {
        if (item.Key <= 0) {
            return;
        }

        vipRoomSlots[item.Key] = item.Value ?? emptySlots;
    }

    bool IDictionary<int, int[]>.ContainsKey(int key) {
        if (key <= 0) {
            return false;
        }

        return vipRoomSlots.ContainsKey(key);
    }

    /// <summary>
    /// Null and empty arrays count as equal. Otherwise the arrays must match element by element, so
    /// {1,2} is contained but {2,1} is not.
    /// </summary>
    bool ICollection<KeyValuePair<int, int[]>>.Contains(KeyValuePair<int, int[]> item) {
        if (item.Key <= 0) {
            return false;
        }

        var value = item.Value;

        int[] slots;

        if (!vipRoomSlots.TryGetValue(item.Key, out slots)) {
            return false;
        }

        if (value == slots) {
            return true;
        }

        if ((slots == null || slots.Length < 1) &&
            (value == null || value.Length < 1)) {
            return true;
        }

        if (slots == null || value == null) {
            return false;
        }

        if (slots.Length != value.Length) {
            return false;
        }

        for (int i = 0, count = slots.Length; i < count; ++i) {
            if (slots[i] != value[i]) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Reports whether the id had slots, then removes it from both the order and the slots.
    /// </summary>
    bool IDictionary<int, int[]>.Remove(int key) {
        bool contains = vipRoomSlots.ContainsKey(key);
        Remove(key, true);
        return contains;
    }

    bool ICollection<KeyValuePair<int, int[]>>.Remove(KeyValuePair<int, int[]> item) {
        bool contains = vipRoomSlots.ContainsKey(item.Key);
        Remove(item.Key, true);
        return contains;
    }

    bool IDictionary<int, int[]>.TryGetValue(int roomId, out int[] slots) {
        return vipRoomSlots.TryGetValue(roomId, out slots);
    }

    void ICollection<KeyValuePair<int, int[]>>.CopyTo(KeyValuePair<int, int[]>[] array, int arrayIndex) { ((ICollection<KeyValuePair<int, int[]>>)vipRoomSlots).CopyTo(array, arrayIndex); }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()                     { return vipRoomSlots.GetEnumerator(); }

    public int                                                  Count  { get { return vipRoomSlots.Count; } }
    public ICollection<int>                         Keys   { get { return vipRoomSlots.Keys; } }
    public ICollection<int[]> Values { get { return vipRoomSlots.Values; } }

    /// <summary>
    /// Reading a missing id gives the shared empty array. Writing stores the value, null becoming
    /// empty, and calls OnRequireUpdate.
    /// </summary>
    public int[] this[int roomId] {
        get {
            int[] slots;
            vipRoomSlots.TryGetValue(roomId, out slots);
            return slots ?? emptySlots;
        }

        set {
            vipRoomSlots[roomId] = value ?? emptySlots;
            OnRequireUpdate();
        }
    }

    public bool IsStart(int roomId) { //开始Room
        if (roomId <= 0) {
            return true;
        }

        int roomIndex = vipRoomOrder.IndexOf(roomId); //IndexOf 用于返回对象在数组第一个匹配项的位置，他的搜索是从数组的头部开始搜索

        if (roomIndex <= 0) {
            return true;
        }

        // True when the entry just before the room is 0. In [5,7,0,9], room 9 sits at index 3, the
        // last 0 at or before it is at 2, and 2+1 == 3, so it is a start. Room 7 finds no 0, and
        // -1+1 != 1, so it is not.
        return vipRoomOrder.LastIndexOf(0, roomIndex) + 1 == roomIndex;
    }

    public bool IsEnd(int roomId) {
        if (roomId <= 0) {
            return true;
        }

        int roomIndex = vipRoomOrder.IndexOf(roomId);

        if (roomIndex < 0 || roomIndex + 1 >= vipRoomOrder.Count) {
            return true;
        }

        // True when the entry just after the room is 0. In [5,7,0,9], room 7 at index 1 finds a 0
        // at index 2, and 2-1 == 1, so it is an end. A room that is missing, or last in the list,
        // always counts as an end.
        return vipRoomOrder.IndexOf(0, roomIndex) - 1 == roomIndex;
    }

    /// <summary>
    /// Replaces both the slots and the order from the holder's "vip_slots" and "vip_order"
    /// children, then collapses repeated separators.
    /// </summary>
    public void Load(LitJson.JsonData holder) {
        vipRoomSlots.Clear();

        foreach (var node in holder.GetChild("vip_slots").GetChilds()) {
            vipRoomSlots[node.GetChild("id").AsInt32()] = node.GetChild("slots").GetChilds().Select(slot => slot.AsInt32()).ToArray();
        }
        vipRoomOrder.Clear();
        vipRoomOrder.AddRange(holder.GetChild("vip_order").GetChilds().Select(id => id.AsInt32()));

        TidyUpOrderList();
    }

	public void Save(LitJson.JsonData holder)
	{
		TidyUpOrderList();
		JsonData nodes = new JsonData();
		nodes.SetJsonType(LitJson.JsonType.Array);
		foreach (var kv in vipRoomSlots) {
			JsonData node = new JsonData();
			node.SetJsonType(LitJson.JsonType.Object);
			node["id"] = kv.Key;
			 // Serializes to text and parses back, turning the int array into a JsonData array
			 // node.
			 JsonData slot = JsonMapper.ToObject(JsonMapper.ToJson(kv.Value));
			 node["slots"] = slot;
			nodes.Add(node);
		}
		
		holder["vip_slots"] = nodes;
		holder["vip_order"] = JsonMapper.ToObject(JsonMapper.ToJson(vipRoomOrder));
	}

    /// <summary>
    /// Creates a zeroed array, or resizes an existing one while keeping its leading values. It does
    /// not touch the order and does not call OnRequireUpdate.
    /// </summary>
    public void Add(int roomId, int slotsCount) {
        if (roomId <= 0 || slotsCount <= 0) {
            return;
        }

        int[] slots;
        vipRoomSlots.TryGetValue(roomId, out slots);

        if (slots == null) {
            slots = new int[slotsCount];
        }
        else if (slots.Length != slotsCount) {
            Array.Resize(ref slots, slotsCount);
        }

        vipRoomSlots[roomId] = slots;
    }

    /// <summary>
    /// A room at either end of the list, or next to a separator, is cut out. A room inside a group
    /// is replaced with 0, which splits the group. For example, removing 7 from [5,7,9] gives
    /// [5,0,9], and removing 5 gives [7,9]. withContents false keeps the room's slots, or adds an
    /// empty entry for it.
    /// </summary>
    public void Remove(int roomId, bool withContents) {
        if (roomId <= 0) {
            return;
        }

        int roomOrderCount = vipRoomOrder.Count;
        int roomIndex      = vipRoomOrder.IndexOf(roomId);

        if (roomIndex < 0) {
            if (withContents) {
                vipRoomSlots.Remove(roomId);
            }

            return;
        }

        if (roomIndex == 0 || roomIndex == roomOrderCount - 1 || roomIndex > 0 && vipRoomOrder[roomIndex - 1] == 0 || roomIndex < roomOrderCount - 1 && vipRoomOrder[roomIndex + 1] == 0) {
            vipRoomOrder.RemoveAt(roomIndex);
            roomOrderCount = vipRoomOrder.Count;
        }
        else {
            vipRoomOrder[roomIndex] = 0;
        }

        if (withContents) {
            vipRoomSlots.Remove(roomId);
        }
        else if (!vipRoomSlots.ContainsKey(roomId)) {
            vipRoomSlots.Add(roomId, emptySlots);
        }

        OnRequireUpdate();
    }

    public void Clear() {
        vipRoomSlots.Clear();
        vipRoomOrder.Clear();
    }

    /// <summary>
    /// A run of zeros followed by a room is cut down to one 0. [5,0,0,0,9] becomes [5,0,9]. gaps
    /// starts at -1 so that the first zero of a run is kept. Moving i back by gaps places it on the
    /// removed range before RemoveRange. Zeros at the end of the list are left in place.
    /// </summary>
    public void TidyUpOrderList() {
        for (int i = 0, gaps = -1; i < vipRoomOrder.Count; ++i) {
            if (vipRoomOrder[i] == 0) {
                ++gaps;
            }
            else {
                if (gaps > 0) {
                    i -= gaps;
                    vipRoomOrder.RemoveRange(i, gaps);
                }

                gaps = -1;
            }
        }
   }

    /// <summary>
    /// Moves the given ids, in their given order, into a new group at the end. An empty collection,
    /// or one the duplicate check flags, changes nothing. With [5,7,9] and {7,3}, removing 7 gives
    /// [5,0,9], a separator is added, and the result is [5,0,9,0,7,3].
    /// </summary>
    public void SetRoomOrder(ICollection<int> roomIds) {
        if (roomIds.IsEmpty()) {
            return;
        }

        if (roomIds.HasDuplicatedItems()) {
            UnityEngine.Debug.LogErrorFormat("Duplicated items found: {0}", string.Join(", ", roomIds.AllDuplicatedItems().Select(id => Convert.ToString(id)).ToArray()));
            return;
        }

        int roomOrderCount = vipRoomOrder.Count;

        if (roomOrderCount > 0) {
            foreach (int roomId in roomIds) {
                Remove(roomId, false);
            }

            roomOrderCount = vipRoomOrder.Count;

            if (roomOrderCount > 0 && vipRoomOrder[roomOrderCount - 1] != 0) {
                vipRoomOrder.Add(0);
            }
        }

        vipRoomOrder.AddRange(roomIds);
        OnRequireUpdate();
    }

    public int[] GetRoomOrder(int roomId) {
        if (roomId <= 0) {
            return emptySlots;
        }

        int roomIndex = vipRoomOrder.IndexOf(roomId);

        if (roomIndex < 0) {
            return emptySlots;
        }

        // The group starts after the nearest 0 at or before the room, or at index 0 when there is
        // none.
        int start = vipRoomOrder.LastIndexOf(0, roomIndex) + 1;
        // With no 0 after the room, IndexOf gives -1, so end becomes -2 and is clamped to the last
        // index. In [5,0,9,0,7,3], room 3 gives start 4, end 5 and the group [7,3].
        int end   = vipRoomOrder.IndexOf(0, roomIndex) - 1;

        if (end < 0) {
            end = vipRoomOrder.Count - 1;
        }

        return vipRoomOrder.GetRange(start, end - start + 1).ToArray();
    }

    /// <summary>
    /// Joins the slot arrays of the room's group in order and returns the offset where this room's
    /// slots begin. If 7 has {11,12} and 3 has {13} in group [7,3], room 3 gets {11,12,13} and 2 is
    /// returned. A room outside the order gets its own slots and 0.
    /// </summary>
    public int GetRoomContents(int roomId, out int[] slots) {
        if (roomId <= 0) {
            slots = emptySlots;
            return 0;
        }

        int roomIndex = vipRoomOrder.IndexOf(roomId);

        if (roomIndex < 0) {
            int[] existingContents;

            if (!vipRoomSlots.TryGetValue(roomId, out existingContents)) {
                // Adds an empty entry for the unknown room, so it shows up in Keys from now on.
                vipRoomSlots.Add(roomId, emptySlots);
            }

            slots = existingContents ?? emptySlots;
            return 0;
        }

        int start = vipRoomOrder.LastIndexOf(0, roomIndex) + 1;
        int end   = vipRoomOrder.IndexOf(0, roomIndex) - 1;

        if (end < 0) {
            end = vipRoomOrder.Count - 1;
        }

        var roomOrder = vipRoomOrder.GetRange(start, end - start + 1);
        var contents  = new List<int>();
        int result    = -1;

        for (int i = 0, count = roomOrder.Count; i < count; ++i) {
            if (start + i == roomIndex) {
                result = contents.Count;
            }

            int[] currSlots;
            int   currId = roomOrder[i];

            if (vipRoomSlots.TryGetValue(currId, out currSlots)) {
                if (!currSlots.IsEmpty()) {
                    contents.AddRange(currSlots);
                }
            }
            else if (currId > 0) {
                // Rooms in the group that have no slots get an empty entry and add nothing to the
                // offset.
                vipRoomSlots.Add(currId, emptySlots);
            }
        }

        slots = contents.ToArray();
        return result;
    }

    public IEnumerator<KeyValuePair<int, int[]>> GetEnumerator()
    {
        return vipRoomSlots.GetEnumerator();
    }

    /// <summary>
    /// Logs, then raises OnOrderUpdated when it has listeners. Subclasses override it to add their
    /// own step and then call the base.
    /// </summary>
    protected virtual void OnRequireUpdate()
    {   
        UnityEngine.Debug.Log("On Require Update");
        if (OnOrderUpdated != null)
        {
            OnOrderUpdated();
        }
    }
}
