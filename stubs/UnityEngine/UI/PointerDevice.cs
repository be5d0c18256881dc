// Stand-in only (not in Unity): raises pointer events on a GameObject, as the EventSystem's input module would
// after a raycast hit it. Used by the example and the tests.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class PointerDevice
    {
        internal static GameObject hovered;
        private static PointerEventData pressData;

        /// <summary>Moves the pointer onto the target: exit on the objects left, enter on the objects entered.</summary>
        public static bool Enter(GameObject target)
        {
            if (!Reachable(target))
                return false;
            if (hovered == target)
                return true;
            List<GameObject> oldChain = Chain(hovered);
            List<GameObject> newChain = Chain(target);
            PointerEventData data = NewData(target, PointerEventData.InputButton.Left);
            foreach (GameObject go in oldChain)
                if (!newChain.Contains(go))
                    Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            hovered = target;
            foreach (GameObject go in newChain)
                if (!oldChain.Contains(go))
                    Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            return true;
        }

        /// <summary>Moves the pointer off every object.</summary>
        public static void Exit()
        {
            PointerEventData data = NewData(hovered, PointerEventData.InputButton.Left);
            foreach (GameObject go in Chain(hovered))
                Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            hovered = null;
        }

        public static bool Down(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (!Enter(target))
                return false;
            // Unity's press also records the press position, click count and time and sends
            // initialize-potential-drag; this stub keeps only the button, position and pressed
            // object.
            pressData = NewData(target, button);
            EventSystem system = EventSystem.current;
            if (system != null && GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
                system.SetSelectedGameObject(null, pressData);
            PointerEventData data = pressData;
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            pressData.pointerPress = pressed != null ? pressed : GetEventHandler<IPointerClickHandler>(target);
            return true;
        }

        /// <summary>Releases the pointer over the target; a click follows when it lands on the object pressed.</summary>
        public static bool Up(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (!Enter(target))
                return false;
            PointerEventData data = pressData ?? NewData(target, button);
            pressData = null;
            data.button = button;
            if (data.pointerPress != null)
                Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.pointerPress != null && data.pointerPress == GetEventHandler<IPointerClickHandler>(target))
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            return true;
        }

        /// <summary>Pointer enter, down, up and click on the target (Button.onClick fires, a Toggle flips).</summary>
        public static bool Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            return Down(target, button) && Up(target, button);
        }

        /// <summary>Begin-drag, one drag by delta, end-drag on the drag handler at the target.</summary>
        public static bool Drag(GameObject target, Vector2 delta, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            // No press, release or drag threshold here: begin, one drag and end come at once,
            // whereas Unity's input module begins a drag only after a pressed pointer passes the
            // threshold.
            if (!Enter(target))
                return false;
            PointerEventData data = NewData(target, button);
            data.pointerDrag = GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag == null)
                return false;
            Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
            data.button = button;
            data.delta = delta;
            data.position += delta;
            Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
            data.button = button;
            Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            return true;
        }

        public static bool Scroll(GameObject target, Vector2 scrollDelta)
        {
            if (!Enter(target))
                return false;
            PointerEventData data = NewData(target, PointerEventData.InputButton.Left);
            data.scrollDelta = scrollDelta;
            return ExecuteHierarchy<IScrollHandler>(target, h => h.OnScroll(data)) != null;
        }

        internal static bool Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null)
                return false;
            bool any = false;
            foreach (Component c in target.GetComponents<Component>())
            {
                T handler = c as T;
                Behaviour b = c as Behaviour;
                if (handler == null || c == null || (b != null && !b.isActiveAndEnabled))
                    continue;
                // As the event system does, a handler's exception is logged and the event goes on.
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
                any = true;
            }
            return any;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject handlerObject = GetEventHandler<T>(target);
            Execute(handlerObject, call);
            return handlerObject;
        }

        private static GameObject GetEventHandler<T>(GameObject target) where T : class, IEventSystemHandler
        {
            foreach (GameObject go in Chain(target))
                foreach (Component c in go.GetComponents<Component>())
                {
                    Behaviour b = c as Behaviour;
                    if (c is T && (b == null || b.isActiveAndEnabled))
                        return go;
                }
            return null;
        }

        private static List<GameObject> Chain(GameObject target)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
                chain.Add(t.gameObject);
            return chain;
        }

        /// <summary>
        /// Only activeness and enabled CanvasGroups decide here; Unity's raycasters also skip
        /// graphics whose raycastTarget is off, which this stub lets through.
        /// </summary>
        private static bool Reachable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.blocksRaycasts)
                        return false;
                    if (group.ignoreParentGroups)
                        break;
                }
            }
            return true;
        }

        private static PointerEventData NewData(GameObject target, PointerEventData.InputButton button)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.button = button;
            if (target != null)
            {
                Vector3 p = target.transform.position;
                data.position = new Vector2(p.x, p.y);
            }
            return data;
        }
    }
}
