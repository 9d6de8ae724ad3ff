// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): selection and pointer-over state, no input module or raycasters.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The current EventSystem is the first one enabled; if none exists, reading <see cref="current"/>
    /// creates one on a DontDestroyOnLoad object named "EventSystem", as a scene would have held it.
    /// Nothing is raycast: the pointer is over a UI object only when the player or a test says so
    /// through <see cref="SetPointerOverGameObject"/>.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        static EventSystem()
        {
            EngineLoop.Resetting += () =>
            {
                if (s_Current != null)
                    DestroyImmediate(s_Current.gameObject);
                s_Current = null;
            };
        }

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    s_Current = go.AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private BaseEventData m_DummyData;
        private GameObject m_PointerOver;

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        private BaseEventData baseEventDataCache
        {
            get { return m_DummyData ?? (m_DummyData = new BaseEventData(this)); }
        }

        /// <summary>
        /// Deselects the previous object (IDeselectHandler components) and selects the new one
        /// (ISelectHandler components). Selecting the object already selected does nothing, and a
        /// selection made from inside a select/deselect handler is refused with an error, as in Unity.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }

            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                    return;

                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, baseEventDataCache);
        }

        public bool IsPointerOverGameObject()
        {
            return m_PointerOver != null;
        }

        /// <summary>
        /// Clears the list, then lists the UI object the pointer is over, if any (see
        /// <see cref="SetPointerOverGameObject"/>).
        /// </summary>
        public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (m_PointerOver != null)
            {
                raycastResults.Add(new RaycastResult
                {
                    gameObject = m_PointerOver,
                    screenPosition = eventDataCurrentPosition.position
                });
            }
        }

        /// <summary>
        /// Stand-in hook: the UI object now under the pointer (null for none). It drives
        /// IsPointerOverGameObject and RaycastAll; no pointer events are sent.
        /// </summary>
        public void SetPointerOverGameObject(GameObject target)
        {
            m_PointerOver = target;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_Current == null)
                s_Current = this;
        }

        protected override void OnDisable()
        {
            if (s_Current == this)
                s_Current = null;
            base.OnDisable();
        }
    }
}
