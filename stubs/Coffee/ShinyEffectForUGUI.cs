// Stand-in for Coffee.UIExtensions.ShinyEffectForUGUI (UIEffect library): the shine location held as state, no mesh effect.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Coffee.UIExtensions
{
    public class ShinyEffectForUGUI : UIBehaviour
    {
        [SerializeField] private float m_Location = 0f;

        /// <summary>Kept within 0..1.</summary>
        public float location
        {
            get { return m_Location; }
            set { m_Location = Mathf.Clamp(value, 0f, 1f); }
        }
    }
}
