// Stand-in for the Unity engine: ScrollRect (a drag moves its content), CanvasScaler (the canvas's scale
// factor, real), GraphicRaycaster, and the layout components, which keep their settings and lay out nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        RectTransform m_Content;
        // A placeholder (missing prefab) scroll view scrolls its child "Content", as the prefab's would.
        public RectTransform content
        {
            get { if (m_Content == null && gameObject.m_IsPlaceholder) m_Content = transform.Find("Content").GetComponent<RectTransform>(); return m_Content; }
            set { m_Content = value; }
        }
        public void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            var canvas = GetComponentInParent<Canvas>();
            float s = canvas == null ? 1f : canvas.rootCanvas.scaleFactor;
            content.anchoredPosition += eventData.delta / s;
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        ScaleMode m_Mode;
        Vector2 m_Reference = new Vector2(800f, 600f);
        float m_Match;
        public ScaleMode uiScaleMode { get { return m_Mode; } set { m_Mode = value; Changed(); } }
        public Vector2 referenceResolution { get { return m_Reference; } set { m_Reference = value; Changed(); } }
        public float matchWidthOrHeight { get { return m_Match; } set { m_Match = value; Changed(); } }
        void Changed() { var c = GetComponent<Canvas>(); if (c != null) c.SyncRoot(); }

        // Scale with screen size matches the width and height in log space, as the engine does.
        internal float Factor
        {
            get
            {
                if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return 1f;
                float w = Mathf.Log(Screen.width / referenceResolution.x, 2f), h = Mathf.Log(Screen.height / referenceResolution.y, 2f);
                return Mathf.Pow(2f, Mathf.Lerp(w, h, matchWidthOrHeight));
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster { }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public int constraintCount { get; set; } = 2;
    }
}
