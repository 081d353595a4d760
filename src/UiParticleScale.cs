/*
 * Scales child particle systems, including inactive ones, once at Start so they suit a perspective
 * screen-space-camera canvas on the root. Start speed, start size and shape radius are each
 * multiplied by planeDistance/0.4.
 */
using UnityEngine;

public class UiParticleScale : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        particle = transform.GetComponentsInChildren<ParticleSystem>(true);
        InitParticleSize();
    }

    void InitParticleSize()
    {
        if (particle == null)
            return;

        Canvas parentCanvas = transform.root.GetComponent<Canvas>();
        // Without a root Canvas, or with any other render mode, the particles are left unchanged.
        if (parentCanvas == null)
            return;

        if (parentCanvas.renderMode == RenderMode.ScreenSpaceCamera && !parentCanvas.worldCamera.orthographic)
        {
            // For example, a planeDistance of 100 gives a scale of 250.
            float scale = parentCanvas.planeDistance / 0.4f;
            foreach (ParticleSystem ren in particle)
            {
                ren.startSpeed *= scale;
                ren.startSize *= scale;
                var shape = ren.shape;
                shape.radius *= scale;
            }
        }        
    }

    ParticleSystem[] particle;

    // Update is called once per frame
    void Update () {
	
	}
}
