using System;
using System.Collections.Generic;

[Flags]
public enum BinarySearchMethod
{
    FloorClosest = 1,   // no exact match: the index of the last item below the value (-1 if none)
    LastExact = 2,      // exact matches: the last of them rather than the first
}

public static class BinarySearchExtensions
{
    // Searches the sorted list between start and end (exclusive; -1 for the end of the list).
    // Without FloorClosest a miss gives the complement of the insertion index, as List.BinarySearch.
    public static int BinarySearchIndex<T>(this List<T> list, T value, BinarySearchMethod method, int start = 0, int end = -1, IComparer<T> comparer = null)
    {
        comparer = comparer ?? Comparer<T>.Default;
        if (end < 0)
            end = list.Count;
        int lower = Bound(list, value, start, end, comparer, false);
        int upper = Bound(list, value, lower, end, comparer, true);
        if (lower < upper)
            return (method & BinarySearchMethod.LastExact) != 0 ? upper - 1 : lower;
        return (method & BinarySearchMethod.FloorClosest) != 0 ? lower - 1 : ~lower;
    }

    // The first index whose item is not below value (above it, when after is set).
    static int Bound<T>(List<T> list, T value, int start, int end, IComparer<T> comparer, bool after)
    {
        while (start < end)
        {
            int middle = start + (end - start) / 2;
            int order = comparer.Compare(list[middle], value);
            if (order < 0 || after && order == 0)
                start = middle + 1;
            else
                end = middle;
        }
        return start;
    }
}
