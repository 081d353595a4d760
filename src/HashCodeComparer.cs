/*
 * Orders values by their GetHashCode results, with null counted as 0, through one lazily created
 * shared instance. Example: hashes 5 and 3 give 5.CompareTo(3), which is positive; distinct values
 * with equal hashes compare as 0.
 */
using System.Collections.Generic;

public class HashCodeComparer<T> : Comparer<T>
{
    private static HashCodeComparer<T> instance;

    private HashCodeComparer()
    {
    }

    public static HashCodeComparer<T> Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HashCodeComparer<T>();
            }

            return instance;
        }
    }

    public override int Compare(T x, T y)
    {
        return CompareHashCode(x, y);
    }

    private static int CompareHashCode(object x, object y)
    {
        var xx = (x == null) ? 0 : x.GetHashCode();
        var yy = (y == null) ? 0 : y.GetHashCode();
        return xx.CompareTo(yy);
    }
}
