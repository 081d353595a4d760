using System.Collections.Generic;
using UnityEngine;

namespace ObjectPools
{
    // A shared pool per key of copies of one prefab. Rented objects are active, returned ones
    // inactive; IObjectPoolHandler components under them are told of each.
    public class GameObjectPool : AutoInstantiateUnityObjectPool<GameObject>
    {
        static readonly Dictionary<string, GameObjectPool> pools = new Dictionary<string, GameObjectPool>();

        GameObjectPool(GameObject template) : base(template)
        {
        }

        // The first prefab given for a key stays that pool's prefab.
        public static GameObjectPool GetPool(string key, GameObject prefab)
        {
            GameObjectPool pool;
            if (!pools.TryGetValue(key, out pool))
                pools.Add(key, pool = new GameObjectPool(prefab));
            return pool;
        }

        public override bool TryRent(out GameObject result)
        {
            if (!base.TryRent(out result))
                return false;
            result.SetActive(true);
            foreach (var handler in result.GetComponentsInChildren<IObjectPoolHandler>(true))
                handler.OnRent();
            return true;
        }

        public override bool Return(GameObject instance)
        {
            if (!instance)
                return false;
            foreach (var handler in instance.GetComponentsInChildren<IObjectPoolHandler>(true))
                handler.OnReturn();
            instance.SetActive(false);
            return base.Return(instance);
        }
    }
}
