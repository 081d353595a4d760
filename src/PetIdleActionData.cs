/*
 * Weighted random selection over idle action entries, whose flag fields are plain integers.
 */
using System;
using System.Collections.Generic;

public class PetIdleActionData
{
    private int actionID;

    private int isHappy;

    private int isUpset;

    private int isAR;

    private int randomWeight;

    public int ActionID
    {
        get { return actionID; }
        set { actionID = value; }
    }

    public int IsHappy
    {
        get { return isHappy; }
        set { isHappy = value; }
    }

    public int IsUpset
    {
        get { return isUpset; }
        set { isUpset = value; }
    }

    public int IsAR
    {
        get { return isAR; }
        set { isAR = value; }
    }

    public int RandomWeight
    {
        get { return randomWeight; }
        set { randomWeight = value; }
    }


    /// <summary>
    /// Picks an entry with probability proportional to its RandomWeight. Returns null for an empty
    /// list or when all weights sum to zero.
    /// </summary>
    public static PetIdleActionData getRandomAction(List<PetIdleActionData> list)
    {
        int totalWeight = 0;

        foreach (PetIdleActionData item in list)
        {
            totalWeight += item.RandomWeight;
        }

        if (totalWeight == 0)
        {
            return null;
        }

        // The integer overload excludes the upper bound, so offset runs from 0 to totalWeight-1.
        int offset = UnityEngine.Random.Range(0, totalWeight);
        int count = list.Count;
        int i = 0;
        // With weights 2,0,3 the total is 5. An offset of 3 passes item 0 (leaving 1) and then
        // zero-weight item 1, and stops at item 2. Stopping at count-1 keeps the index in range.
        while (i < count - 1 && offset >= list[i].RandomWeight)
        {
            offset -= list[i].RandomWeight;
            i++;
        }
        return list[i];
    }
}
