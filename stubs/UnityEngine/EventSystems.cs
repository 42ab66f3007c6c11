// Stand-in for the Unity engine: UnityEngine.EventSystems (UIBehaviour, EventSystem, pointer events). Written from the callers in src and Unity's documented behaviour.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>Keeps the selected object. There is no input module: the player's clicks and taps come through UiInput.</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        GameObject m_Selected;

        /// <summary>The last EventSystem to wake, else a live one in the scene, else one made on demand.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_Current && s_Current.isActiveAndEnabled)
                    return s_Current;
                foreach (EventSystem es in Engine.Live<EventSystem>())
                    if (es.enabled)
                        return s_Current = es;
                s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        protected override void Awake() { s_Current = this; }

        public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_Selected = selected; }
    }

    public abstract class AbstractEventData
    {
        public bool used { get; private set; }

        public virtual void Use() { used = true; }

        public virtual void Reset() { used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get { return m_EventSystem ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }

        public override string ToString() { return "PointerEventData " + pointerId + " at (" + position.x + ", " + position.y + ")"; }
    }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>Sends an event to the handlers on an object, as Unity's ExecuteEvents does (exceptions are logged, not thrown).</summary>
    internal static class ExecuteEvents
    {
        static bool ShouldSend(Component c)
        {
            Behaviour b = c as Behaviour;
            return b == null || b.isActiveAndEnabled;
        }

        /// <summary>Calls <paramref name="call"/> on each enabled component of <paramref name="target"/> that handles T; true if one did.</summary>
        public static bool Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (!target)
                return false;
            bool handled = false;
            foreach (Component c in target.GetComponents<Component>())
            {
                T handler = c as T;
                if (handler == null || !ShouldSend(c))
                    continue;
                handled = true;
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handled;
        }

        /// <summary>The object at or above <paramref name="root"/> nearest to it that has an enabled handler of T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
        {
            for (Transform t = root ? root.transform : null; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T && ShouldSend(c))
                        return t.gameObject;
            return null;
        }

        /// <summary>Sends to the nearest object at or above <paramref name="root"/> that handles T; that object, or null.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler)
                Execute(handler, call);
            return handler;
        }
    }
}
