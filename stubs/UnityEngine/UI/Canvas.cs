// Stand-in for the Unity engine: Canvas and CanvasGroup. A root canvas in screen space covers the screen:
// overlay canvases map one unit to one pixel (times the CanvasScaler's factor), camera canvases stand
// planeDistance in front of their camera and fill its view. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        static readonly List<Canvas> s_All = new List<Canvas>();
        public Canvas() { s_All.Add(this); Input.Ensure(); }

        RenderMode m_RenderMode;
        Camera m_Camera;
        float m_PlaneDistance = 100f;
        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; SyncRoot(); } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; SyncRoot(); } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; SyncRoot(); } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        internal bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        internal Canvas rootCanvas { get { return GetComponentsInParent<Canvas>(true).LastOrDefault() ?? this; } }
        internal float scaleFactor
        {
            get
            {
                var scaler = GetComponent<UI.CanvasScaler>();
                return scaler != null && scaler.enabled ? scaler.Factor : 1f;
            }
        }

        // The camera that maps this canvas to the screen; null for an overlay.
        internal Camera EventCamera
        {
            get
            {
                if (m_RenderMode == RenderMode.ScreenSpaceOverlay || m_RenderMode == RenderMode.ScreenSpaceCamera && m_Camera == null) return null;
                return m_Camera != null ? m_Camera : Camera.main;
            }
        }

        internal void SyncRoot()
        {
            var rt = transform as RectTransform;
            if (m_GameObject == null || rt == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            float s = scaleFactor, w = Screen.width, h = Screen.height;
            rt.sizeDelta = new Vector2(w / s, h / s);
            var cam = EventCamera;
            if (cam == null)
            {
                rt.SetPositionAndRotation(new Vector3(w * 0.5f, h * 0.5f, 0f), Quaternion.identity);
                rt.localScale = Vector3.one * s;
                return;
            }
            var ct = cam.transform;
            float viewHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            rt.SetPositionAndRotation(ct.position + ct.forward * m_PlaneDistance, ct.rotation);
            rt.localScale = Vector3.one * (viewHeight * s / h);
        }

        // Each frame: root canvases follow the screen and their cameras; rects follow their parents.
        internal static void SyncRoots()
        {
            s_All.RemoveAll(c => c.m_Destroyed);
            foreach (var c in s_All.ToArray())
            {
                if (c.m_GameObject == null || !c.isActiveAndEnabled || !c.isRootCanvas) continue;
                c.SyncRoot();
                foreach (var rt in c.GetComponentsInChildren<RectTransform>()) rt.Sync();
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        internal bool blocksRaycasts = true, ignoreParentGroups;

        // Whether the groups above a transform allow something (raycasts, interaction).
        internal static bool Allows(Transform t, Func<CanvasGroup, bool> test)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.isActiveAndEnabled) continue;
                    if (!test(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}
