using System.Collections.Generic;
using UnityEngine;

namespace TALNEZO
{
    /// <summary>
    /// Reuses scene objects by key. The keys are the prefab paths under Resources, so a key with
    /// nothing stored makes a new copy of its prefab.
    /// </summary>
    public class ShootObjectPool : MonoBehaviour
    {
        public static ShootObjectPool instance;
        readonly Dictionary<string, Stack<GameObject>> _pool = new Dictionary<string, Stack<GameObject>>();

        void Awake()
        {
            instance = this;
        }

        public GameObject PopPoolObject(string key)
        {
            Stack<GameObject> stack;
            if (_pool.TryGetValue(key, out stack) && stack.Count > 0)
            {
                var obj = stack.Pop();
                obj.SetActive(true);
                return obj;
            }
            return Instantiate(Resources.Load<GameObject>(key), transform);
        }

        public void PushObject(string key, GameObject obj)
        {
            // An object already put back is not stored twice, or two users would get it.
            if (!obj.activeSelf)
            {
                return;
            }
            obj.SetActive(false);
            Stack<GameObject> stack;
            if (!_pool.TryGetValue(key, out stack))
            {
                _pool[key] = stack = new Stack<GameObject>();
            }
            stack.Push(obj);
        }
    }
}
