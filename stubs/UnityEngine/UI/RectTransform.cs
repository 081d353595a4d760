// Stand-in for the Unity engine: RectTransform with its real layout (anchors, pivot, sizeDelta,
// anchoredPosition, rect) and RectTransformUtility (screen points to rectangles and back).
namespace UnityEngine
{
    public sealed partial class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        // anchoredPosition is kept here and written into localPosition; a localPosition set from outside
        // (position, localPosition) is read back into it the next time the layout is asked for.
        Vector2 m_Anchored;
        Vector3 m_Written;

        RectTransform() { }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            m_Written = localPosition;
            m_Anchored = (Vector2)localPosition - AnchorReference;
        }

        Rect ParentRect { get { var p = parent as RectTransform; return p != null ? p.rect : default(Rect); } }
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return pr.position + Vector2.Scale(pr.size, a);
            }
        }
        void Read()
        {
            if (localPosition == m_Written) return;
            m_Anchored = (Vector2)localPosition - AnchorReference;
            m_Written = localPosition;
        }
        void Write()
        {
            var r = AnchorReference;
            var lp = new Vector3(r.x + m_Anchored.x, r.y + m_Anchored.y, localPosition.z);
            if (lp != localPosition) localPosition = lp;
            m_Written = localPosition;
        }
        // Puts localPosition where the layout says (after a copy or a parent's resize).
        internal void Sync() { Read(); Write(); }
        // A layout change moves this rect and the rects under it, which keep their anchoredPosition.
        void Relayout(System.Action change)
        {
            var all = GetComponentsInChildren<RectTransform>(true);
            foreach (var t in all) t.Read();
            change();
            foreach (var t in all) t.Write();
        }
        internal override void OnTransformParentChanged() { Read(); Write(); }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Relayout(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Relayout(() => m_AnchorMax = value); } }
        public Vector2 pivot { get { return m_Pivot; } set { Relayout(() => m_Pivot = value); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { if (value != m_SizeDelta) Relayout(() => m_SizeDelta = value); } }
        public Vector2 anchoredPosition { get { Read(); return m_Anchored; } set { Read(); m_Anchored = value; Write(); } }
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = m_Written = new Vector3(localPosition.x, localPosition.y, value.z); }
        }
        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
        internal Vector3 WorldCenter { get { var r = rect; return TransformPoint(new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f)); } }
    }

    public static class RectTransformUtility
    {
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            return cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }
        /// <summary>
        /// Internal here, while Unity's RectTransformUtility.WorldToScreenPoint is public, so only
        /// code in this assembly can call it.
        /// </summary>
        internal static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : new Vector2(worldPoint.x, worldPoint.y);
        }
        /// <summary>
        /// Internal here, though public in Unity; code outside this assembly has to go through
        /// ScreenPointToLocalPointInRectangle instead.
        /// </summary>
        internal static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var ray = ScreenPointToRay(cam, screenPoint);
            float enter;
            if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out enter)) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
        /// <summary>
        /// Internal here and with this one overload; Unity's is public and also has an overload
        /// that takes no camera.
        /// </summary>
        internal static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }
    }
}
