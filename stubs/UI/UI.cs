// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Serializable like Unity's, so an instantiated copy gets its own listener list.
    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        // Calls the listeners present when it starts, in the order they were added.
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    // Positions in screen pixels; delta is the move since the last drag event.
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
        public Vector2 delta;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        BeginDrag = 13,
        EndDrag = 14
    }

    // Runs the callbacks of its entries whose event happens on its object.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }

    // The scene's event system; while it is disabled the UI takes no input.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        private void Awake()
        {
            current = this;
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(current, this))
            {
                current = null;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        private float fill = 1f;

        public Sprite sprite;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;

        // The target graphic as an Image; the object's own Image when no target is set.
        public Image image
        {
            get { return targetGraphic != null ? targetGraphic as Image : GetComponent<Image>(); }
            set { targetGraphic = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // A click reaches the listeners only while the button is active, enabled and interactable.
        public void OnPointerClick(PointerEventData eventData)
        {
            if (enabled && gameObject.activeInHierarchy && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        private float min;
        private float max = 1f;
        private float current;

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

        // Kept between minValue and maxValue.
        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, min, max); }
        }
    }

    public class HorizontalLayoutGroup : Behaviour { }
    public class VerticalLayoutGroup : Behaviour { }
    public class ContentSizeFitter : Behaviour { }
}
