// Stand-in for UnityEngine.EventSystems.ExecuteEvents (plain engine stand-in): calls a handler
// interface on the active components of an object, or of the first object up its hierarchy that
// has one.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        /// <summary>Calls _functor on each active component of _target that implements T; false if there is none.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>Executes on the first object from _root upwards that handles T; returns that object or null.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null) Execute(handler, eventData, callbackFunction);
            return handler;
        }

        /// <summary>The first object from _root upwards with an active component that implements T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            if (root == null) return null;
            for (Transform t = root.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var found = new List<T>();
            if (target == null || !target.activeInHierarchy) return found;
            foreach (Component c in target.GetComponents<Component>())
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) found.Add(handler);
            return found;
        }
    }
}
