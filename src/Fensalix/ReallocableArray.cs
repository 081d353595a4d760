using System;
using System.Collections;
using System.Collections.Generic;

// An array for the engine's non-allocating calls (e.g. Physics.RaycastNonAlloc) that fill
// UndelyArray and report a count: enumerates the first count items.
public class ReallocableArray<T> : IEnumerable<T>
{
    T[] array;
    int count;

    public ReallocableArray(int capacity)
    {
        array = new T[capacity];
    }

    public T[] UndelyArray
    {
        get { return array; }
    }

    // A count beyond the capacity reallocates the array, copying the items when keepItems.
    public void Resize(int count, bool keepItems)
    {
        if (count > array.Length)
        {
            if (keepItems)
                Array.Resize(ref array, count);
            else
                array = new T[count];
        }
        this.count = count;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < count; i++)
            yield return array[i];
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
