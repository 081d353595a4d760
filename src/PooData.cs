/*
 * Tracks droppings on the farm. PooData keeps each one's id and 2D position, raises spawn and
 * despawn events, flags the player data for sync and forwards every position to the shared
 * PooProvider. PooProvider queues adds and removes and applies them only when IsOverlap runs,
 * mapping each position to a grid coordinate and keeping a per-cell count so a cell stays blocked
 * while any dropping remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Builder;
using UnityEngine;

// poo data
public class PooData : IEnumerable<KeyValuePair<int, Vector2>>
{
    private readonly PlayerData playerData;
    private readonly Dictionary<int, Vector2> dirtyStuffs = new Dictionary<int, Vector2>();
    /// <summary>
    /// Ids come from a pre-increment, so the first dropping gets 2 and ids are not reused within an
    /// instance.
    /// </summary>
    private int freeNum = 1;

    public PooData(PlayerData playerData)
    {
        this.playerData = playerData;
    }

    public event Action<Vector2, int> OnSpawnPoo;
    public event Action<Vector2, int> OnDespawnPoo;

    IEnumerator IEnumerable.GetEnumerator()
    {
        return dirtyStuffs.GetEnumerator();
    }

    public int SpawnPoo(Vector2 position)
    {
        // The dictionary and the provider get the position together; DespawnPoo removes it from
        // both.
        dirtyStuffs.Add(++freeNum, position);
        PooProvider.Instance.Add(position);

        if (OnSpawnPoo != null)
        {
            OnSpawnPoo(position, freeNum);
        }

        playerData.MarkRequireSync();
        return freeNum;
    }

    public void DespawnPoo(int id)
    {
        Vector2 position;
        // Unknown ids are ignored: no provider change, event or sync mark.
        if (this.dirtyStuffs.TryGetValue(id, out position))
        {
            PooProvider.Instance.Remove(position);
            dirtyStuffs.Remove(id);
            if (OnDespawnPoo != null)
            {
                OnDespawnPoo(position, id);
            }

            playerData.MarkRequireSync();
        }
    }

    public int Count
    {
        get { return dirtyStuffs.Count; }
    }

    public ICollection<Vector2> AllPoos
    {
        get { return dirtyStuffs.Values; }
    }

    public void RestoreAllPoos(IEnumerable<Vector2> positions)
    {
        // Each position goes through SpawnPoo with a new id, so OnSpawnPoo fires and a sync is
        // marked once per position.
        this.dirtyStuffs.Clear();
        foreach (var p in positions)
        {
            SpawnPoo(p);
        }
    }

    public IEnumerator<KeyValuePair<int, Vector2>> GetEnumerator()
    {
        return dirtyStuffs.GetEnumerator();
    }
}

public class PooProvider : IFarmOverlapProvider
{
    private static PooProvider instance;

    private readonly Dictionary<Coordinate2D, int> overlap = new Dictionary<Coordinate2D, int>();
    private readonly Queue<Vector2> pendingAdd = new Queue<Vector2>();
    private readonly Queue<Vector2> pendingRemove = new Queue<Vector2>();
    private readonly HashSet<Coordinate2D> temp = new HashSet<Coordinate2D>();

    /// <summary>
    /// Created on first access, without locking.
    /// </summary>
    public static PooProvider Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PooProvider();
            }

            return instance;
        }
    }

    /// <summary>
    /// Drains the adds before the removes so a cell's count ends right whichever order they were
    /// queued. Each Vector2 (x, y) is mapped as world (x, 0, y) through the farm's block size and
    /// transform.
    /// </summary>
    public bool IsOverlap(Coordinate2D coord, AbstractBuilderManager farmManager)
    {
        bool needRefresh = false;
        while (pendingAdd.Count > 0)
        {
            var p = pendingAdd.Dequeue();
            var coordp = FarmPathFinder.Pos2Coord(new Vector3(p.x, 0, p.y), farmManager.BlockSize, farmManager.transform);
            overlap[coordp] = overlap.GetOrDefault(coordp, 0) + 1;
        }

        while (pendingRemove.Count > 0)
        {
            var p = pendingRemove.Dequeue();
            var coordp = FarmPathFinder.Pos2Coord(new Vector3(p.x, 0, p.y), farmManager.BlockSize, farmManager.transform);
            // A count that would reach zero or below is deleted after the loop instead of stored:
            // two droppings in one cell give 2, then 1, then the cell is removed.
            var refCount = overlap.GetOrDefault(coordp, 0) - 1;
            if (refCount <= 0)
            {
                temp.Add(coordp);
                needRefresh = true;
            }
            else
            {
                overlap[coordp] = refCount;
            }
        }

        if (needRefresh)
        {
            foreach (var coordp in temp)
            {
                overlap.Remove(coordp);
            }

            // temp is shared across calls, so it is emptied once its cells are removed.
            temp.Clear();
        }

        return overlap.ContainsKey(coord);
    }

    public void Add(Vector2 coord)
    {
        pendingAdd.Enqueue(coord);
    }

    public void Remove(Vector2 coord)
    {
        pendingRemove.Enqueue(coord);
    }
}
