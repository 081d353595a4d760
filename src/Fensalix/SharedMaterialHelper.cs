using System.Collections.Generic;
using UnityEngine;

// One runtime copy per source material, shared by every renderer that asks for it.
public class SharedMaterialHelper
{
    static SharedMaterialHelper instance;

    readonly Dictionary<Material, Material> instances = new Dictionary<Material, Material>();

    public static SharedMaterialHelper Instance
    {
        get { return instance ?? (instance = new SharedMaterialHelper()); }
    }

    public Material GetSharedMaterialInstance(Material material)
    {
        Material copy;
        if (!instances.TryGetValue(material, out copy) || !copy)
            instances[material] = copy = new Material(material);
        return copy;
    }
}
