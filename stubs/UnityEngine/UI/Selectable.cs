// Stand-in for UnityEngine.UI.Selectable (Unity UI): the interactable flag, gated by parent CanvasGroups as in Unity.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// Interactable when its own flag is set and no enabled CanvasGroup above it (up to one
        /// that ignores parent groups) has interactable turned off.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable && GroupsAllowInteraction();
        }

        private bool GroupsAllowInteraction()
        {
            var groups = new List<CanvasGroup>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                groups.Clear();
                groups.AddRange(t.GetComponents<CanvasGroup>());
                bool stop = false;
                foreach (var group in groups)
                {
                    if (group.enabled && !group.interactable)
                        return false;
                    if (group.ignoreParentGroups)
                        stop = true;
                }
                if (stop)
                    break;
            }
            return true;
        }
    }
}
