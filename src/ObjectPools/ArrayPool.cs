/*
 * Rents and returns arrays through one pool per element type and exact length, so a rented array
 * is always exactly the requested size. The static ArrayPool class validates arguments and routes
 * each length to ArrayPool<T>.Get. Get caches one pool per length in a locked dictionary and gives
 * length 0 a shared empty array. ArrayPool<T> keeps returned arrays through weak references and
 * allocates a new array when none is still alive. It also records rented arrays in a weak table,
 * so Return can be limited to arrays the pool handed out. Helpers build arrays from sequences and
 * resize by swapping one pooled array for another.
 */
using System;
using System.Collections;
using System.Collections.Generic;



namespace ObjectPools
{
    public static class ArrayPool
    {
        public static T[] Rent<T>(int length, bool cleanup = false)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "length", length, "Length must not be negative"
                );
            }
            
            // The result of TryRent is ignored. Pools from Get always have a non-negative length,
            // so they either reuse an array or allocate one. The zero-length pool hands back its
            // shared empty array.
            ArrayPool<T>.Get(length).TryRent(out T[] result);
            if (cleanup)
            {
                Array.Clear(result, 0, result.Length);
            }
            return result;
        }
        public static T[] RentHolder<T>(IEnumerable<T> enumerable, bool clearWhileCreating = false)
        {
            if (enumerable is null)
            {
                return null;
            }
            // Collections copy straight into an array of exactly Count elements. The non-generic
            // ICollection branch covers types that implement only that interface.
            // clearWhileCreating matters only on the enumerable path below.
            if (enumerable is ICollection<T> first)
            {
                T[] rent = Rent<T>(first.Count);
                first.CopyTo(rent, 0);
                return rent;
            }
            if (enumerable is ICollection second)
            {
                T[] rent = Rent<T>(second.Count);
                second.CopyTo(rent, 0);
                return rent;
            }

            return RentEnumerableHolder(enumerable, clearWhileCreating);
        }
        /// <summary>
        /// Grows by doubling from 2 and trims at the end, so the result length equals the number of
        /// items. Example: 5 items grow the array 2 → 4 → 8, then it is trimmed to 5. Each replaced
        /// array is returned to its pool, and is cleared first when clear is true. An empty
        /// sequence ends as the shared zero-length array.
        /// </summary>
        static T[] RentEnumerableHolder<T>(IEnumerable<T> enumerable, bool clear)
        {
            const int InitCapacity = 2;
            T[] instance = Rent<T>(InitCapacity);

            int memberCount = 0;
            foreach (T member in enumerable)
            {
                if (instance.Length < memberCount + 1)
                {
                    TradeResize(ref instance, memberCount * 2, clear);
                }
                instance[memberCount++] = member;
            }
            if (instance.Length > memberCount)
            {
                TradeResize(ref instance, memberCount, clear);
            }
            return instance;
        }




        /// <summary>
        /// Swaps array for a pooled array of newLength, copies the overlapping prefix and returns
        /// the old array to its pool. A null array just receives a fresh one, and an equal length
        /// leaves everything untouched. When shrinking, elements past newLength are not copied.
        /// </summary>
        public static void TradeResize<T>(ref T[] array, int newLength, bool clearOriginal = false)
        {
            if (newLength < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "newLength", newLength, "Length must not be negative"
                );
            }
            if (!(array is null) && array.Length == newLength)
            {
                return;
            }

            T[] rent = Rent<T>(newLength);
            if (!(array is null) && array.Length > 0)
            {
                if (newLength > 0)
                {
                    Array.Copy(array, rent, System.Math.Min(newLength, array.Length));
                }
                Return(array, clearOriginal);
            }
            array = rent;
        }



        /// <summary>
        /// Arrays go back to the pool for their own length, so any array is accepted unless
        /// managedOnly requires it to have been rented. Empty arrays are refused because length 0
        /// maps to the shared empty array.
        /// </summary>
        public static bool Return<T>(T[] array, bool cleanup = false, bool managedOnly = false)
        {
            if (array is null || array.Length <= 0)
            {
                return false;
            }
            if (managedOnly && !ArrayPool<T>.IsManaged(array))
            {
                return false;
            }
            if (cleanup)
            {
                Array.Clear(array, 0, array.Length);
            }
            return ArrayPool<T>.Get(array.Length).Return(array);
        }



        /// <summary>
        /// Each helper rents an array of exact length, so Return later puts it back into the
        /// matching pool.
        /// </summary>
        public static T[] CreateParams<T>(T param1)
        {
            T[] result = Rent<T>(1);
            result[0] = param1;
            return result;
        }
        public static T[] CreateParams<T>(T param1, T param2)
        {
            T[] result = Rent<T>(2);
            result[0] = param1;
            result[1] = param2;
            return result;
        }
        public static T[] CreateParams<T>(T param1, T param2, T param3)
        {
            T[] result = Rent<T>(3);
            result[0] = param1;
            result[1] = param2;
            result[2] = param3;
            return result;
        }
        public static T[] CreateParams<T>(T param1, T param2, T param3, T param4)
        {
            T[] result = Rent<T>(4);
            result[0] = param1;
            result[1] = param2;
            result[2] = param3;
            result[3] = param4;
            return result;
        }
        public static T[] CreateParams<T>(T param1, T param2, T param3, T param4, T param5)
        {
            T[] result = Rent<T>(5);
            result[0] = param1;
            result[1] = param2;
            result[2] = param3;
            result[3] = param4;
            result[4] = param5;
            return result;
        }
        public static T[] CreateParams<T>(T param1, T param2, T param3, T param4, T param5, T param6)
        {
            T[] result = Rent<T>(6);
            result[0] = param1;
            result[1] = param2;
            result[2] = param3;
            result[3] = param4;
            result[4] = param5;
            result[5] = param6;
            return result;
        }
    }


    public class ArrayPool<T> : WeakObjectPool<T[]>
    {
        /// <summary>
        /// -1 marks a pool with no fixed length. Such a pool accepts returned arrays of any length
        /// but cannot allocate a new one when it is empty.
        /// </summary>
        readonly int length;

        private ArrayPool()
        {
            length = -1;
        }
        private ArrayPool(int length)
        {
            this.length = length;
        }

        static readonly Dictionary<int, ArrayPool<T>> pools =
            new Dictionary<int, ArrayPool<T>>();
        /// <summary>
        /// This holds the arrays currently rented out, weakly, so an array that a caller drops is
        /// still collected. Return removes them from it.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<T[], object> managedInstances =
            new System.Runtime.CompilerServices.ConditionalWeakTable<T[], object>();




        /// <summary>
        /// Falls back to new T[length] when no pooled array is still alive. Every array handed out
        /// is recorded in managedInstances.
        /// </summary>
        public override bool TryRent(out T[] result)
        {
            if (!base.TryRent(out result))
            {
                if (length < 0)
                {
                    return false;
                }
                result = new T[length];
            }
            managedInstances.GetOrCreateValue(result);
            return true;
        }
        /// <summary>
        /// Fixed-length pools refuse arrays of another length. Only an accepted array is removed
        /// from the rented set.
        /// </summary>
        public override bool Return(T[] instance)
        {
            if (instance is null
                || (length >= 0 && instance.Length != length)
                || !base.Return(instance))
            {
                return false;
            }
            managedInstances.Remove(instance);
            return true;
        }


        public static bool IsManaged(T[] instance)
        {
            return managedInstances.TryGetValue(instance, out _);
        }

        /// <summary>
        /// Length 0 gets the shared Empty pool. Other lengths each get one lazily created pool,
        /// shared by every caller for that T and length.
        /// </summary>
        internal static IObjectPool<T[]> Get(int length)
        {
            if (length == 0)
            {
                return Empty.instance;
            }

            ArrayPool<T> pool;
            lock (pools)
            {
                if (!pools.TryGetValue(length, out pool))
                {
                    pools.Add(length, pool = new ArrayPool<T>(length));
                }
            }
            return pool;
        }
        /// <summary>
        /// Unlike Get, this builds a separate pool that is not registered in the shared dictionary.
        /// The default of -1 gives a pool with no fixed length.
        /// </summary>
        public static IObjectPool<T[]> Create(int length = -1)
        {
            return length == 0 ? Empty.instance : new ArrayPool<T>(length);
        }


        /// <summary>
        /// Zero-length pool: it always rents the same empty array and never takes anything back.
        /// </summary>
        class Empty : IObjectPool<T[]>
        {
            private Empty() { }
            public static readonly Empty instance = new Empty();

            static readonly T[] array = new T[0];

            public int Count => 0;

            public T[] Rent()
            {
                return array;
            }

            public bool TryRent(out T[] result)
            {
                result = array;
                return true;
            }
            public bool Return(T[] instance)
            {
                return false;
            }
            public void Clear()
            {
            }
        }
    }
}
