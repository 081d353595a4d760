// Stand-in for the Unity engine: the UI controls (Selectable, Button, Toggle, ToggleGroup, Slider,
// InputField, Dropdown). They keep their state and raise their events when the event system or the typed
// commands act on them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable { get; set; } = true;
        Image m_Image;
        // A placeholder (missing prefab) control draws with the image on its own object, as the prefab's would.
        public Image image
        {
            get { if (m_Image == null && gameObject.m_IsPlaceholder) m_Image = GetComponent<Image>(); return m_Image; }
            set { m_Image = value; }
        }
        internal bool IsInteractable() { return interactable && CanvasGroup.Allows(transform, g => g.interactable); }
        /// <summary>
        /// Empty here; Unity's also selects the object in the event system and shows the pressed
        /// state, and neither happens in this class.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer button clicks here, for this Button and for Toggle alike; Unity's answer
        /// only the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool m_IsOn = true;
        ToggleGroup m_Group;
        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; if (value != null && m_IsOn) value.NotifyToggleOn(this); }
        }
        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        // In a group that does not allow all off, the toggle that is on stays on.
        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled && (m_IsOn || !m_Group.allowSwitchOff && !m_Group.AnyOn()))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
        IEnumerable<Toggle> Members { get { return FindObjectsOfType<Toggle>().Where(t => t.group == this); } }
        internal bool AnyOn() { return Members.Any(t => t.isOn); }
        internal void NotifyToggleOn(Toggle on)
        {
            foreach (var t in Members.ToList()) if (t != on) t.isOn = false;
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        float m_Value;
        /// <summary>
        /// Plain property: unlike Unity, changing minValue, maxValue or wholeNumbers never
        /// re-clamps value, so a value of 0.8 stays 0.8 after maxValue is set to 0.5.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        // The value follows the finger along the slider's width, left to right.
        void Follow(PointerEventData e)
        {
            if (!IsActive() || !IsInteractable()) return;
            var rt = (RectTransform)transform;
            var canvas = GetComponentInParent<Canvas>();
            Vector2 local;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, e.position, canvas == null ? null : canvas.rootCanvas.EventCamera, out local))
                value = minValue + (maxValue - minValue) * (local.x - rt.rect.x) / rt.rect.width;
        }
        public override void OnPointerDown(PointerEventData eventData) { Follow(eventData); }
        public void OnDrag(PointerEventData eventData) { Follow(eventData); }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        string m_Text = "";
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();
        int m_Value;
        public int value
        {
            get { return m_Value; }
            set
            {
                // Clamps before comparing; Unity instead ignores the set when options is empty, so
                // with no options and a value of 2 this sets 0 and fires onValueChanged where
                // Unity would not.
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
