// Stand-in for UnityEngine.Sprite and UnityEngine.U2D.SpriteAtlas/SpriteAtlasManager (Unity engine): sprite geometry over a Texture2D, atlases as named sprite lists.
using System;

namespace UnityEngine
{
    public enum SpriteMeshType
    {
        Tight = 1,
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        // In pixels of the texture.
        [SerializeField] private Rect m_Rect;
        // In pixels, relative to the rect's bottom-left corner.
        [SerializeField] private Vector2 m_Pivot;
        [SerializeField] private float m_PixelsPerUnit = 100f;
        // left, bottom, right, top in pixels.
        [SerializeField] private Vector4 m_Border;
        [SerializeField] private bool m_Packed;

        // Blank placeholder (missing art): a small clear texture, pivot in the middle.
        private Sprite()
        {
            m_Texture = new Texture2D(4, 4);
            m_Rect = new Rect(0f, 0f, 4f, 4f);
            m_Pivot = new Vector2(2f, 2f);
        }

        private Sprite(Texture2D texture)
        {
            m_Texture = texture;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f, 0u, SpriteMeshType.Tight, Vector4.zero, false);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, Vector4.zero, false);
        }

        // pivot is normalized (0..1) over the rect, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border, bool generateFallbackPhysicsShape)
        {
            if (ReferenceEquals(texture, null) || !texture)
            {
                throw new ArgumentNullException("texture");
            }
            if (rect.xMin < 0f || rect.yMin < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                throw new ArgumentException("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height +
                    ") from a " + texture.width + "x" + texture.height + " texture.");
            }
            var sprite = new Sprite(texture);
            sprite.m_Rect = rect;
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            sprite.m_Border = border;
            return sprite;
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public Vector4 border { get { return m_Border; } }

        // Local-space bounds in world units: the rect around the pivot.
        public Bounds bounds
        {
            get
            {
                float ppu = m_PixelsPerUnit > 0f ? m_PixelsPerUnit : 100f;
                var size = new Vector3(m_Rect.width / ppu, m_Rect.height / ppu, 0.2f);
                var center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / ppu, (m_Rect.height * 0.5f - m_Pivot.y) / ppu, 0f);
                return new Bounds(center, size);
            }
        }

        internal Sprite CloneSprite()
        {
            var copy = new Sprite(m_Texture);
            copy.m_Rect = m_Rect;
            copy.m_Pivot = m_Pivot;
            copy.m_PixelsPerUnit = m_PixelsPerUnit;
            copy.m_Border = m_Border;
            copy.m_Packed = m_Packed;
            copy.name = name + "(Clone)";
            return copy;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        [SerializeField] private string m_Tag;
        [SerializeField] private Sprite[] m_Sprites = new Sprite[0];

        public string tag { get { return string.IsNullOrEmpty(m_Tag) ? name : m_Tag; } }

        // Returns a clone of the named sprite (named "<name>(Clone)", as Unity does), or null.
        public Sprite GetSprite(string name)
        {
            if (m_Sprites == null) return null;
            foreach (var s in m_Sprites)
            {
                if (s && s.name == name) return s.CloneSprite();
            }
            return null;
        }
    }

    public static class SpriteAtlasManager
    {
        // Raised when a sprite needs a late-bound atlas; the handler answers through the callback.
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
        public static event Action<SpriteAtlas> atlasRegistered;

        static SpriteAtlasManager()
        {
            EngineLoop.Resetting += () =>
            {
                atlasRequested = null;
                atlasRegistered = null;
            };
        }

        // Stand-in hook: asks the game's handlers for the atlas with this tag (what the engine does for a late-bound atlas).
        public static bool RequestAtlas(string tag, Action<SpriteAtlas> callback)
        {
            var handler = atlasRequested;
            if (handler == null) return false;
            handler(tag, atlas =>
            {
                if (atlas && atlasRegistered != null) atlasRegistered(atlas);
                if (callback != null) callback(atlas);
            });
            return true;
        }
    }
}
