/*
 * Swaps the textures on a facility's renderers for the current season's replacements from the
 * shared texture map. Awake collects the renderers, Start applies the map if one is ready and
 * subscribes to the manager's ready event, and OnDestroy unsubscribes. Later season changes
 * therefore reapply textures. Renting from the pool clears the renderer list and gathers it again.
 */
using ObjectPools;
using UnityEngine;

public class FacilityAppearance : MonoBehaviour, IObjectPoolHandler
{
    [SerializeField] Renderer[] renderers;
    [SerializeField] string[] textureProperties;
    FacilityTextureMap textureMap;

    void Awake()
    {
        // When no renderers were assigned in the inspector, falls back to those returned by
        // DeepGetComponents on this object.
        if (renderers == null || renderers.Length < 1)
            renderers = gameObject.DeepGetComponents<Renderer>();
    }

    void Start()
    {
        if (FacilityAppearanceManager.TextureMapReady)
            LoadTextureMap();
        // Applying first and then subscribing covers both cases: a map that already exists and one
        // that arrives later.
        FacilityAppearanceManager.OnTextureMapReady += LoadTextureMap;
    }

    void LoadTextureMap()
    {
        // Comparing against the cached map makes repeated ready events a no-op when the season's
        // map hasn't changed.
        if (renderers == null || renderers.Length < 1 || textureMap == FacilityAppearanceManager.CurrentTextureMap)
            return;

        textureMap = FacilityAppearanceManager.CurrentTextureMap;
        if (!textureMap)
            return;

        foreach (var renderer in renderers)
        {
            if (!renderer)
                continue;
            // These are shared materials, so a swapped texture changes the material for every
            // renderer that uses it.
            var materials = renderer.sharedMaterials;
            for (int i = 0, length = materials.Length; i < length; i++)
            {
                var iMaterial = materials[i];
                // The lookup uses the current texture, which the indexer resolves by name; null
                // means there is no replacement, and the texture is kept.
                var texture = textureMap[iMaterial.mainTexture];
                if (texture)
                {
                    iMaterial.mainTexture = texture;
                }
                foreach (var property in textureProperties)
                {
                    // Properties the material's shader lacks are skipped, so one list can serve
                    // renderers with different shaders.
                    if (!iMaterial.HasProperty(property))
                        continue;
                    texture = textureMap[iMaterial.GetTexture(property)];
                    if (texture)
                        iMaterial.SetTexture(property, texture);
                }
            }
        }
    }

    public void OnRent()
    {
        // Nulling first forces Awake to gather the renderers again instead of keeping the list
        // from the previous use.
        renderers = null;
        Awake();
    }

    public void OnReturn()
    {
    }

    public void OnDestroy()
    {
        FacilityAppearanceManager.OnTextureMapReady -= LoadTextureMap;
    }
}
