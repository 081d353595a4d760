/// <summary>
/// Combines field hash codes by multiply and add: it starts at 17, then for each field multiplies
/// by 23 and adds that field's hash. The overloads taking one to four fields pack them into an
/// array from ObjectPools.ArrayPool and hand it back in finally, even when hashing throws.
/// </summary>
public static class HashCodeHelper
{
    public static int CalculateHashCode(object field1)
    {
        object[] p = null;

        try
        {
            return CalculateHashCode(p = ObjectPools.ArrayPool.CreateParams(field1));
        }
        finally
        {
            ObjectPools.ArrayPool.Return(p);
        }
    }

    public static int CalculateHashCode(object field1, object field2)
    {
        object[] p = null;

        try
        {
            return CalculateHashCode(p = ObjectPools.ArrayPool.CreateParams(field1, field2));
        }
        finally
        {
            ObjectPools.ArrayPool.Return(p);
        }
    }

    public static int CalculateHashCode(object field1, object field2, object field3)
    {
        object[] p = null;

        try
        {
            return CalculateHashCode(p = ObjectPools.ArrayPool.CreateParams(field1, field2, field3));
        }
        finally
        {
            ObjectPools.ArrayPool.Return(p);
        }
    }

    public static int CalculateHashCode(object field1, object field2, object field3, object field4)
    {
        object[] p = null;

        try
        {
            return CalculateHashCode(p = ObjectPools.ArrayPool.CreateParams(field1, field2, field3, field4));
        }
        finally
        {
            ObjectPools.ArrayPool.Return(p);
        }
    }

    public static int CalculateHashCode(params object[] fields)
    {
        var hashCode = 17;

        foreach (var item in fields)
        {
            // Example: hashes 1 then 2 give 17*23+1=392, then 392*23+2=9018. Field order changes
            // the result, and overflow wraps in the default unchecked context.
            hashCode = hashCode * 23 + item.GetHashCode();
        }

        return hashCode;
    }
    
}
