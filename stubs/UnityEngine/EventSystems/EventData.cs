// Stand-in for Unity's event data, handler interfaces and ExecuteEvents (UnityEngine.EventSystems; the Unity engine
// is not here): Execute calls the handler on each active and enabled component of the target that implements it.
using System;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Unity's InputButton also has Middle, which this stub lacks.
        /// </summary>
        public enum InputButton { Left, Right }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (handler, eventData) => handler.OnPointerClick(eventData as PointerEventData);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            // Unity's ExecuteEvents calls no handler on a target that is inactive in the
            // hierarchy; this stub checks only each component's isActiveAndEnabled.
            if (target == null) return false;
            bool any = false;
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T handler) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                any = true;
                try { functor(handler, eventData); }
                catch (Exception e) { Engine.LogException(e); }
            }
            return any;
        }
    }
}
