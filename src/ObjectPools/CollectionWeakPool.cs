/*
 * Weak pools for standard collections. Each collection is emptied when it comes back, so a rented
 * one starts out empty. When no live collection is pooled, a new one is made with its default
 * constructor. Each concrete pool exposes a shared Default instance. Queue and Stack get their own
 * pools because they do not implement ICollection<T>, which the generic base needs in order to
 * call Clear.
 */
using System.Collections;
using System.Collections.Generic;



namespace ObjectPools
{
    /// <summary>
    /// Define the collection weak object pool for housekeeping the collected items that exists no more.
    /// </summary>
    /// <typeparam name="TCollection">The collection type of the items to store.</typeparam>
    /// <typeparam name="TEntry">The type of items to store.</typeparam>
    public class GenericCollectionWeakPool<TCollection, TEntry>
        : AutoConstructableWeakPool<TCollection>
        where TCollection : class, ICollection<TEntry>, new()
    {
        public GenericCollectionWeakPool() : base() { }

        /// <summary>
        /// Clearing before the base wraps the collection in a weak reference means a pooled
        /// collection no longer keeps its former items reachable.
        /// </summary>
        public override bool Return(TCollection instance)
        {
            if (instance is null)
            {
                return false;
            }
            // 回收时先清空数据
            instance.Clear();
            return base.Return(instance);
        }
    }


    public class ListPool<T> : GenericCollectionWeakPool<List<T>, T>
    {
        public ListPool() : base() { }

        static readonly ListPool<T> defaultInstance = new ListPool<T>();
        public static ListPool<T> Default => defaultInstance;
    }

    public class HashSetPool<T> : GenericCollectionWeakPool<HashSet<T>, T>
    {
        public HashSetPool() : base() { }

        static readonly HashSetPool<T> defaultInstance = new HashSetPool<T>();
        public static HashSetPool<T> Default => defaultInstance;
    }

    public class QueuePool<T> : AutoConstructableWeakPool<Queue<T>>
    {
        public QueuePool() : base() { }

        static readonly QueuePool<T> defaultInstance = new QueuePool<T>();
        /// <summary>
        /// WeakObjectPool.Cleanup also uses this Default instance for its temporary queue.
        /// </summary>
        public static QueuePool<T> Default => defaultInstance;

        public override bool Return(Queue<T> instance)
        {
            if (instance is null)
            {
                return false;
            }
            // 回收时先清空数据
            instance.Clear();
            return base.Return(instance);
        }
    }

    public class StackPool<T> : AutoConstructableWeakPool<Stack<T>>
    {
        public StackPool() : base() { }

        static readonly StackPool<T> defaultInstance = new StackPool<T>();
        public static StackPool<T> Default => defaultInstance;

        public override bool Return(Stack<T> instance)
        {
            if (instance is null)
            {
                return false;
            }
            // 回收时先清空数据
            instance.Clear();
            return base.Return(instance);
        }
    }

    /// <summary>
    /// The entry type is KeyValuePair because that is the ICollection&lt;T&gt; element type that
    /// Dictionary implements.
    /// </summary>
    public class DictionaryPool<TKey, TValue> : GenericCollectionWeakPool<Dictionary<TKey, TValue>, KeyValuePair<TKey, TValue>>
    {
        public DictionaryPool() : base() { }

        static readonly DictionaryPool<TKey, TValue> defaultInstance = new DictionaryPool<TKey, TValue>();
        public static DictionaryPool<TKey, TValue> Default => defaultInstance;
    }
}
