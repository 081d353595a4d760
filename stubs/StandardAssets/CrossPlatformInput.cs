// Stand-in for Unity Standard Assets' cross-platform input (UnityStandardAssets.CrossPlatformInput):
// virtual axes that the on-screen Joystick sets from pointer drags, as the mobile input does. The
// studio's Joystick adds `Moving`, true from pointer down to pointer up.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        /// <summary>
        /// Reads only what SetAxis stored, and an axis that was never set reads 0. On standalone
        /// platforms, the Standard Assets manager reads Unity's Input axes instead.
        /// </summary>
        public static float GetAxis(string name) { float v; return s_Axes.TryGetValue(name, out v) ? v : 0f; }
        public static void SetAxis(string name, float value) { s_Axes[name] = value; }
    }

    public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public enum AxisOption { Both, OnlyHorizontal, OnlyVertical }
        public int MovementRange = 100;
        public AxisOption axesToUse = AxisOption.Both;
        public string horizontalAxisName = "Horizontal";
        public string verticalAxisName = "Vertical";
        public bool Moving { get; private set; }
        Vector3 m_StartPos;

        void Start() { m_StartPos = transform.position; }

        void UpdateVirtualAxes(Vector3 value)
        {
            var delta = m_StartPos - value;
            delta.y = -delta.y;
            delta /= MovementRange;
            if (axesToUse != AxisOption.OnlyVertical) CrossPlatformInputManager.SetAxis(horizontalAxisName, -delta.x);
            if (axesToUse != AxisOption.OnlyHorizontal) CrossPlatformInputManager.SetAxis(verticalAxisName, delta.y);
        }

        public void OnDrag(PointerEventData data)
        {
            Vector3 newPos = Vector3.zero;
            if (axesToUse != AxisOption.OnlyVertical) newPos.x = Mathf.Clamp((int)(data.position.x - m_StartPos.x), -MovementRange, MovementRange);
            if (axesToUse != AxisOption.OnlyHorizontal) newPos.y = Mathf.Clamp((int)(data.position.y - m_StartPos.y), -MovementRange, MovementRange);
            transform.position = m_StartPos + newPos;
            UpdateVirtualAxes(transform.position);
        }

        public void OnPointerDown(PointerEventData data) { Moving = true; }

        public void OnPointerUp(PointerEventData data)
        {
            Moving = false;
            transform.position = m_StartPos;
            UpdateVirtualAxes(m_StartPos);
        }

        /// <summary>
        /// Zeroes the axes and leaves them in place. The Standard Assets Joystick removes its
        /// virtual axes when it is disabled.
        /// </summary>
        void OnDisable() { Moving = false; UpdateVirtualAxes(m_StartPos); }
    }
}
