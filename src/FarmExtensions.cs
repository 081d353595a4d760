/*
 * Groups chainable farm items into runs for a VIP room and finds the next extension id a farm can
 * get. ReCalculateAllLinkedVIPRooms keeps the items whose handler is of type T and groups them by
 * quadrant. Each group goes to CalculateChain, with its orientation taken from the parity of the
 * group key. CalculateChain splits a group into lines that share one coordinate and sorts each
 * line along the other. It cuts a line wherever neighbours are farther apart than the item's size,
 * and passes each run's chain ids to SetRoomOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Builder;

public static class FarmExtensions
{
    /// <summary>
    /// Returns one past the highest region id the farm has, but only if that id is itself in the
    /// region list; otherwise -1. With ids 801, 802 and 803, owning 801 and 802 gives 803, while
    /// owning 803 gives -1 because 804 is not listed. Gaps below the highest owned id are not
    /// filled.
    /// </summary>
    public static int GetNextAvailableExtensionId(this FarmManager farmManager)
    {
        if (!farmManager)
        {
            return -1;
        }

        var ids = StaticDataManager.Instance.GetAllRegionIds();

        try
        {
            var nextId = ids.Where(farmManager.HasItem).Max() + 1;
            return ids.Contains(nextId) ? nextId : -1;
        }
        catch (InvalidOperationException)
        {
            // LINQ Max throws on an empty sequence, which is how "none owned yet" shows up here;
            // the lowest region id is then offered, or -1 when there are no regions.
            return ids.Count > 0 ? ids.Min() : -1;
        }
    }

    public static void ReCalculateAllLinkedVIPRooms<T>(this VIPRoomData vipRoom, FarmManager farmManager, bool exactDirection = false)
        where T: class, IChainableHandler
    {
        if (vipRoom == null || farmManager == null)
        {
            return;
        }

        Func<FarmItemInstance, int> keyGenerator;
        if (exactDirection)
        {
            keyGenerator = inst => inst.Quadrant;
        }
        else
        {
            // Without exactDirection the keys are only 0 and 1, so quadrants of equal parity fall
            // into one group and are chained together.
            keyGenerator = inst => inst.Quadrant % 2;
        }

        var chainInstanceIds = new List<int>();
        var groups = farmManager.Instances.Where(inst => inst.Handler is T).SplitMany(keyGenerator);

        foreach(var kv in groups)
        {
            // Even keys are chained vertically (runs along Y within one X), odd keys horizontally.
            CalculateChain(vipRoom, kv.Value, kv.Key % 2 == 0, chainInstanceIds);
        }
    }

    private static void CalculateChain(VIPRoomData vip
        , IEnumerable<FarmItemInstance> instances
        , bool isVertical
        , List<int> result)
    {
        Func<FarmItemInstance, int> primaryKeyGenerator;
        Func<FarmItemInstance[], int, bool> createNewOnConditionFalse;
        Comparison<FarmItemInstance> comparer;
        if (isVertical)
        {
            primaryKeyGenerator = inst => inst.X;
            // Example for vertical runs: items at Y 0, 2 and 6, each with depth 2, give 2 - 0 = 2,
            // which is not greater than 2, so the first two stay together, while 6 - 2 = 4 starts
            // a new run; this yields [a, b] and [c].
            createNewOnConditionFalse = (insts, i) => insts[i].Y - insts[i - 1].Y > insts[i].TransformedDepth;
            comparer = (lhs
                , rhs) => lhs.Y.CompareTo(rhs.Y);
        }
        else
        {
            primaryKeyGenerator = inst => inst.Y;
            createNewOnConditionFalse = (insts, i) => insts[i].X - insts[i - 1].X > insts[i].TransformedWidth;
            comparer = (lhs
                , rhs) => lhs.X.CompareTo(rhs.X);
        }

        foreach (var insts in instances.SplitMany(primaryKeyGenerator).Values)
        {
            var len = insts.Length;
            if (len <= 0)
            {
                continue;
            }

            Array.Sort(insts, comparer);
            result.Clear();
            // The cast succeeds because the caller kept only handlers of type T, and T implements
            // IChainableHandler; the result list is cleared and refilled for every run.
            result.Add((insts[0].Handler as IChainableHandler).ChainInstanceId);
            for (int i = 1, j = len; i < j; ++i)
            {
                if (createNewOnConditionFalse(insts, i))
                {
                    vip.SetRoomOrder(result);
                    result.Clear();
                }

                result.Add((insts[i].Handler as IChainableHandler).ChainInstanceId);
            }

            if (result.Count > 0)
            {
                vip.SetRoomOrder(result);
            }
        }
    }
}
