// Stand-in for Unity UI's EventSystem: the current system, the selected object and whether the pointer is over UI.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selected == m_CurrentSelected)
                return;
            GameObject previous = m_CurrentSelected;
            m_CurrentSelected = selected;
            PointerDevice.Execute<IDeselectHandler>(previous, h => h.OnDeselect(pointer));
            PointerDevice.Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
        }

        public bool IsPointerOverGameObject()
        {
            // Unity asks the input module about its last raycast; this stub only checks that
            // PointerDevice's hovered object is active.
            return PointerDevice.hovered != null && PointerDevice.hovered.activeInHierarchy;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }
    }
}
