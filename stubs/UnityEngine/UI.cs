// Stand-in for Unity's UI (UnityEngine.UI, Canvas, fonts) without rendering: Graphics keep
// their colour, sprite and text; Button, Toggle, Slider, Scrollbar and InputField keep their state and
// fire their events as Unity's do, driven by the EventSystem (EventSystem.cs).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace,
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight,
    }

    public class Font : Object
    {
        public Font(string name) => this.name = name;
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A UI element with a colour; the enabled ones are what EventSystem.RaycastAll tests.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        internal static readonly HashSet<Graphic> s_Active = new HashSet<Graphic>();
        private static Material s_DefaultMaterial;

        [SerializeField]
        internal Color m_Color = Color.white;

        [SerializeField]
        internal bool m_RaycastTarget = true;

        [SerializeField]
        internal Material m_Material;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public static Material defaultGraphicMaterial => s_DefaultMaterial ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        /// <summary>The material set on this graphic; reading it without one gives it its own copy.</summary>
        public virtual Material material
        {
            // Unity's Graphic returns the shared defaultMaterial without storing it when none is
            // set; here the first read stores a new copy, so later reads and edits reach this
            // graphic only.
            get => m_Material ??= new Material(defaultMaterial);
            set => m_Material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        internal override void EngineEnable() => s_Active.Add(this);

        internal override void EngineDisable() => s_Active.Remove(this);

        internal override void EngineDestroy() => s_Active.Remove(this);
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
        }

        [SerializeField]
        internal Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Type type { get; set; } = Type.Simple;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        internal string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }

    /// <summary>
    /// Empty here, whereas Unity's ColorBlock holds the normal, highlighted, pressed, selected and
    /// disabled colours, a colour multiplier and a fade duration.
    /// </summary>
    [Serializable]
    public struct ColorBlock
    {
    }

    /// <summary>Base of the controls: interactable, colours, selection on press.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField]
        internal bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public ColorBlock colors { get; set; }
        public Graphic targetGraphic { get; set; }

        public virtual bool IsInteractable() => m_Interactable;

        internal override void EngineAwake()
        {
            if (targetGraphic is null)
                targetGraphic = GetComponent<Graphic>();
        }

        public virtual void Select()
        {
            // Without a current EventSystem this throws, whereas Unity's Selectable.Select returns
            // instead.
            if (!EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Any pointer button selects here, whereas Unity's Selectable reacts only to the left
            // button.
            if (IsActive() && IsInteractable())
                Select();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        internal bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        /// <summary>The check mark shows only while on.</summary>
        internal override void EngineEnable()
        {
            if (!(graphic is null))
                graphic.enabled = m_IsOn;
        }

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            // Unity's Toggle shows and hides the check mark by fading its alpha and leaves the
            // Graphic enabled; here the Graphic itself is enabled or disabled.
            if (!(graphic is null))
                graphic.enabled = value;
            if (notify)
                onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    /// <summary>
    /// A value between minValue and maxValue; pressing or dragging on it sets the value from the
    /// pointer's place across the fill area (the fill rect's parent, else the slider), left to right.
    /// </summary>
    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        internal float m_Value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => wholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
            if (wholeNumbers)
                v = Mathf.Round(v);
            if (m_Value == v)
                return;
            // The fill and handle rects are not moved to show the new value here, whereas Unity's
            // Slider sets their anchors on each change.
            m_Value = v;
            if (notify)
                onValueChanged.Invoke(v);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (IsActive() && IsInteractable())
                SetFromPointer(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                SetFromPointer(eventData.position);
        }

        private void SetFromPointer(Vector2 p)
        {
            RectTransform area = fillRect?.transform.m_Parent as RectTransform ?? (RectTransform)transform;
            Rect r = PlayerLoop.GetScreenRect(area);
            if (r.width <= 0 || r.height <= 0)
                return;
            normalizedValue = Mathf.Clamp01((p.x - r.xMin) / r.width);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        internal float m_Value;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>
    /// A text field: clicking or Select/ActivateInputField focuses it; while focused the typed text
    /// (Input.inputString) is added at the end, '\b' deletes, Return or Escape ends the edit
    /// (onEndEdit). Its textComponent shows the text (masked for passwords).
    /// </summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType
        {
            Standard,
            Password = 7,
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        internal string m_Text = string.Empty;

        [NonSerialized]
        private bool m_Focused;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public ContentType contentType { get; set; }
        public int characterLimit { get; set; }
        public bool isFocused => m_Focused;

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        private void SetText(string value, bool notify)
        {
            value ??= string.Empty;
            if (characterLimit > 0 && value.Length > characterLimit)
                value = value.Substring(0, characterLimit);
            if (m_Text == value)
            {
                UpdateLabel();
                return;
            }
            m_Text = value;
            UpdateLabel();
            if (notify)
                onValueChanged.Invoke(value);
        }

        private void UpdateLabel()
        {
            if (!(textComponent is null))
                textComponent.text = contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
            if (!(placeholder is null))
                placeholder.enabled = m_Text.Length == 0;
        }

        internal override void EngineAwake()
        {
            base.EngineAwake();
            UpdateLabel();
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
                return;
            if (!ReferenceEquals(EventSystem.current.currentSelectedGameObject, gameObject))
                EventSystem.current.SetSelectedGameObject(gameObject);
            // Focus takes effect at once here, whereas Unity's InputField only marks itself for
            // activation and focuses on its next LateUpdate, so isFocused stays false until then.
            m_Focused = true;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused)
                return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
        }

        /// <summary>The caret is always at the end: typing appends.</summary>
        public void MoveTextEnd(bool shift)
        {
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();

        internal override void EngineDisable()
        {
            DeactivateInputField();
            base.EngineDisable();
        }

        internal void ProcessKeyboard()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape keeps the text from earlier frames here, whereas Unity's InputField
                // restores the text it had when editing began.
                DeactivateInputField();
                return;
            }
            string typed = m_Text;
            foreach (char c in Input.inputString)
            {
                if (c == '\b')
                {
                    if (typed.Length > 0)
                        typed = typed.Substring(0, typed.Length - 1);
                }
                else if (c == '\n' || c == '\r')
                {
                    SetText(typed, true);
                    DeactivateInputField();
                    return;
                }
                else if (c >= ' ')
                {
                    typed += c;
                }
            }
            SetText(typed, true);
        }
    }

    /// <summary>Clips its children: the EventSystem ignores the parts of them outside its rectangle.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
    }

    /// <summary>Needed on a world-space canvas for its UI to be hit; screen canvases are hit without it.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
