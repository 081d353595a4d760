/*
 * Small comparison helpers: membership in a list of values, clamping, and range tests that differ
 * only in whether each end counts as inside.
 */
using System;

public static class Compare
{
    public static bool In<T>(T value, params T[] set)
    {
        return Array.IndexOf(set, value) >= 0;
    }

    public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
    {
        // Below min gives min and above max gives max, so with min 0 and max 10, -3 gives 0 and 12
        // gives 10.
        return value.CompareTo(min) < 0 ? min : value.CompareTo(max) > 0 ? max : value;
    }

    // min <= value <= max
    public static bool InBetween<T>(T value, T min, T max) where T : IComparable<T>
    {
        return value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0;
    }

    // min <= value < max, as for an index
    public static bool InBetweenMin(this int value, int min, int max)
    {
        return value >= min && value < max;
    }

    // min < value < max
    public static bool Between(this int value, int min, int max)
    {
        return value > min && value < max;
    }
}
