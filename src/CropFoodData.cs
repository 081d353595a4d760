/*
 * Reads one item entry's "data" string into growth times, a food id and an amount range, and wraps
 * the entry's "eff_attri" JSON text in an McBuff. The times are exposed lazily in two forms, each
 * built on first read and then reused: a read-only view of the parsed array, and an array of
 * TimeSpans.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CropFoodData : ItemData
{
    private readonly McBuff buffAttr;

    private readonly float[] times;
    private TimeSpan[] timeSpanTimes;

    public readonly int foodId;
    public readonly int minAmount;
    public readonly int maxAmount;

    private IList<float> readOnlyTimes;

    public CropFoodData(DBAccess.RawEntry entry)
        : base(entry)
    {
        // The string is split at '>': the comma list before it gives the times, and the list after
        // it gives foodId, then an optional min and max. Example: "10,20,30>5,1,3" gives times
        // {10,20,30}, foodId 5, min 1, max 3.
        var foodData = entry.GetString("data", "0,0,0>0,0,0");
        int idx = foodData.IndexOf('>');
        int[] foodIds = Array.ConvertAll(foodData.Substring(idx + 1).Split(','), Convert.ToInt32);
        int vLength = foodIds.Length;
        // A missing min defaults to 1 and a missing max to min, so "10>5" yields min 1 and max 1.
        minAmount = vLength > 1 ? foodIds[1] : 1;
        maxAmount = vLength > 2 ? foodIds[2] : minAmount;
        foodId = foodIds[0];
        times = Array.ConvertAll(foodData.Substring(0, idx).Split(','), Convert.ToSingle);
        buffAttr = new McBuff(entry.GetString("eff_attri", "{\"agreeableness\":\"2,2\",\"conscientiousness\":\"2,2\",\"dirtness\":\"-1\",\"extraversion\":\"2,2\",\"happiness\":\"2,2\",\"neuroticism\":\"2,2\",\"obesity\":\"2,2\",\"openness\":\"2,2\",\"sleepness\":\"2,2\",\"statiation\":\"2,2\",\"death\":\"2,2\"}"));

    }

    public int Amount
    {
        get
        {
            // The int overload of Random.Range excludes its upper bound, so the +1 makes maxAmount
            // reachable; min 1 and max 3 yield 1, 2 or 3.
            return UnityEngine.Random.Range(minAmount, maxAmount + 1);
        }
    }

    public McBuff BuffAttribute
    {
        get
        {
            return buffAttr;
        }
    }

    public IList<float> Times
    {
        get
        {
            if (readOnlyTimes == null)
            {
                // The wrapper is created once and cached; callers get a view over times that
                // cannot be modified.
                readOnlyTimes = new System.Collections.ObjectModel.ReadOnlyCollection<float>(times);
            }
            return readOnlyTimes;
        }
    }

    public TimeSpan[] TimeSpanTimes
    {
        get
        {
            if (timeSpanTimes == null)
            {
                // Each time is converted through TimeSpanAccurate.FromMinute once, on first read;
                // callers then receive the cached array itself.
                timeSpanTimes = Array.ConvertAll(times, t => TimeSpanAccurate.FromMinute(t));
            }
            return timeSpanTimes;
        }
    }
}
