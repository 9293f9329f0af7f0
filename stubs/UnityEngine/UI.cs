// Stand-in for the Unity engine: UI components and events, and the pointer event interfaces. Of
// layout only a vertical layout group; no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) { listeners.Add(call); }
        public void Invoke()
        {
            foreach (Action a in listeners.ToArray()) a();
        }
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) { listeners.Add(call); }
        public void Invoke(T arg)
        {
            foreach (Action<T> a in listeners.ToArray()) a(arg);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public static class RectTransformUtility
    {
        /// <summary>For an overlay canvas: the screen point relative to the rect's screen position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// Only this component's own flag counts here, while Unity also gives false when a parent
        /// CanvasGroup blocks interaction.
        /// </summary>
        public bool IsInteractable() { return m_Interactable; }
    }

    public sealed class Button : Selectable
    {
        public sealed class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public sealed class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
    }

    public sealed class Slider : Selectable
    {
        public sealed class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue does not clamp value again here, while Unity's setters for
        /// them do.
        /// </summary>
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] float m_Value;

        /// <summary>Clamped to the range; listeners hear each change.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public sealed class InputField : Selectable
    {
        public sealed class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        [SerializeField] string m_Text = "";

        /// <summary>Shown in the text component; listeners hear each change.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (textComponent != null) textComponent.text = v;
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public sealed class Toggle : Selectable
    {
        public sealed class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value == m_IsOn) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public sealed class ScrollRect : Behaviour
    {
        /// <summary>0 is the bottom of the content, 1 the top.</summary>
        public float verticalNormalizedPosition;
    }

    public sealed class VerticalLayoutGroup : Behaviour
    {
        public float spacing;

        /// <summary>As Unity's layout rebuild: the active children in a centred column from this rect's
        /// top down, each under the one before with spacing between.</summary>
        internal void Layout()
        {
            RectTransform own = (RectTransform)transform;
            float top = (1 - own.pivot.y) * own.sizeDelta.y;
            foreach (RectTransform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3(0, top - (1 - child.pivot.y) * child.sizeDelta.y, child.localPosition.z);
                top -= child.sizeDelta.y + spacing;
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : Behaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}
