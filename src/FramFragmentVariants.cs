using System;
using UnityEngine;

// The material of each farm fragment (crystal) item, paired by index in the asset.
public class FramFragmentVariants : ScriptableObject
{
    [SerializeField] int[] itemIds = new int[0];
    [SerializeField] Material[] materials = new Material[0];

    public Material this[int itemId]
    {
        get
        {
            Material material;
            TryGetValue(itemId, out material);
            return material;
        }
    }

    public bool TryGetValue(int itemId, out Material material)
    {
        int i = Array.IndexOf(itemIds, itemId);
        material = i >= 0 ? materials[i] : null;
        return i >= 0;
    }
}
