using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;



/// <summary>
/// Define an item counter for counting the amount of items by each different item.
/// </summary>
/// <typeparam name="T">The type of item to count.</typeparam>
/// <remarks>
/// It implements the <see cref="IDictionary{TKey, TValue}"/> but exists some special behaviors:<br/>
///     - The <see cref="ICollection{TItem}.Add(TItem)" /> method throws if the item already exists, otherwise it adds the item by one.<br/>
///     - The <see cref="IDictionary{TKey,TValue}.Add(TKey,TValue)" /> method adds the given amount to the existing item.<br/>
///     - Count of the dictionary does not represent the sum of the items but the amount of item categories.
/// </remarks>
public class ItemCounter<T> : IDictionary<T, int>, ICollection<T>, ICloneable
{
    /// <summary>
    /// The messages below are used only by the exceptions thrown in this class.
    /// </summary>
    private const string LessThanNothingMsg = "You cannot assign the amount of an item less than nothing.";
    private const string TakeTooManyItemMsg = "Attempt to take more items than the counter has.";
    private const string AlreadyExistsMsg = "The item attempt to add is already exists.";

    /// <summary>
    /// Every stored entry holds a count above zero: the indexer and Add remove an entry when it
    /// reaches zero and never store zero or less.
    /// </summary>
    private readonly Dictionary<T, int> undelyDictionary;
    private readonly IEqualityComparer<T> comparer;
        
        
        
    /// <summary>
    /// Initialize a new empty instance of the <see cref="ItemCounter{T}"/> <br/>
    /// that is empty, has the default initial capacity, and uses the default equality comparer for the key type.<br/>
    /// </summary>
    public ItemCounter()
    {
        undelyDictionary = new Dictionary<T, int>();
        // A null comparer means the default one; it is kept so clones compare keys the same way.
        comparer = null;
    }
    /// <summary>
    /// Initializes a new empty instance of the <see cref="ItemCounter{T}"/> class <br/>
    /// that is empty, has the specified initial capacity, and uses the default equality comparer for the key type.<br/>
    /// </summary>
    /// <param name="capacity">The initial number of elements that the <see cref="ItemCounter{T}"/> can contain.</param>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="capacity"/> is less than 0.
    /// </exception>
    public ItemCounter(int capacity)
    {
        undelyDictionary = new Dictionary<T, int>(capacity);
        comparer = null;
    }
    /// <summary>
    /// Initializes a new empty instance of the <see cref="ItemCounter{T}"/> class <br/>
    /// that is empty, has the default initial capacity, and uses the specified equality comparer for the key type.<br/>
    /// </summary>
    /// <param name="comparer">
    /// The <see cref="IEqualityComparer{T}"/> implementation to use when comparing keys,<br/>
    /// or <c>null</c> to use the default <see cref="EqualityComparer{T}"/> for the type of the key.
    /// </param>
    public ItemCounter(IEqualityComparer<T> comparer)
    {
        undelyDictionary = new Dictionary<T, int>(comparer);
        this.comparer = comparer;
    }
    /// <summary>
    /// Initializes a new empty instance of the <see cref="ItemCounter{T}"/> class <br/>
    /// that is empty, has the specified initial capacity, and uses the specified equality comparer for the key type.<br/>
    /// </summary>
    /// <param name="capacity">The initial number of elements that the <see cref="ItemCounter{T}"/> can contain.</param>
    /// <param name="comparer">
    /// The <see cref="IEqualityComparer{T}"/> implementation to use when comparing keys,<br/>
    /// or <c>null</c> to use the default <see cref="EqualityComparer{T}"/> for the type of the key.
    /// </param>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="capacity"/> is less than 0.
    /// </exception>
    public ItemCounter(int capacity, IEqualityComparer<T> comparer)
    {
        undelyDictionary = new Dictionary<T, int>(capacity, comparer);
        this.comparer = comparer;
    }

    /// <summary>
    /// The source entries are copied into a new dictionary, so a clone and its origin do not share
    /// storage.
    /// </summary>
    ItemCounter(IDictionary<T, int> source, IEqualityComparer<T> comparer)
    {
        undelyDictionary = new Dictionary<T, int>(source, comparer);
        this.comparer = comparer;
    }


        
    #region ICollection members

    bool ICollection<KeyValuePair<T, int>>.IsReadOnly => false;

    bool ICollection<T>.IsReadOnly => false;



    #endregion


    #region IDictionary members

    bool IDictionary<T, int>.TryGetValue(T key, out int value)
    {
        // Because stored counts are always positive, a found key always reports a count above
        // zero.
        return undelyDictionary.TryGetValue(key, out value) && value > 0;
    }
    ICollection<T> IDictionary<T, int>.Keys => undelyDictionary.Keys;
    ICollection<int> IDictionary<T, int>.Values => undelyDictionary.Values;



    #endregion


    #region Explicit ICollection methods

    /// <summary>
    /// This adds exactly one of a new item and throws if the item is already held at any amount.
    /// </summary>
    void ICollection<T>.Add(T item)
    {
        if (undelyDictionary.ContainsKey(item))
        {
            throw new InvalidOperationException(AlreadyExistsMsg);
        }
        Add(item, 1);
    }
    void IDictionary<T, int>.Add(T key, int value)
    {
        // A zero amount returns at once and leaves the counter untouched.
        if (value == 0)
        {
            return;
        }
        Add(key, value);
    }
    void ICollection<KeyValuePair<T, int>>.Add(KeyValuePair<T, int> item)
    {
        Add(item.Key, item.Value);
    }

    bool IDictionary<T, int>.ContainsKey(T key)
    {
        return Contains(key);
    }
    bool ICollection<KeyValuePair<T, int>>.Contains(KeyValuePair<T, int> item)
    {
        // This is true when at least the given amount is held. For example, holding 5 makes (item,
        // 3) true and (item, 6) false.
        return undelyDictionary.TryGetValue(item.Key, out int count)
            && count >= item.Value;
    }


    bool ICollection<T>.Remove(T item)
    {
        return undelyDictionary.Remove(item);
    }
    bool IDictionary<T, int>.Remove(T item)
    {
        return undelyDictionary.Remove(item);
    }
    /// <summary>
    /// This subtracts the pair's amount and reports whether the held count changed. For example,
    /// holding 5 and removing (item, 2) leaves 3 and returns true. Taking more than is held throws
    /// from Add.
    /// </summary>
    bool ICollection<KeyValuePair<T, int>>.Remove(KeyValuePair<T, int> item)
    {
        if (!undelyDictionary.TryGetValue(item.Key, out int count)
            && item.Value != 0)
        {
            return false;
        }
        return Add(item.Key, -item.Value) != count;
    }


    void ICollection<KeyValuePair<T, int>>.CopyTo(
        KeyValuePair<T, int>[] array, int arrayIndex
    )
    {
        ((ICollection<KeyValuePair<T, int>>)undelyDictionary).CopyTo(array, arrayIndex);
    }




    #endregion

    #region IEnumerable members

    IEnumerator<KeyValuePair<T, int>>
        IEnumerable<KeyValuePair<T, int>>.GetEnumerator()
    {
        return undelyDictionary.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        // The non-generic enumerator yields only the items, but the generic one yields item and
        // count pairs.
        return undelyDictionary.Keys.GetEnumerator();
    }

    #endregion

    #region ICloneable members




    object ICloneable.Clone()
    {
        return new ItemCounter<T>(undelyDictionary, comparer);
    }

    #endregion









    #region ItemCounter Public features

    /// <summary>
    /// Gets or sets the amount of the item has in the counter.
    /// </summary>
    /// <param name="key">The item that want to get the count amount.</param>
    /// <returns>The amount of the specific item.</returns>
    public int this[T key]
    {
        // An item that is not held reads as 0.
        get => undelyDictionary.TryGetValue(key, out int count) ? count : 0;
        set
        {
            // A negative value throws before anything changes. Setting 0 removes the entry.
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "value", value, LessThanNothingMsg
                );
            }
            if (value == 0)
            {
                undelyDictionary.Remove(key);
            }
            else
            {
                undelyDictionary[key] = value;
            }
        }
    }
    /// <summary>
    /// Gets the number of the item categories.
    /// </summary>
    public int Count => undelyDictionary.Count;
    /// <summary>
    /// This is the sum of all amounts. For example, {a: 2, b: 3} gives Count 2 and ItemCount 5.
    /// </summary>
    public int ItemCount
    {
        get
        {
            int count = 0;
            foreach (int c in undelyDictionary.Values)
            {
                count += c;
            }
            return count;
        }
    }
        
    /// <summary>
    /// Add the <paramref name="item"/> by specific <paramref name="count "/>.
    /// </summary>
    /// <param name="item">The item to add.</param>
    /// <param name="count">The amount of adding. It can be negative.</param>
    /// <returns>Items after adding.</returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public int Add(T item, int count)
    {
        // The count parameter is reused as the running total, so the exception reports the
        // resulting total rather than the requested change. For example, holding 3 and adding -4
        // throws with -1, and the counter is unchanged. Adding -3 removes the entry and returns 0.
        if (undelyDictionary.TryGetValue(item, out int previous))
        {
            if ((count += previous) == 0)
            {
                undelyDictionary.Remove(item);
            }
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException(
                "count", count, TakeTooManyItemMsg
            );
        }
        // Adding 0 for an item that is not held stores nothing and returns 0.
        if (count > 0)
        {
            undelyDictionary[item] = count;
        }
        return count;
    }
    /// <summary>
    /// Determines whether the container contains the specific item.
    /// </summary>
    /// <param name="item">The specific item.</param>
    /// <returns>
    /// <c>true</c> if the item exists, otherwise it returns <c>false</c>.
    /// </returns>
    public bool Contains(T item)
    {
        return undelyDictionary.TryGetValue(item, out int count) && count > 0;
    }


    /// <summary>
    /// Clear all the existing items.
    /// </summary>
    public void Clear()
    {
        undelyDictionary.Clear();
    }
    /// <summary>
    /// Remove the specific item and all the corresponding items.
    /// </summary>
    /// <param name="item">The specific item to remove.</param>
    /// <returns>If the item exists, it returns <c>true</c>, otherwise it returns <c>false</c>.</returns>
    public bool Clear(T item)
    {
        return undelyDictionary.Remove(item);
    }


    /// <summary>
    /// Copies existing items to an array, starting at a particular array index.
    /// </summary>
    /// <param name="array">The destination.</param>
    /// <param name="arrayIndex">The index in the destination at which copying begins.</param>
    public void CopyTo(T[] array, int arrayIndex)
    {
        undelyDictionary.Keys.CopyTo(array, arrayIndex);
    }
    /// <summary>
    /// Returns an enumerator that iterates through all of existing items.
    /// </summary>
    /// <returns>An <see cref="IEnumerator{T}"/> for existing items.</returns>
    public IEnumerator<T> GetEnumerator()
    {
        return undelyDictionary.Keys.GetEnumerator();
    }

    #endregion

    /// <summary>
    /// The clone copies the counts and keeps the same comparer.
    /// </summary>
    public ItemCounter<T> Clone()
    {
        return new ItemCounter<T>(undelyDictionary, comparer);
    }
}
