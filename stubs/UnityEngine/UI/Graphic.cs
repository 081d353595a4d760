// Stand-in for the Unity engine: the UI graphics (Graphic, Text, Image, RawImage). They keep what the code
// sets and draw nothing; the event system raycasts them by their rects.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        internal static readonly List<Graphic> s_All = new List<Graphic>();
        protected Graphic() { s_All.Add(this); Input.Ensure(); }

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        static Material s_DefaultMaterial;
        Material m_Material;
        // Unset, the default UI material, as the engine gives.
        public virtual Material material { get { return m_Material ?? (s_DefaultMaterial = s_DefaultMaterial ?? new Material((Shader)null) { name = "Default UI Material" }); } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        internal Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public void FontTextureChanged() { }
        // No glyphs here: each line wraps at the rect's width with characters half the font size wide.
        public float preferredHeight
        {
            get
            {
                float width = Mathf.Max(1f, rectTransform.rect.width), lines = 0f;
                foreach (var line in m_Text.Split('\n')) lines += Mathf.Max(1f, Mathf.Ceil(line.Length * fontSize * 0.5f / width));
                return lines * fontSize * 1.15f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool preserveAspect { get; set; }
        // The blank sprites have no size of their own, so the rect stays as it is.
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }
}
