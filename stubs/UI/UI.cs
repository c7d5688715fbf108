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
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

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
        PointerDown
    }

    // Runs the callbacks of its entries (pointer-down ones, the only kind here) when its object is pressed.
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerDown;
            public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerDown(PointerEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                entry.callback.Invoke(eventData);
            }
        }
    }

    // The scene's event system; while it is disabled the UI takes no input.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        private void OnEnable()
        {
            current = this;
        }

        // As in Unity, a disabled event system is no longer current.
        private void OnDisable()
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
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        public Image image => GetComponent<Image>();
    }

    public class Slider : Behaviour
    {
        public float maxValue = 1f;
        public float value;
    }

    public class HorizontalLayoutGroup : Behaviour { }
    public class VerticalLayoutGroup : Behaviour { }
    public class ContentSizeFitter : Behaviour { }
}
