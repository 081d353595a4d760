/*
 * Cycles the renderer's main texture offset through the mappings, holding each for its duration
 * and wrapping to the first. It is enabled only when mappings has entries; Reset restarts at the
 * first mapping.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class PixelOffset2 : MonoBehaviour
{
    [System.Serializable]
    private struct Mapping
    {
        public Vector2 offset;
        public float duration;
    }

    [SerializeField]
    private Mapping[] mappings;

    private Renderer renderer;

    private int index;
    private float currentDuration;

    private bool isEnabled;

    private void Awake()
    {
        renderer = GetComponent<Renderer>();
        OnValidate();
    }

    public void Reset()
    {
        currentDuration = 0;
        index = 0;
        if (isEnabled && renderer != null)
        {
            renderer.material.mainTextureOffset = mappings[index].offset;
        }

        Update();
    }

    private void Update()
    {
        if (!isEnabled)
        {
            return;
        }

        currentDuration += Time.deltaTime;
        float timeLimit = mappings[index].duration;

        if (currentDuration >= timeLimit)
        {
            index = (index + 1) % mappings.Length;
            // Subtracting keeps overshoot: with duration 0.5 and 0.52 accumulated, the next offset
            // starts at 0.02. At most one step happens per frame.
            currentDuration -= timeLimit;
            renderer.material.mainTextureOffset = mappings[index].offset;
        }
    }

    private void OnValidate()
    {
        isEnabled = mappings.Length > 0;
    }
}
