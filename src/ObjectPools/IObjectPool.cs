namespace ObjectPools
{
    public interface IObjectPool<T>
    {
        int Count { get; }
        T Rent();
        bool TryRent(out T result);
        bool Return(T instance);
        void Clear();
    }

    // Components on pooled objects that GameObjectPool tells when they are rented and returned.
    public interface IObjectPoolHandler
    {
        void OnRent();
        void OnReturn();
    }
}
