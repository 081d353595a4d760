/*
 * Keeps the TextMeshes found under this object showing the same text as this object's TextMesh,
 * and hides all their renderers while that text is null or empty.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(TextMesh))]
public class Text3DShadowHelper : MonoBehaviour
{
    private TextMesh parent;
    private TextMesh[] shadows;

    private List<MeshRenderer> renderers = new List<MeshRenderer>();

    private bool hidden;

    private void Awake()
    {
        parent = GetComponent<TextMesh>();
        shadows = GetComponentsInChildren<TextMesh>();
        renderers.Add(GetComponent<MeshRenderer>());
        foreach (TextMesh shadow in shadows)
            renderers.Add(shadow.GetComponent<MeshRenderer>());
    }

    private void Update()
    {
        bool hide = string.IsNullOrEmpty(parent.text);

        if (!hide)
        {
            foreach (TextMesh shadow in shadows)
                shadow.text = parent.text;
        }

        // Renderers are toggled only when the hidden state changes; while hidden, the shadows keep
        // their last text.
        if (hide != hidden)
        {
            foreach (MeshRenderer renderer in renderers)
                renderer.enabled = !hide;
            hidden = hide;
        }
    }
}
