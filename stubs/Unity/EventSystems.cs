// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, event data, EventSystem with the
// selected object, EventTrigger, IPointerClickHandler, ExecuteEvents: how the host clicks) and
// UnityEngine.SceneManagement (empty: only imported).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The eventSystem argument is dropped; Unity's BaseEventData keeps it and reads its
        /// currentInputModule and selectedObject from it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>Holds the selected object; EventSystem.current is created on first use if the scene has none.</summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_Selected;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    // Unity's EventSystem.current stays null while no EventSystem is enabled,
                    // instead of creating one.
                    s_Current = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_Selected ? m_Selected : null; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores the object; Unity's version also sends the deselect event to the old
            // selection and the select event to the new one.
            m_Selected = selected;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField]
        private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get { return m_Delegates; }
            set { m_Delegates = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            foreach (Entry entry in m_Delegates.ToArray())
            {
                if (entry.eventID == EventTriggerType.PointerClick)
                {
                    entry.callback?.Invoke(eventData);
                }
            }
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return (handler, data) => handler.OnPointerClick(ValidateEventData<PointerEventData>(data)); }
        }

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (!(data is T t))
            {
                throw new ArgumentException("Invalid type: " + data?.GetType() + " passed to event expecting " + typeof(T));
            }
            return t;
        }

        /// <summary>
        /// Calls functor on each active, enabled component of target that implements T; exceptions are
        /// logged, as Unity does. Returns whether any handler was called.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            bool handled = false;
            foreach (Component c in target.m_Components.ToArray())
            {
                if (!(c is T handler) || c is Behaviour b && !b.isActiveAndEnabled)
                {
                    continue;
                }
                handled = true;
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handled;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>GHHomeLogin imports this namespace and uses nothing from it.</summary>
    internal static class SceneManager
    {
    }
}
