// Stand-in for Unity's UI: UnityEngine.Events (UnityEvent), UnityEngine.UI (Text, Image, Selectable, Button, InputField, Toggle, ToggleGroup, Dropdown, Slider, Scrollbar, ScrollRect) and UnityEngine.EventSystems (EventSystem, PointerEventData, the pointer handler interfaces).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> persistent = new List<UnityAction>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // What a scene's persistent call is: RemoveAllListeners leaves it.
        public void AddPersistentListener(UnityAction call)
        {
            persistent.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in persistent.Concat(listeners).ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> persistent = new List<UnityAction<T0>>();
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void AddPersistentListener(UnityAction<T0> call)
        {
            persistent.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in persistent.Concat(listeners).ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        string current = "";

        public string text
        {
            get { return current; }
            set { current = value ?? ""; }
        }

        public Font font { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    // Like Unity's, a selectable takes the pointer's down, up, enter and exit itself, so they stop here.
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public static List<Selectable> allSelectables { get; } = new List<Selectable>();

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public bool interactable { get; set; } = true;

        /// <summary>
        /// Adds an Image when the object has none, so this never gives null. Unity returns the
        /// target graphic as an Image, which can be null, and adds nothing.
        /// </summary>
        public Image image
        {
            get
            {
                Image i = GetComponent<Image>();
                return i != null ? i : gameObject.AddComponent<Image>();
            }
        }

        /// <summary>
        /// Navigation here follows only the order of enabled selectables by creation id, with no
        /// position or navigation settings. Unity picks neighbours by their layout on screen.
        /// </summary>
        public Selectable FindSelectableOnUp()
        {
            int i = allSelectables.IndexOf(this);
            return i > 0 ? allSelectables[i - 1] : null;
        }

        public Selectable FindSelectableOnDown()
        {
            int i = allSelectables.IndexOf(this);
            return i >= 0 && i < allSelectables.Count - 1 ? allSelectables[i + 1] : null;
        }

        internal override void EngineEnable()
        {
            int i = allSelectables.FindIndex(s => s.id > id);
            allSelectables.Insert(i < 0 ? allSelectables.Count : i, this);
        }

        internal override void EngineDisable()
        {
            allSelectables.Remove(this);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string current = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? "";
                if (v == current)
                {
                    return;
                }
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Only marks this object as selected in the current EventSystem, and no caret or text
        /// editing starts as it would in Unity.
        /// </summary>
        public void ActivateInputField()
        {
            if (isActiveAndEnabled && interactable && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                ActivateInputField();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on;
        ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null)
                {
                    toggleGroup.toggles.Remove(this);
                }
                toggleGroup = value;
                if (value != null)
                {
                    value.toggles.Add(this);
                    if (on)
                    {
                        value.NotifyToggleOn(this);
                    }
                }
            }
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (on && toggleGroup != null)
                {
                    toggleGroup.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !interactable)
            {
                return;
            }
            // A group allows no switch-off, as Unity's by default.
            if (on && toggleGroup != null)
            {
                return;
            }
            isOn = !on;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(t => t.isOn).ToArray();
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray())
            {
                if (!ReferenceEquals(t, toggle))
                {
                    t.isOn = false;
                }
            }
        }
    }

    /// <summary>
    /// An empty body: Unity's Dropdown has options, a value and onValueChanged, and none of these
    /// exist here.
    /// </summary>
    public class Dropdown : Selectable
    {
    }

    public class Slider : Selectable
    {
        float min, max = 1f, current;

        public float minValue
        {
            get { return min; }
            set { min = value; this.value = current; }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; this.value = current; }
        }

        /// <summary>
        /// Only clamps the value to minValue..maxValue. Unity's Slider also fires onValueChanged
        /// when the value changes and can round to whole numbers, while this stub has no event at
        /// all.
        /// </summary>
        public float value
        {
            get { return current; }
            set { current = value < min ? min : value > max ? max : value; }
        }
    }

    public class Scrollbar : Selectable
    {
        float current;

        public float value
        {
            get { return current; }
            // Only clamps the value to 0..1, whereas Unity's Scrollbar also raises onValueChanged
            // on a change.
            set { current = value < 0f ? 0f : value > 1f ? 1f : value; }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Scrollbar horizontalScrollbar { get; set; }

        public Scrollbar verticalScrollbar { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public InputButton button { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        internal override void EngineEnable()
        {
            current = this;
        }

        internal override void EngineDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
