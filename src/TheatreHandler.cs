/*
 * Steps the theatre display's texture offset through the serialized mappings while anyone is using
 * the facility, and returns to entry 0 when it is empty.
 */
using UnityEngine;

public class TheatreHandler : FarmFacilityHandler
{
    [System.Serializable]
    struct Mapping
    {
        public float duration;
        public Vector2 offset;
    }

    [SerializeField] Mapping[] mappings;

    [SerializeField] Renderer theatreDisplay;
    Material theatreMaterial;

    float timeLeft = 0f;
    int index;

    protected override void Awake()
    {
        base.Awake();

        // A private material copy keeps offset changes off other renderers that share the
        // original.
        theatreMaterial = new Material(theatreDisplay.sharedMaterial);
        theatreDisplay.sharedMaterial = theatreMaterial;
    }

    void Update()
    {
        if (inUseDonkus.IsEmpty())
        {
            timeLeft = 0f;
            index = 0;
        }
        else
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0f)
            {
                // Wraps the index but skips 0, so entry 0 only shows while idle; with three
                // mappings the order is 1, 2, 1, 2. Adding the duration carries over any
                // overshoot.
                index = (index + 1) % mappings.Length;
                if (index == 0) index++;
                timeLeft += mappings[index].duration;
            }
        }

        theatreMaterial.mainTextureOffset = mappings[index].offset;
    }
}
