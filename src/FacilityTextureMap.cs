/*
 * Maps texture names to replacement textures, filled from serialized key/texture pairs when the
 * asset is enabled. The indexer accepts a string, a Unity object (looked up by its name) or any
 * other value (looked up by ToString). nameMap is static and shared across all maps, so a texture
 * already swapped in by one season's map can still be resolved by another.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacilityTextureMap : ScriptableObject
{
    [SerializeField] TextureMap[] textureMapRaw;

    readonly Dictionary<string, Texture> textureMap = new Dictionary<string, Texture>();
    static readonly Dictionary<string, string> nameMap = new Dictionary<string, string>();

    [System.Serializable]
    struct TextureMap
    {
        public string key;
        public Texture texture;
    }

    public Texture this[object key]
    {
        get
        {
            if (key == null)
                return null;

            var name = key as string;
            if(name == null)
            {
                var obj = key as Object;
                name = obj ? obj.name : key.ToString();
            }

            Texture texture;
            // Tries the name directly, then treats it as a replacement's name and retries with the
            // key recorded for it. Example: the winter map turns "barn" into a texture named
            // "barn_w" and records nameMap["barn_w"]="barn". A later map given "barn_w" misses,
            // finds "barn", and returns its own texture.
            if (textureMap.TryGetValue(name, out texture) || (nameMap.TryGetValue(name, out name) && textureMap.TryGetValue(name, out texture)))
                nameMap[texture.name] = name;

            return texture;
        }
    }

    void OnEnable()
    {
        if (textureMapRaw == null || textureMapRaw.Length < 1)
            return;
        foreach (var map in textureMapRaw)
            textureMap[map.key] = map.texture;
    }
}
