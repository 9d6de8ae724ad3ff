// Stand-in helper for the image decoding behind UnityEngine.Texture2D.LoadImage/EncodeToPNG (Unity engine): PNG read/write, JPEG size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Reads and writes PNG images and reads a JPEG's size, with no outside image library.
    /// TryDecode checks the signature. Decode then walks the chunks, keeping the header fields,
    /// palette, transparency data and the joined IDAT bytes, and inflates those bytes with
    /// ZLibStream. DecodePass undoes each row's filter, either in one pass or in the seven Adam7
    /// passes, turns every sample into an 8-bit Color32, and writes rows so the bottom row comes
    /// first. Any exception gives false with zeroed outputs. Encode writes unfiltered RGBA rows,
    /// top row first, into IHDR, IDAT and IEND chunks, whose CRCs come from the table Crc32 builds
    /// on first use.
    /// </summary>
    internal static class PngCodec
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        // Pixels come back bottom row first, as Texture2D keeps them.
        public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            if (data.Length < 8) return false;
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != Signature[i]) return false;
            }
            try
            {
                return Decode(data, out width, out height, out pixels);
            }
            catch (Exception)
            {
                width = 0;
                height = 0;
                pixels = null;
                return false;
            }
        }

        private static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null;
            byte[] paletteAlpha = null;
            int[] transparentKey = null;
            var idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (length < 0 || start + length > data.Length) return false;
                switch (type)
                {
                    case "IHDR":
                        width = ReadInt(data, start);
                        height = ReadInt(data, start + 4);
                        bitDepth = data[start + 8];
                        colorType = data[start + 9];
                        interlace = data[start + 12];
                        break;
                    case "PLTE":
                        palette = new byte[length];
                        Array.Copy(data, start, palette, 0, length);
                        break;
                    case "tRNS":
                        if (colorType == 3)
                        {
                            paletteAlpha = new byte[length];
                            Array.Copy(data, start, paletteAlpha, 0, length);
                        }
                        else if (colorType == 0 && length >= 2)
                        {
                            transparentKey = new[] { (data[start] << 8) | data[start + 1] };
                        }
                        else if (colorType == 2 && length >= 6)
                        {
                            transparentKey = new[]
                            {
                                (data[start] << 8) | data[start + 1],
                                (data[start + 2] << 8) | data[start + 3],
                                (data[start + 4] << 8) | data[start + 5]
                            };
                        }
                        break;
                    case "IDAT":
                        idat.Write(data, start, length);
                        break;
                }
                pos = start + length + 4;
                if (type == "IEND") break;
            }
            if (width <= 0 || height <= 0) return false;

            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            if (colorType == 3 && palette == null) return false;

            byte[] raw;
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            using (var outStream = new MemoryStream())
            {
                z.CopyTo(outStream);
                raw = outStream.ToArray();
            }

            var result = new Color32[width * height];
            int bitsPerPixel = channels * bitDepth;
            int bytesPerPixel = Math.Max(1, bitsPerPixel / 8);
            int offset = 0;
            if (interlace == 0)
            {
                offset = DecodePass(raw, offset, width, height, bitsPerPixel, bytesPerPixel, colorType, bitDepth, palette, paletteAlpha, transparentKey,
                    result, width, height, 0, 0, 1, 1);
            }
            else
            {
                int[] startX = { 0, 4, 0, 2, 0, 1, 0 };
                int[] startY = { 0, 0, 4, 0, 2, 0, 1 };
                int[] stepX = { 8, 8, 4, 4, 2, 2, 1 };
                int[] stepY = { 8, 8, 8, 4, 4, 2, 2 };
                for (int p = 0; p < 7; p++)
                {
                    int pw = (width - startX[p] + stepX[p] - 1) / stepX[p];
                    int ph = (height - startY[p] + stepY[p] - 1) / stepY[p];
                    if (pw <= 0 || ph <= 0) continue;
                    offset = DecodePass(raw, offset, pw, ph, bitsPerPixel, bytesPerPixel, colorType, bitDepth, palette, paletteAlpha, transparentKey,
                        result, width, height, startX[p], startY[p], stepX[p], stepY[p]);
                }
            }
            pixels = result;
            return true;
        }

        private static int DecodePass(byte[] raw, int offset, int pw, int ph, int bitsPerPixel, int bytesPerPixel, int colorType, int bitDepth,
            byte[] palette, byte[] paletteAlpha, int[] transparentKey, Color32[] result, int width, int height, int x0, int y0, int dx, int dy)
        {
            int stride = (pw * bitsPerPixel + 7) / 8;
            var prev = new byte[stride];
            var cur = new byte[stride];
            for (int row = 0; row < ph; row++)
            {
                int filter = raw[offset++];
                Array.Copy(raw, offset, cur, 0, stride);
                offset += stride;
                Unfilter(filter, cur, prev, bytesPerPixel);
                int y = y0 + row * dy;
                int destRow = height - 1 - y;
                for (int col = 0; col < pw; col++)
                {
                    int x = x0 + col * dx;
                    result[destRow * width + x] = ReadPixel(cur, col, colorType, bitDepth, palette, paletteAlpha, transparentKey);
                }
                var t = prev;
                prev = cur;
                cur = t;
            }
            return offset;
        }

        private static void Unfilter(int filter, byte[] cur, byte[] prev, int bpp)
        {
            int n = cur.Length;
            switch (filter)
            {
                case 0:
                    break;
                case 1:
                    for (int i = bpp; i < n; i++) cur[i] = (byte)(cur[i] + cur[i - bpp]);
                    break;
                case 2:
                    for (int i = 0; i < n; i++) cur[i] = (byte)(cur[i] + prev[i]);
                    break;
                case 3:
                    for (int i = 0; i < n; i++)
                    {
                        int left = i >= bpp ? cur[i - bpp] : 0;
                        cur[i] = (byte)(cur[i] + ((left + prev[i]) >> 1));
                    }
                    break;
                case 4:
                    for (int i = 0; i < n; i++)
                    {
                        int a = i >= bpp ? cur[i - bpp] : 0;
                        int b = prev[i];
                        int c = i >= bpp ? prev[i - bpp] : 0;
                        int p = a + b - c;
                        int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        int pred = (pa <= pb && pa <= pc) ? a : (pb <= pc ? b : c);
                        cur[i] = (byte)(cur[i] + pred);
                    }
                    break;
                default:
                    throw new InvalidDataException("bad PNG filter " + filter);
            }
        }

        private static int Sample(byte[] row, int index, int bitDepth)
        {
            switch (bitDepth)
            {
                case 16:
                    return (row[index * 2] << 8) | row[index * 2 + 1];
                case 8:
                    return row[index];
                default:
                    int bitPos = index * bitDepth;
                    int b = row[bitPos >> 3];
                    int shift = 8 - bitDepth - (bitPos & 7);
                    return (b >> shift) & ((1 << bitDepth) - 1);
            }
        }

        private static byte To8(int v, int bitDepth)
        {
            switch (bitDepth)
            {
                case 16: return (byte)(v >> 8);
                case 8: return (byte)v;
                default: return (byte)(v * 255 / ((1 << bitDepth) - 1));
            }
        }

        private static Color32 ReadPixel(byte[] row, int col, int colorType, int bitDepth, byte[] palette, byte[] paletteAlpha, int[] key)
        {
            switch (colorType)
            {
                case 0:
                {
                    int v = Sample(row, col, bitDepth);
                    byte g = To8(v, bitDepth);
                    return new Color32(g, g, g, (byte)(key != null && key[0] == v ? 0 : 255));
                }
                case 2:
                {
                    int r = Sample(row, col * 3, bitDepth), g = Sample(row, col * 3 + 1, bitDepth), b = Sample(row, col * 3 + 2, bitDepth);
                    bool transparent = key != null && key.Length == 3 && key[0] == r && key[1] == g && key[2] == b;
                    return new Color32(To8(r, bitDepth), To8(g, bitDepth), To8(b, bitDepth), (byte)(transparent ? 0 : 255));
                }
                case 3:
                {
                    int i = Sample(row, col, bitDepth);
                    if (i * 3 + 2 >= palette.Length) return new Color32(0, 0, 0, 255);
                    byte a = paletteAlpha != null && i < paletteAlpha.Length ? paletteAlpha[i] : (byte)255;
                    return new Color32(palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], a);
                }
                case 4:
                {
                    byte g = To8(Sample(row, col * 2, bitDepth), bitDepth);
                    return new Color32(g, g, g, To8(Sample(row, col * 2 + 1, bitDepth), bitDepth));
                }
                default:
                    return new Color32(To8(Sample(row, col * 4, bitDepth), bitDepth), To8(Sample(row, col * 4 + 1, bitDepth), bitDepth),
                        To8(Sample(row, col * 4 + 2, bitDepth), bitDepth), To8(Sample(row, col * 4 + 3, bitDepth), bitDepth));
            }
        }

        // RGBA, 8 bits per channel; pixels are given bottom row first.
        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new byte[(width * 4 + 1) * height];
            int o = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    raw[o++] = c.a;
                }
            }
            byte[] compressed;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true))
                {
                    z.Write(raw, 0, raw.Length);
                }
                compressed = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(Signature, 0, Signature.Length);
                var ihdr = new byte[13];
                WriteInt(ihdr, 0, width);
                WriteInt(ihdr, 4, height);
                ihdr[8] = 8;
                ihdr[9] = 6;
                WriteChunk(png, "IHDR", ihdr);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        // Reads the size from a JPEG's start-of-frame marker.
        public static bool TryReadJpegSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
            int pos = 2;
            while (pos + 4 <= data.Length)
            {
                if (data[pos] != 0xFF) return false;
                int marker = data[pos + 1];
                if (marker == 0xFF) { pos++; continue; }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { pos += 2; continue; }
                int length = (data[pos + 2] << 8) | data[pos + 3];
                bool isSof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (isSof)
                {
                    if (pos + 9 > data.Length) return false;
                    height = (data[pos + 5] << 8) | data[pos + 6];
                    width = (data[pos + 7] << 8) | data[pos + 8];
                    return width > 0 && height > 0;
                }
                if (marker == 0xD9 || marker == 0xDA) return false;
                pos += 2 + length;
            }
            return false;
        }

        private static int ReadInt(byte[] d, int p)
        {
            return (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];
        }

        private static void WriteInt(byte[] d, int p, int v)
        {
            d[p] = (byte)(v >> 24);
            d[p + 1] = (byte)(v >> 16);
            d[p + 2] = (byte)(v >> 8);
            d[p + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            var header = new byte[8];
            WriteInt(header, 0, body.Length);
            var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            Array.Copy(typeBytes, 0, header, 4, 4);
            s.Write(header, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = Crc32(typeBytes, 0, 4, 0xFFFFFFFFu);
            crc = Crc32(body, 0, body.Length, crc) ^ 0xFFFFFFFFu;
            var crcBytes = new byte[4];
            WriteInt(crcBytes, 0, (int)crc);
            s.Write(crcBytes, 0, 4);
        }

        private static uint[] s_crcTable;

        internal static uint Crc32(byte[] data, int start, int count, uint crc)
        {
            if (s_crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_crcTable = table;
            }
            for (int i = start; i < start + count; i++) crc = s_crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
