// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Graphics.CopyTexture (Unity engine): pixels kept in memory, PNG read/write, no GPU.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;
        [SerializeField] internal TextureWrapMode m_WrapMode;

        public virtual int width { get { return m_Width; } set { throw new NotSupportedException("Texture.width can not be set on this texture type."); } }
        public virtual int height { get { return m_Height; } set { throw new NotSupportedException("Texture.height can not be set on this texture type."); } }
        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
    }

    public class Texture2D : Texture
    {
        // Row 0 is the bottom row, as in Unity's GetPixels.
        private Color32[] m_Pixels;

        // Blank placeholder (missing art): a small clear texture.
        public Texture2D() : this(4, 4) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
            : this(width, height, textureFormat, mipChain, false) { }

        /// <summary>
        /// textureFormat, mipChain and linear are ignored, so every texture keeps uncompressed
        /// Color32 pixels with no mip levels; in Unity these arguments choose the storage format
        /// and the mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative.");
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
        }

        private Color32[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color32[m_Width * m_Height];
                return m_Pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
            x = Wrap(x, m_Width);
            y = Wrap(y, m_Height);
            return Pixels[y * m_Width + x];
        }

        private int Wrap(int v, int size)
        {
            if (m_WrapMode == TextureWrapMode.Repeat)
            {
                v %= size;
                return v < 0 ? v + size : v;
            }
            return v < 0 ? 0 : (v >= size ? size - 1 : v);
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var src = Pixels;
            var result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    result[row * blockWidth + col] = src[(y + row) * m_Width + x + col];
                }
            }
            return result;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            var dst = Pixels;
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    dst[(y + row) * m_Width + x + col] = colors[row * blockWidth + col];
                }
            }
        }

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + "," + y + "," + w + "," + h + ") for a " + m_Width + "x" + m_Height + " texture");
            }
        }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
            return true;
        }

        // Decodes PNG (all colour types) fully; of a JPEG only the size is read, its pixels stay blank.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// markNonReadable is ignored, so the pixels stay readable afterwards, whereas in Unity
        /// passing true drops the CPU copy and later GetPixels calls fail.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            int w, h;
            Color32[] pixels;
            if (PngCodec.TryDecode(data, out w, out h, out pixels))
            {
                m_Width = w;
                m_Height = h;
                m_Pixels = pixels;
                return true;
            }
            if (PngCodec.TryReadJpegSize(data, out w, out h))
            {
                m_Width = w;
                m_Height = h;
                m_Pixels = new Color32[w * h];
                return true;
            }
            return false;
        }

        public byte[] EncodeToPNG()
        {
            return PngCodec.Encode(m_Width, m_Height, Pixels);
        }

        internal Color32[] RawPixels { get { return Pixels; } }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// depth is ignored and no pixel storage is made, and Create and Release below do nothing,
        /// so a RenderTexture here never holds an image, unlike Unity's GPU-backed one.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public override int width { get { return m_Width; } set { m_Width = value; } }
        public override int height { get { return m_Height; } set { m_Height = value; } }
        public bool Create() { return true; }
        public void Release() { }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return GetTemporary(width, height, 0);
        }

        /// <summary>
        /// This always builds a new RenderTexture, whereas Unity reuses a released temporary of a
        /// matching size from its pool when it can.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            var rt = new RenderTexture(width, height, depthBuffer);
            rt.name = "TempBuffer " + width + "x" + height;
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (ReferenceEquals(temp, null)) return;
            temp.Release();
        }
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight,
            Texture dst, int dstElement, int dstMip, int dstX, int dstY)
        {
            var s = src as Texture2D;
            var d = dst as Texture2D;
            // This copies only between two Texture2D objects and returns silently otherwise, and
            // it ignores the element and mip arguments; Unity also copies render textures and
            // honours the element and mip indices.
            if (s == null || d == null) return;
            if (srcX < 0 || srcY < 0 || srcX + srcWidth > s.width || srcY + srcHeight > s.height ||
                dstX < 0 || dstY < 0 || dstX + srcWidth > d.width || dstY + srcHeight > d.height)
            {
                throw new ArgumentException("Graphics.CopyTexture called with region out of bounds");
            }
            var sp = s.RawPixels;
            var dp = d.RawPixels;
            for (int row = 0; row < srcHeight; row++)
            {
                Array.Copy(sp, (srcY + row) * s.width + srcX, dp, (dstY + row) * d.width + dstX, srcWidth);
            }
        }
    }
}
