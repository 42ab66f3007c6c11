// Stand-in for the Unity engine: UnityEngine.UI (Graphic, Text, Image, Selectable, Button, Slider, Scrollbar). Written from the callers in src and Unity's documented behaviour.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    /// <summary>A drawn UI element; drawing does nothing, the values are kept.</summary>
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    /// <summary>A label. Each change of its text prints one line: [text] path = "value".</summary>
    public class Text : MaskableGraphic
    {
        string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (v == m_Text)
                    return;
                m_Text = v;
                Engine.Out("[text] " + UiInput.PathOf(gameObject) + " = \"" + UiInput.OneLine(v) + "\"");
            }
        }

        /// <summary>Sets the text as the inspector would, without printing (UiInput.Preset, for the player building a scene).</summary>
        internal void Preset(string value) { m_Text = value ?? string.Empty; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Base of the controls a user presses or drags.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; set; } = true;

        /// <summary>interactable, and no enabled CanvasGroup above (up to one that ignores its parents) forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.gameObject.GetComponent<CanvasGroup>();
                if (g == null)
                    continue;
                if (g.enabled && !g.interactable)
                    return false;
                if (g.ignoreParentGroups)
                    break;
            }
            return true;
        }

        /// <summary>A press selects the control, as Unity's Selectable does.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable())
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                Press();
        }

        /// <summary>Invokes onClick if the button is active and interactable.</summary>
        internal bool Press()
        {
            if (!IsActive() || !IsInteractable())
                return false;
            m_OnClick.Invoke();
            return true;
        }

        protected internal override void OnCloned(Object source)
        {
            base.OnCloned(source);
            m_OnClick = m_OnClick.CopyTo(new ButtonClickedEvent());
        }
    }

    /// <summary>A value between minValue and maxValue; setting it clamps it (and rounds it if wholeNumbers) and, if it changed, invokes onValueChanged.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_MinValue, m_MaxValue = 1f, m_Value;
        bool m_WholeNumbers;
        SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }

        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }

        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); } }

        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }

        float ClampValue(float v)
        {
            float lo = Math.Min(m_MinValue, m_MaxValue), hi = Math.Max(m_MinValue, m_MaxValue);
            v = Mathf.Clamp(v, lo, hi);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = ClampValue(input);
            if (m_Value == v)
                return;
            m_Value = v;
            if (sendCallback)
                m_OnValueChanged.Invoke(v);
        }

        protected internal override void OnCloned(Object source)
        {
            base.OnCloned(source);
            m_OnValueChanged = m_OnValueChanged.CopyTo(new SliderEvent());
        }
    }

    /// <summary>A value between 0 and 1 and a handle size; invokes onValueChanged when the value changes.</summary>
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float m_Value, m_Size = 0.2f;
        ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v)
                    return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }

        protected internal override void OnCloned(Object source)
        {
            base.OnCloned(source);
            m_OnValueChanged = m_OnValueChanged.CopyTo(new ScrollEvent());
        }
    }
}
