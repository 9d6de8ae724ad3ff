// Stand-in for UnityEngine.Renderer, SpriteRenderer, ParticleSystemRenderer and TextMesh (Unity engine): drawing state kept for the game to read back, no renderer.
using System;

namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple = 0,
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [NonSerialized] private bool[] m_OwnsInstance = new bool[0];
        [NonSerialized] private MaterialPropertyBlock m_PropertyBlock;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // The material used when none is assigned (SpriteRenderer has a default one).
        internal virtual Material DefaultMaterial { get { return null; } }

        public Material sharedMaterial
        {
            get
            {
                if (m_Materials != null && m_Materials.Length > 0) return m_Materials[0];
                return DefaultMaterial;
            }
            set
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                OwnsInstance(0, false);
            }
        }

        // Gives this renderer its own copy of the shared material on first use, as Unity does.
        public Material material
        {
            get { return InstanceAt(0); }
            set { sharedMaterial = value; }
        }

        private Material InstanceAt(int index)
        {
            if (m_Materials == null || m_Materials.Length <= index)
            {
                var grown = new Material[index + 1];
                if (m_Materials != null) Array.Copy(m_Materials, grown, m_Materials.Length);
                if (index == 0 && (m_Materials == null || m_Materials.Length == 0)) grown[0] = DefaultMaterial;
                m_Materials = grown;
            }
            Material shared = m_Materials[index];
            if (ReferenceEquals(shared, null) || !shared) return null;
            if (!OwnsInstance(index))
            {
                var instance = new Material(shared);
                instance.name = shared.name.EndsWith(" (Instance)", StringComparison.Ordinal) ? shared.name : shared.name + " (Instance)";
                m_Materials[index] = instance;
                OwnsInstance(index, true);
                return instance;
            }
            return shared;
        }

        private bool OwnsInstance(int index)
        {
            return m_OwnsInstance != null && index < m_OwnsInstance.Length && m_OwnsInstance[index];
        }

        private void OwnsInstance(int index, bool value)
        {
            if (m_OwnsInstance == null || m_OwnsInstance.Length <= index)
            {
                var grown = new bool[Math.Max(index + 1, m_Materials == null ? 0 : m_Materials.Length)];
                if (m_OwnsInstance != null) Array.Copy(m_OwnsInstance, grown, m_OwnsInstance.Length);
                m_OwnsInstance = grown;
            }
            m_OwnsInstance[index] = value;
        }

        // ---- per-renderer property overrides ----

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null || properties.isEmpty)
            {
                m_PropertyBlock = null;
                return;
            }
            if (m_PropertyBlock == null) m_PropertyBlock = new MaterialPropertyBlock();
            m_PropertyBlock.Values.CopyFrom(properties.Values);
        }

        // Fills `dest` with this renderer's overrides (empty if none).
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (dest == null) throw new ArgumentNullException("dest");
            if (m_PropertyBlock == null) dest.Clear();
            else dest.Values.CopyFrom(m_PropertyBlock.Values);
        }

        // ---- bounds ----

        public Bounds bounds
        {
            get
            {
                Bounds local;
                if (!TryGetLocalBounds(out local)) return new Bounds(transform.position, Vector3.zero);
                Transform t = transform;
                Vector3 min = local.min, max = local.max;
                bool first = true;
                var result = new Bounds();
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                    Vector3 w = t.TransformPoint(corner);
                    if (first)
                    {
                        result = new Bounds(w, Vector3.zero);
                        first = false;
                    }
                    else
                    {
                        result.Encapsulate(w);
                    }
                }
                return result;
            }
        }

        internal virtual bool TryGetLocalBounds(out Bounds local)
        {
            local = new Bounds();
            return false;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private static Material s_DefaultMaterial;

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        /// <summary>
        /// m_FlipX and m_FlipY shape the bounds below, but nothing in this stub sets them, whereas
        /// Unity exposes them as the public flipX and flipY properties.
        /// </summary>
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;
        [SerializeField] private SpriteDrawMode m_DrawMode = SpriteDrawMode.Simple;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        static SpriteRenderer()
        {
            EngineLoop.Resetting += () => s_DefaultMaterial = null;
        }

        internal override Material DefaultMaterial
        {
            get
            {
                if (ReferenceEquals(s_DefaultMaterial, null) || !s_DefaultMaterial)
                {
                    s_DefaultMaterial = new Material(Shader.Find("Sprites/Default"));
                    s_DefaultMaterial.name = "Sprites-Default";
                }
                return s_DefaultMaterial;
            }
        }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (value && m_DrawMode == SpriteDrawMode.Simple)
                {
                    Vector3 s = value.bounds.size;
                    m_Size = new Vector2(s.x, s.y);
                }
            }
        }

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public SpriteDrawMode drawMode { get { return m_DrawMode; } set { m_DrawMode = value; } }

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            local = new Bounds();
            if (!m_Sprite) return false;
            Bounds b = m_Sprite.bounds;
            if (m_DrawMode != SpriteDrawMode.Simple) b = new Bounds(b.center, new Vector3(m_Size.x, m_Size.y, b.size.z));
            Vector3 c = b.center;
            if (m_FlipX) c.x = -c.x;
            if (m_FlipY) c.y = -c.y;
            local = new Bounds(c, b.size);
            return true;
        }
    }

    /// <summary>
    /// This adds nothing to Renderer, so its bounds are always a zero-size box at the transform's
    /// position, whereas Unity's particle renderer bounds enclose the live particles.
    /// </summary>
    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>
    /// This only stores the string and nothing is drawn or measured from it, unlike Unity's
    /// TextMesh, which builds a text mesh.
    /// </summary>
    public sealed class TextMesh : Component
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value; } }
    }
}
