/*
 * Pulses the renderer's _EmitPower between zero and ratio each frame; with ratio 2 it rises for
 * two seconds, then falls.
 */
using UnityEngine;

public class EmissionEffect : MonoBehaviour
{

    [SerializeField]
    private float ratio;

    [SerializeField]
    private Renderer render;

    void Awake()
    {

    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (render != null)
        {
            float power = Mathf.PingPong(Time.time, ratio);
            render.material.SetFloat("_EmitPower", power);
        }
    }
}
