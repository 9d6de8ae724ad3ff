// Stand-in for UnityEngine.Canvas and RenderMode (Unity UI): canvas settings held as state, no renderer.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private static Material s_DefaultCanvasMaterial;

        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>The shared material UI graphics use when none is set on them.</summary>
        public static Material GetDefaultCanvasMaterial()
        {
            if (s_DefaultCanvasMaterial == null)
            {
                s_DefaultCanvasMaterial = new Material(Shader.Find("UI/Default"));
                s_DefaultCanvasMaterial.name = "Default UI Material";
            }
            return s_DefaultCanvasMaterial;
        }
    }
}
