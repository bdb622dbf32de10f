// Stand-in for UnityEngine.EventSystems.ExecuteEvents (com.unity.ugui): sends an event to a GameObject's handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (h, e) => h.OnPointerClick((PointerEventData)e);

        /// <summary>Calls functor on every component of target implementing T (skipping disabled
        /// Behaviours; nothing when target is inactive). True if any was called.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>())
            {
                if (c is T h && (!(c is Behaviour b) || b.enabled)) handlers.Add(h);
            }
            foreach (T h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }
    }
}
