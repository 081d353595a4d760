using System;
using System.Collections;
using System.Collections.Generic;



namespace ObjectPools
{
    /// <summary>
    /// Rent turns a failed TryRent into an exception. Subclasses decide whether TryRent can fail.
    /// </summary>
    public abstract class ObjectPoolBase<T> : IObjectPool<T>
    {
        protected const string RentFailMessage = "There is no pooled object available for renting.";

        protected ObjectPoolBase() { }


        public abstract int Count { get; }

        public T Rent()
        {
            if (!TryRent(out T result))
            {
                throw new Exception(RentFailMessage);
            }
            return result;
        }
        public abstract void Clear();

        public abstract bool TryRent(out T result);
        public abstract bool Return(T instance);
        public abstract void PreInitialize(int count, Func<T> initializer);
    }

    /// <summary>
    /// A simple first-in-first-out object pool container.
    /// </summary>
    /// <inheritdoc/>
    /// <typeparam name="T">The specific type of objects to pooling.</typeparam>
    public class FIFOObjectPool<T> : ObjectPoolBase<T>
    {
        /// <summary>
        /// The queue for containing the pooled object
        /// </summary>
        protected readonly Queue<T> poolQueue = new Queue<T>();

        public FIFOObjectPool()
        {
        }

        public override int Count => poolQueue.Count;
        public override bool TryRent(out T result)
        {
            bool hasResult = false;
            result = default;
            lock (poolQueue)
            {
                if (poolQueue.Count > 0)
                {
                    result = poolQueue.Dequeue();
                    hasResult = true;
                }
            }
            return hasResult;
        }
        /// <summary>
        /// Return always accepts, including null and an instance already pooled. An instance
        /// returned twice can be rented twice.
        /// </summary>
        public override bool Return(T instance)
        {
            lock (poolQueue)
            {
                poolQueue.Enqueue(instance);
            }
            return true;
        }
        public override void Clear()
        {
            lock (poolQueue)
            {
                poolQueue.Clear();
            }
        }
        /// <summary>
        /// A count of zero or less returns before the null check, so a null initializer then does
        /// not throw. Null results are skipped, so the pool may gain fewer than count. The
        /// initializer runs while the lock is held.
        /// </summary>
        public override void PreInitialize(int count, Func<T> initializer)
        {
            if (count <= 0)
            {
                return;
            }
            if (initializer is null)
            {
                throw new ArgumentNullException("initializer");
            }

            lock (poolQueue)
            {
                for (int i = 0, initCount = count; i < initCount; i++)
                {
                    T instance = initializer();
                    if (instance is null)
                    {
                        continue;
                    }
                    poolQueue.Enqueue(instance);
                }
            }
        }
    }

    /// <summary>
    /// A simple last-in-first-out (actually stack) object pool container.
    /// </summary>
    /// <inheritdoc/>
    /// <typeparam name="T">The specific type of objects to pooling.</typeparam>
    public class LIFOObjectPool<T> : ObjectPoolBase<T>
    {
        /// <summary>
        /// The stack for containing the pooled object
        /// </summary>
        protected readonly Stack<T> poolStack = new Stack<T>();

        public LIFOObjectPool()
        {
        }

        public override int Count => poolStack.Count;
        public override bool TryRent(out T result)
        {
            bool hasResult = false;
            result = default;
            lock (poolStack)
            {
                if (poolStack.Count > 0)
                {
                    result = poolStack.Pop();
                    hasResult = true;
                }
            }
            return hasResult;
        }
        public override bool Return(T instance)
        {
            lock (poolStack)
            {
                poolStack.Push(instance);
            }
            return true;
        }
        public override void Clear()
        {
            lock (poolStack)
            {
                poolStack.Clear();
            }
        }
        /// <summary>
        /// This has the same rules as the FIFO version: zero or less does nothing, and null results
        /// are skipped.
        /// </summary>
        public override void PreInitialize(int count, Func<T> initializer)
        {
            if (count <= 0)
            {
                return;
            }
            if (initializer is null)
            {
                throw new ArgumentNullException("initializer");
            }

            lock (poolStack)
            {
                for (int i = 0, initCount = count; i < initCount; i++)
                {
                    T instance = initializer();
                    if (instance is null)
                    {
                        continue;
                    }
                    poolStack.Push(instance);
                }
            }
        }
    }





    public class AutoConstructableFIFOPool<T> : FIFOObjectPool<T>
        where T : class, new()
    {
        public AutoConstructableFIFOPool() : base()
        {
        }
        /// <summary>
        /// A miss builds a new instance, so TryRent never fails and Rent never throws.
        /// </summary>
        public override bool TryRent(out T result)
        {
            if (!base.TryRent(out result))
            {
                result = new T();
            }
            return true;
        }

        /// <summary>
        /// This fills the pool with count instances made by the default constructor.
        /// </summary>
        public void PreInitialize(int count)
        {
            PreInitialize(count, () => new T());
        }
    }

    /// <summary>
    /// Define a type of object pool that encapsulates the last-in-first-out (actually stack) behavior,<br/>
    /// and will use the <c>default constructor</c> to new instance while requires an object from pool but got no available.
    /// </summary>
    /// <typeparam name="T">The specific type of object.</typeparam>
    public class AutoConstructableLIFOPool<T> : LIFOObjectPool<T>
        where T : class, new()
    {
        public AutoConstructableLIFOPool() : base()
        {
        }
        public override bool TryRent(out T result)
        {
            if (!base.TryRent(out result))
            {
                result = new T();
            }
            return true;
        }

        public void PreInitialize(int count)
        {
            PreInitialize(count, () => new T());
        }
    }


    /// <summary>
    /// Define a type of object pool that encapsulates the first-in-first-out behavior,<br/>
    /// and will use a object as template to instantiate with clone method while requires an object from pool but got no available.
    /// </summary>
    /// <typeparam name="T">The specific type of object.</typeparam>
    public class CloneableTemplateFIFOObjectPool<T> : FIFOObjectPool<T>
        where T : ICloneable
    {
        readonly T template;
        public CloneableTemplateFIFOObjectPool(T template) : base()
        {
            this.template = template;
        }

        public T Template => template;
        /// <summary>
        /// A miss hands out a clone of the template, so the template itself is never rented out.
        /// </summary>
        public override bool TryRent(out T result)
        {
            if (!base.TryRent(out result))
            {
                T t = template;
                result = (T)t.Clone();
            }
            return true;
        }

        public void PreInitialize(int count)
        {
            PreInitialize(
                count,
                () =>
                {
                    T t = template;
                    return (T)t.Clone();
                }
            );
        }
    }
    /// <summary>
    /// Define a type of object pool that encapsulates the last-in-first-out behavior,<br/>
    /// and will use a object as template to instantiate with clone method while requires an object from pool but got no available.
    /// </summary>
    /// <typeparam name="T">The specific type of object.</typeparam>
    public class CloneableTemplateLIFOObjectPool<T> : LIFOObjectPool<T>
        where T : ICloneable
    {
        readonly T template;
        public CloneableTemplateLIFOObjectPool(T template) : base()
        {
            this.template = template;
        }

        public T Template => template;
        /// <summary>
        /// A miss hands out a clone of the template, so the template itself is never rented out.
        /// </summary>
        public override bool TryRent(out T result)
        {
            if (!base.TryRent(out result))
            {
                T t = template;
                result = (T)t.Clone();
            }
            return true;
        }

        public void PreInitialize(int count)
        {
            PreInitialize(
                count,
                () =>
                {
                    T t = template;
                    return (T)t.Clone();
                }
            );
        }
    }










    /// <summary>
    /// Define a last-in-first-out (actually stack) object pool container that uses weak reference to hold instances.
    /// </summary>
    /// <inheritdoc/>
    /// <typeparam name="T">The specific type of objects to pooling.</typeparam>
    /// <remarks>
    /// Objects stored in this container are wrapped in <see cref="WeakReference"/><br/>
    ///     so that they may be collected while pooled.
    /// </remarks>
    public class WeakObjectPool<T> : LIFOObjectPool<WeakReference>, IObjectPool<T>
        where T : class
    {
        /// <summary>
        /// Only live references count in Count. StackCount also includes dead ones still on the
        /// stack.
        /// </summary>
        const string preInitNotImplMsg = "It is useless to pre-initialize new weak reference containers for the object pool.";

        public WeakObjectPool() : base()
        {
        }

        /// <summary>
        /// Count walks the whole stack under the lock on each read.
        /// </summary>
        public override int Count
        {
            get
            {
                int count = 0;
                lock (poolStack)
                {
                    foreach (WeakReference wr in poolStack)
                    {
                        if (wr.IsAlive)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }
        /// <summary>
        /// Get the count of the objects current pushed to the stack.
        /// </summary>
        public int StackCount => base.Count;
        /// <summary>
        /// This overload hands out the wrapper rather than its target.
        /// </summary>
        public override bool TryRent(out WeakReference result)
        {
            return TryRent(out result, out _);
        }
        public virtual bool TryRent(out T result)
        {
            return TryRent(out _, out result);
        }
        /// <summary>
        /// Entries are popped until a live target of type T appears. Dead or null entries popped on
        /// the way are dropped, so renting also prunes. A target collected between the checks makes
        /// the loop continue.
        /// </summary>
        protected virtual bool TryRent(out WeakReference result, out T target)
        {
            target = null;
            result = null;

            lock (poolStack)
            {
                while (poolStack.Count > 0 && target is null)
                {
                    WeakReference wr = poolStack.Pop();
                    if (wr is null || !wr.IsAlive)
                    {
                        continue;
                    }
                    result = wr;
                    target = wr.Target as T;
                }
            }

            return !(target is null);
        }

        /// <summary>
        /// <inheritdoc/><br/>
        /// The instance of the <typeparamref name="T"/> can be directly rent.
        /// </summary>
        public new T Rent()
        {
            if (!TryRent(out T result))
            {
                throw new Exception(RentFailMessage);
            }
            return result;
        }

        /// <summary>
        /// A null instance is refused. Otherwise it is wrapped in a new weak reference.
        /// </summary>
        public virtual bool Return(T instance)
        {
            return instance is null ? false : base.Return(new WeakReference(instance));
        }
        /// <summary>
        /// <inheritdoc/><br/>
        /// It will only be pooled if its weak reference is <see cref="WeakReference.IsAlive"/><br/>
        ///     and the target is type of <typeparamref name="T"/>.
        /// </summary>
        public override bool Return(WeakReference instance)
        {
            // Dead references and targets of another type are refused.
            return instance.IsAlive && instance.Target is T
                ? base.Return(instance)
                : false;
        }


        /// <summary>
        /// Cleanup dead targets in the container.
        /// </summary>
        public void Cleanup()
        {
            // Live entries pass through a queue and are pushed back, which reverses their order,
            // so the oldest live entry is rented next.
            lock (poolStack)
            {
                Queue<WeakReference> temp = null;
                // The default queue pool builds a queue on a miss, so Rent here does not throw.
                QueuePool<WeakReference> pool = QueuePool<WeakReference>.Default;
                try
                {
                    temp = pool.Rent();
                    while (poolStack.Count > 0)
                    {
                        WeakReference wr = poolStack.Pop();
                        if (wr.IsAlive)
                        {
                            temp.Enqueue(wr);
                        }
                    }
                    while (temp.Count > 0)
                    {
                        poolStack.Push(temp.Dequeue());
                    }
                }
                finally
                {
                    pool.Return(temp);
                }
            }
        }
        public override void PreInitialize(int count, Func<WeakReference> initializer)
        {
            throw new NotImplementedException(preInitNotImplMsg);
        }
    }

    /// <summary>
    /// Define a weak reference type of object pool that will use the <c>default constructor</c> to new instance while requires an object from pool but got no available.
    /// </summary>
    /// <typeparam name="T">The specific type of object.</typeparam>
    public class AutoConstructableWeakPool<T> : WeakObjectPool<T>
        where T : class, new()
    {
        public AutoConstructableWeakPool() : base()
        {
        }
        /// <summary>
        /// A miss builds a new instance, so this never fails even after targets have been
        /// collected.
        /// </summary>
        public override bool TryRent(out T result)
        {
            if (!base.TryRent(out result))
            {
                result = new T();
            }
            return true;
        }
    }
}
