// Stand-in for Unity's UnityEngine.UI controls: Selectable (interactable, colors, Select), ColorBlock,
// Button (onClick; Press() is the host's click), Toggle and ToggleGroup, Slider (value clamped to its
// range), InputField (text; isFocused set by the host with ActivateInputField/DeactivateInputField or Select).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(245 / 255f, 245 / 255f, 245 / 255f, 1f),
                    pressedColor = new Color(200 / 255f, 200 / 255f, 200 / 255f, 1f),
                    disabledColor = new Color(200 / 255f, 200 / 255f, 200 / 255f, 128 / 255f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// The colors are only held: no transition tints targetGraphic here, unlike Unity, which
        /// fades it to the color of each state.
        /// </summary>
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic;

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }

        public virtual bool IsInteractable() { return interactable; }

        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }

        internal virtual void OnSelectionChanged(bool selected) { }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // A click as the host gives it: nothing happens on an inactive or non-interactable button.
        public void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public ToggleGroup group { get { return m_Group; } set { SetGroup(value, true); } }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // In an active group, a toggle turning on turns the others off; the last one on stays on
            // unless the group allows switching off.
            if (m_Group != null && m_Group.IsActive() && IsActive())
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            // Unity keeps the check graphic enabled and fades its alpha; this stub switches the
            // graphic on and off instead.
            if (graphic != null) graphic.enabled = m_IsOn;
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        void SetGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && isOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        protected override void OnEnable() { SetGroup(m_Group, false); }
        protected override void OnDisable() { SetGroup(null, false); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] List<Toggle> toggles;

        List<Toggle> Toggles { get { return toggles ?? (toggles = new List<Toggle>()); } }

        public void RegisterToggle(Toggle toggle) { if (!Toggles.Contains(toggle)) Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { Toggles.Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle)
        {
            if (!Toggles.Contains(toggle)) throw new ArgumentException("Toggle " + toggle.name + " is not part of ToggleGroup " + name);
            foreach (Toggle t in Toggles.ToList()) if (t != toggle) t.isOn = false;
        }

        public bool AnyTogglesOn() { return Toggles.Any(t => t.isOn); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;

        public float minValue { get { return m_MinValue; } set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers != value) { m_WholeNumbers = value; Set(m_Value); } } }
        public float value { get { return m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; } set { Set(value); } }

        // Clamped to [minValue, maxValue] (rounded when wholeNumbers); listeners hear only real changes.
        void Set(float input)
        {
            float v = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
            if (m_WholeNumbers) v = (float)Math.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        [NonSerialized] bool focused;

        public bool isFocused { get { return focused; } }
        /// <summary>
        /// Setting text here raises no event, unlike Unity, whose setter sends onValueChanged.
        /// </summary>
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        /// <summary>
        /// Focus is immediate here; Unity only asks for activation, and isFocused turns true on a
        /// later update.
        /// </summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) focused = true; }
        public void DeactivateInputField() { focused = false; }

        internal override void OnSelectionChanged(bool selected) { if (selected) ActivateInputField(); else DeactivateInputField(); }
        protected override void OnDisable() { DeactivateInputField(); }
    }
}
