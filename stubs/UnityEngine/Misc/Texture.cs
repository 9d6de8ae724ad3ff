// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Graphics.CopyTexture (Unity engine): pixels kept in memory, PNG read/write, no GPU.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        RGBAHalf = 17,
        RGBAFloat = 20,
        ETC_RGB4 = 34,
        ETC2_RGBA8 = 47,
        ASTC_4x4 = 48,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;
        [SerializeField] internal TextureWrapMode m_WrapMode;
        [SerializeField] internal FilterMode m_FilterMode = FilterMode.Bilinear;

        public virtual int width { get { return m_Width; } set { throw new NotSupportedException("Texture.width can not be set on this texture type."); } }
        public virtual int height { get { return m_Height; } set { throw new NotSupportedException("Texture.height can not be set on this texture type."); } }
        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
        public int anisoLevel { get; set; }
        public Vector2 texelSize { get { return new Vector2(m_Width > 0 ? 1f / m_Width : 0f, m_Height > 0 ? 1f / m_Height : 0f); } }
    }

    public class Texture2D : Texture
    {
        // Row 0 is the bottom row, as in Unity's GetPixels.
        private Color32[] m_Pixels;
        [SerializeField] internal TextureFormat m_Format = TextureFormat.RGBA32;
        [SerializeField] internal bool m_MipChain;

        // Blank placeholder (missing art): a small clear texture.
        public Texture2D() : this(4, 4) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
            : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative.");
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_MipChain = mipChain;
            m_Pixels = new Color32[width * height];
        }

        public TextureFormat format { get { return m_Format; } }
        public int mipmapCount { get { return m_MipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(m_Width, m_Height)), 2)) : 1; } }
        public bool isReadable { get { return true; } }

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

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Pixels[y * m_Width + x] = color;
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }

        public Color[] GetPixels(int miplevel) { return GetPixels(); }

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

        public Color32[] GetPixels32()
        {
            return (Color32[])Pixels.Clone();
        }

        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }

        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }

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

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            if (colors.Length < m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, Pixels, m_Width * m_Height);
        }

        public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + "," + y + "," + w + "," + h + ") for a " + m_Width + "x" + m_Height + " texture");
            }
        }

        // Pixels live in memory only, so there is nothing to upload.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
            return true;
        }

        public bool Reinitialize(int width, int height) { return Resize(width, height); }

        // Decodes PNG (all colour types) fully; of a JPEG only the size is read, its pixels stay blank.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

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
                m_Format = TextureFormat.RGBA32;
                return true;
            }
            if (PngCodec.TryReadJpegSize(data, out w, out h))
            {
                m_Width = w;
                m_Height = h;
                m_Pixels = new Color32[w * h];
                m_Format = TextureFormat.RGB24;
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
        private static RenderTexture s_active;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
            this.format = format;
        }

        public override int width { get { return m_Width; } set { m_Width = value; } }
        public override int height { get { return m_Height; } set { m_Height = value; } }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool IsCreated() { return m_Created; }
        private bool m_Created;
        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }

        public static RenderTexture active { get { return s_active; } set { s_active = value; } }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return GetTemporary(width, height, 0);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            var rt = new RenderTexture(width, height, depthBuffer);
            rt.name = "TempBuffer " + width + "x" + height;
            rt.Create();
            return rt;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            var rt = GetTemporary(width, height, depthBuffer);
            rt.format = format;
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
        public static void CopyTexture(Texture src, Texture dst)
        {
            var s = src as Texture2D;
            var d = dst as Texture2D;
            if (s == null || d == null) return;
            if (s.width != d.width || s.height != d.height) throw new ArgumentException("Graphics.CopyTexture called with mismatching texture sizes");
            d.SetPixels32(s.GetPixels32());
        }

        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight,
            Texture dst, int dstElement, int dstMip, int dstX, int dstY)
        {
            var s = src as Texture2D;
            var d = dst as Texture2D;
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
