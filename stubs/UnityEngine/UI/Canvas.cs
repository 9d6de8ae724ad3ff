// Stand-in for UnityEngine.Canvas (Unity UI): canvas settings held as state, no renderer.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private static Material s_DefaultCanvasMaterial;

        [SerializeField] private Camera m_Camera;

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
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
