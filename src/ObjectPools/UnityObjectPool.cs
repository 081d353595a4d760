/*
 * Pools Unity objects on a stack and uses Unity's object truth test, so destroyed objects count as
 * missing: Count skips them, TryRent discards them and Return refuses them. Clear destroys
 * everything pooled on the Unity thread, going through ThreadHelper when called from another
 * thread. The auto-instantiating subclass clones a template whenever the pool has no live object,
 * and can fill the pool in advance on the Unity thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;



namespace ObjectPools
{
    public class UnityObjectPool<TObject> : LIFOObjectPool<TObject>
        where TObject : UnityEngine.Object
    {
        public UnityObjectPool() : base()
        {
        }


        /// <summary>
        /// StackCount includes destroyed entries still on the stack, while Count covers only live
        /// ones.
        /// </summary>
        public int StackCount => base.Count;
        public override int Count
        {
            get
            {
                int count = 0;
                foreach (TObject instance in poolStack)
                {
                    if (instance)
                    {
                        count++;
                    }
                }
                return count;
            }
        }
        public override bool TryRent(out TObject result)
        {
            result = null;
            lock (poolStack)
            {
                // Destroyed entries popped along the way are dropped for good. The implicit bool
                // conversion of result reports whether a live object was found.
                while (poolStack.Count > 0)
                {
                    result = poolStack.Pop();
                    if (result)
                    {
                        break;
                    }
                }
            }
            return result;
        }
        /// <inheritdoc/>
        /// <remarks>
        /// If the parameter is a null value or has already been destroyed,<br/>
        ///     it is unable to be pooled.
        /// </remarks>
        public override bool Return(TObject instance)
        {
            if (!instance)
            {
                return false;
            }
            return base.Return(instance);
        }
        public override void Clear()
        {
            lock (poolStack)
            {
                // Destruction happens on the Unity thread. From any other thread the work is
                // handed to ThreadHelper.RunInUnityThread, whose callback copies poolStack into an
                // array rented with ArrayPool.RentHolder and returns that array in its finally
                // block.
                if (ThreadHelper.IsInUnityThread)
                {
                    DestroyAll(poolStack);
                }
                else
                {
                    ThreadHelper.RunInUnityThread(
                        () =>
                        {
                            TObject[] temp = null;
                            try
                            {
                                temp = ArrayPool.RentHolder(poolStack);
                                DestroyAll(temp);
                            }
                            finally
                            {
                                ArrayPool.Return(temp);
                            }
                        }
                    );
                }
                poolStack.Clear();
            }
        }

        private static void DestroyAll(IEnumerable<TObject> objects)
        {
            // Unity's Destroy cannot be used outside play mode, so DestroyImmediate is used there
            // instead.
            bool destroyImmediate = !UnityEngine.Application.isPlaying;
            foreach (TObject instance in objects)
            {
                if (!instance)
                {
                    continue;
                }
                if (destroyImmediate)
                {
                    UnityEngine.Object.DestroyImmediate(instance);
                }
                else
                {
                    UnityEngine.Object.Destroy(instance);
                }
            }
        }
    }

    public class AutoInstantiateUnityObjectPool<TObject>
        : UnityObjectPool<TObject>
        where TObject : UnityEngine.Object
    {
        protected readonly TObject template;

        public AutoInstantiateUnityObjectPool(TObject template) : base()
        {
            this.template = template;
        }

        public TObject Template => template;
        /// <summary>
        /// When the pool has no live object, a missing or destroyed template makes renting fail;
        /// otherwise a new instance is made from the template.
        /// </summary>
        public override bool TryRent(out TObject result)
        {
            if (!base.TryRent(out result))
            {
                if (!template)
                {
                    return false;
                }
                result = Instaniate();
            }
            return result;
        }


        /// <summary>
        /// Pre-instantiate template and pool it.
        /// </summary>
        /// <param name="count">The count of instances to pre-initialize.</param>
        /// <remarks>
        /// Create instance by <see cref="ThreadHelper"/>.<br/>
        /// <br/>
        /// If the template is not defined, it will throw exception.
        /// </remarks>
        /// <inheritdoc cref="ThreadHelper.RunInUnityThread{T1, T2}"/>
        public void PreInitialize(int count)
        {
            if (!template)
            {
                throw new Exception("Template is not defined, unable to pre initialize");
            }
            // Runs the base PreInitialize(count, initializer) on the Unity thread with Instaniate
            // as the initializer. Every call that returns a non-null instance pushes it onto the
            // stack.
            ThreadHelper.RunInUnityThread<int, Func<TObject>>(PreInitialize, count, Instaniate);
        }

        /// <summary>
        /// Both TryRent and PreInitialize create new instances through this method, so overriding
        /// it changes how copies of the template are made.
        /// </summary>
        protected virtual TObject Instaniate()
        {
            return UnityEngine.Object.Instantiate(template);
        }
    }
}
