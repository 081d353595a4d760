// Stand-in for the Unity engine: Camera, with real projection between screen, viewport and world; it renders nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();
        public Camera() { s_All.Add(this); Input.Ensure(); }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        /// <summary>
        /// The getter hands out this very array, so writing into it changes the camera, and an
        /// array of any length is accepted. Unity's getter returns a copy, and its setter takes
        /// exactly 32 values.
        /// </summary>
        public float[] layerCullDistances { get; set; } = new float[32];

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => ReferenceEquals(c, null) || c.m_Destroyed);
                return s_All.FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }
        // No camera is rendering here.
        public static Camera current { get { return null; } }

        static float Aspect { get { return (float)Screen.width / Screen.height; } }
        // Half the view's height at depth 1 (perspective) or in world units (orthographic).
        float HalfHeight { get { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeight * (orthographic ? 1f : p.z);
            var local = new Vector3((2f * p.x / Screen.width - 1f) * h * Aspect, (2f * p.y / Screen.height - 1f) * h, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = HalfHeight * (orthographic ? 1f : l.z);
            return new Vector3((l.x / (h * Aspect) + 1f) * 0.5f * Screen.width, (l.y / h + 1f) * 0.5f * Screen.height, l.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            var near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
    }
}
