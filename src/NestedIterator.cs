/*
 * Walks a tree depth-first in pre-order using a stack of child enumerators. Setting Current asks
 * GetChildren for that node's children and pushes their enumerator, so MoveNext always advances
 * the deepest open level first. The root only seeds the walk: Reset makes it Current and pushes
 * its children, so MoveNext yields the descendants and never the root itself. Subclasses supply
 * GetChildren, and NestedIterator.Create covers nodes that enumerate their own children.
 */
using System.Collections;
using System.Collections.Generic;



public abstract class NestedIterator<T> : IEnumerable<T>
{
    protected readonly T root;
    protected abstract IEnumerable<T> GetChildren(T parent);
    protected NestedIterator(T root)
    {
        this.root = root;
    }



    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return new Enumerator(this);
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return new Enumerator(this);
    }



    #region Iterator Members

    public T Root => root;
    public Enumerator GetEnumerator()
    {
        return new Enumerator(this);
    }

    #endregion









    /// <summary>
    /// Enumerator for iterate the nested collection.
    /// </summary>
    public sealed class Enumerator : IEnumerator<T>
    {
        readonly NestedIterator<T> handler;
        readonly Stack<IEnumerator<T>> enumStack;

        T current;

        internal Enumerator(NestedIterator<T> handler)
        {
            this.handler = handler;
            enumStack = new Stack<IEnumerator<T>>();

            Reset();
        }



        object IEnumerator.Current => current;
        public T Current
        {
            get => current;
            // Setting a node also opens its children. A null child sequence or a null enumerator
            // leaves the stack unchanged, so that node acts as a leaf.
            private set
            {
                current = value;
                IEnumerable<T> children;
                if ((children = handler.GetChildren(value)) is null)
                {
                    return;
                }
                IEnumerator<T> enumerator;
                if ((enumerator = children.GetEnumerator()) is null)
                {
                    return;
                }
                enumStack.Push(enumerator);
            }
        }



        public bool MoveNext()
        {
            while (enumStack.Count > 0)
            {
                IEnumerator<T> e = enumStack.Pop();
                // A level that still has items goes back on the stack before Current is set, so
                // the new child enumerator lands above it and is drained first. Exhausted levels
                // are disposed and dropped. Example: if the root has children A and B, and A has a
                // child A1, the walk yields A, A1, B.
                if (e.MoveNext())
                {
                    enumStack.Push(e);
                    Current = e.Current;
                    return true;
                }
                else
                {
                    e.Dispose();
                }
            }
            return false;
        }
        public void Reset()
        {
            Dispose();
            Current = handler.root;
        }
        public void Dispose()
        {
            while (enumStack.Count > 0)
            {
                enumStack.Pop().Dispose();
            }
        }
    }
}
public static class NestedIterator
{
    public static NestedIterator<T> Create<T>(T root)
        where T : IEnumerable<T>
    {
        return new DefaultNestedIterator<T>(root);
    }

    private class DefaultNestedIterator<T> : NestedIterator<T>
        where T : IEnumerable<T>
    {
        public DefaultNestedIterator(T root) : base(root) { }

        /// <summary>
        /// Each node is its own child sequence, which is why T must enumerate T.
        /// </summary>
        protected override IEnumerable<T> GetChildren(T parent)
        {
            return parent;
        }
    }
}
