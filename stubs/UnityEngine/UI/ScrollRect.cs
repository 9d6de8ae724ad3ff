// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the normalized scroll position held as state and kept within 0..1, no content layout.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// With no layout, the scroll position is plain state: 0..1 on each axis (vertical 1 = top,
    /// where a vertical list starts; horizontal 0 = left), clamped as a clamped scroll view ends
    /// up at its edges.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private float m_HorizontalNormalizedPosition = 0f;
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set { m_HorizontalNormalizedPosition = Mathf.Clamp01(value); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }
    }
}
