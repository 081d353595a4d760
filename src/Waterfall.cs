/*
 * Animates a material every frame, either pulsing its colour alpha or scrolling a texture offset.
 * Start can swap the assigned material on the renderer for an instance from SharedMaterialHelper.
 * When no material is set, Update falls back to an instance made for the renderer's first shared
 * material.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class Waterfall : MonoBehaviour
{
    public Vector2 textureLerp;
    public string texturePropName;
    public Material material;
    public bool useSharedMaterial;
    public bool isMoveOffset;
    private Renderer renderer;
    private float duration = 1.5f;

    private void Awake()
    {
        renderer = GetComponent<Renderer>();
    }

    private void Start()
    {
        if (material && useSharedMaterial)
        {
            var sharedMaterial = SharedMaterialHelper.Instance.GetSharedMaterialInstance(material);
            var sharedMaterials = renderer.sharedMaterials;
            // sharedMaterials returns a copy, so the edited array is assigned back below.
            for (int i = 0, length = sharedMaterials.Length; i < length; i++)
            {
                if (sharedMaterials[i] == material)
                {
                    sharedMaterials[i] = sharedMaterial;
                }
            }
            renderer.sharedMaterials = sharedMaterials;
            material = sharedMaterial;
        }
    }

    private void Update()
    {
        if (!material)
            renderer.material = material = SharedMaterialHelper.Instance.GetSharedMaterialInstance(renderer.sharedMaterial);

        if (!isMoveOffset)
        {
            var color = material.color;
            // Alpha rises from 0 to 1 over 1.5 s, then falls back.
            var a = Mathf.PingPong(Time.time, duration) / duration;
            material.color = new Color(color.r, color.g, color.b, a);
        }
        else
        {
            Vector2 offset;
            // A named property is used when one is set; otherwise the main texture is used.
            if (!string.IsNullOrEmpty(texturePropName))
                offset = material.GetTextureOffset(texturePropName);
            else
                offset = material.mainTextureOffset;

            float deltaTime = Time.deltaTime;
            // Offsets advance by textureLerp per second and wrap into [0, 1), so a rate of 0.5
            // wraps every 2 s.
            offset.x = Mathf.Repeat(offset.x + textureLerp.x * deltaTime, 1);
            offset.y = Mathf.Repeat(offset.y + textureLerp.y * deltaTime, 1);

            if (!string.IsNullOrEmpty(texturePropName))
                material.SetTextureOffset(texturePropName, offset);
            else
                material.mainTextureOffset = offset;
        }
    }
}
