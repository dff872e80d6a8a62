// Stand-in for uGUI's event dispatch (UnityEngine.EventSystems.ExecuteEvents): sends an event to the
// active, enabled handlers of an object, or of its nearest ancestor that has one. The player's
// script (stubs/Player/Script.cs) sends the pointer events through it, as the input module would.
namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);

        static bool Handles<T>(Component c) => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);

        /// <summary>Calls each active handler of T on the object; an exception is logged and the rest go on.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handled = false;
            foreach (var c in target.GetComponents<Component>())
            {
                if (!Handles<T>(c)) continue;
                handled = true;
                try { functor((T)(object)c, eventData); }
                catch (System.Exception ex) { Debug.LogException(ex); }
            }
            return handled;
        }

        /// <summary>The object itself or its nearest ancestor with an active handler of T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Component>()) if (Handles<T>(c)) return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var target = GetEventHandler<T>(root);
            Execute(target, eventData, callbackFunction);
            return target;
        }
    }
}
