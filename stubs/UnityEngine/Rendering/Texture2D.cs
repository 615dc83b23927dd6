// Stand-in for UnityEngine.Texture2D (not Unity's code): written from the project's calls.
// Keeps its pixels (rows from y = 0, x fastest); coordinates outside are clamped or repeated by wrapMode.
// Reads and writes them as PNG files (8-bit RGBA), for Application.CaptureScreenshot and the saves' pictures.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private Color[] pixels;

        private static readonly byte[] pngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>All pixels start as (0, 0, 0, 0).</summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        /// <summary>The pixels are kept as set; there is no graphics copy to update.</summary>
        public void Apply()
        {
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Index(x, y)];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[Index(x, y)] = color;
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        /// <summary>
        /// Copies the source rect of the active render target to (destX, destY). Nothing is drawn in the stand-in,
        /// so the copied pixels are (0, 0, 0, 0) unless a test gave the target its pixels.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture target = RenderTexture.active;
            Color[] drawn = target != null ? target.pixels : null;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    if (destX + x < width && destY + y < height)
                    {
                        int from = ((int)source.y + y) * (target != null ? target.width : 0) + (int)source.x + x;
                        pixels[Index(destX + x, destY + y)] = drawn != null && from < drawn.Length ? drawn[from] : new Color(0f, 0f, 0f, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the size and pixels of a PNG (8-bit RGBA, not interlaced); false, and the texture unchanged,
        /// for any other data.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(pngSignature))
            {
                return false;
            }
            int pngWidth = 0, pngHeight = 0;
            MemoryStream compressed = new MemoryStream();
            for (int at = 8, length; at + 12 <= data.Length; at += length + 12)
            {
                length = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(at));
                string type = Encoding.ASCII.GetString(data, at + 4, 4);
                if (type == "IHDR")
                {
                    pngWidth = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(at + 8));
                    pngHeight = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(at + 12));
                    if (data[at + 16] != 8 || data[at + 17] != 6 || data[at + 20] != 0)
                    {
                        return false;
                    }
                }
                else if (type == "IDAT")
                {
                    compressed.Write(data, at + 8, length);
                }
            }

            // Each row: its filter type, then its bytes; the rows run from the top of the picture.
            int stride = pngWidth * 4;
            byte[] rows = new byte[pngHeight * (stride + 1)];
            compressed.Position = 0;
            try
            {
                using (ZLibStream inflater = new ZLibStream(compressed, CompressionMode.Decompress))
                {
                    inflater.ReadExactly(rows);
                }
            }
            catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException)
            {
                return false;
            }
            for (int row = 0; row < pngHeight; row++)
            {
                int start = row * (stride + 1) + 1;
                byte filter = rows[start - 1];
                if (filter > 4)
                {
                    return false;
                }
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= 4 ? rows[start + i - 4] : 0;
                    int up = row > 0 ? rows[start + i - stride - 1] : 0;
                    int upLeft = row > 0 && i >= 4 ? rows[start + i - stride - 5] : 0;
                    rows[start + i] += (byte)(filter switch { 1 => left, 2 => up, 3 => (left + up) / 2, 4 => Paeth(left, up, upLeft), _ => 0 });
                }
            }

            width = pngWidth;
            height = pngHeight;
            pixels = new Color[pngWidth * pngHeight];
            for (int y = 0; y < pngHeight; y++)
            {
                for (int x = 0; x < pngWidth; x++)
                {
                    int at = (pngHeight - 1 - y) * (stride + 1) + 1 + x * 4;
                    pixels[y * pngWidth + x] = new Color(rows[at] / 255f, rows[at + 1] / 255f, rows[at + 2] / 255f, rows[at + 3] / 255f);
                }
            }
            return true;
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA, rows unfiltered); Unity's is public, here only the capture uses it.</summary>
        internal byte[] EncodeToPNG()
        {
            int stride = width * 4;
            byte[] rows = new byte[height * (stride + 1)];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color color = pixels[y * width + x];
                    int at = (height - 1 - y) * (stride + 1) + 1 + x * 4;
                    rows[at] = (byte)Mathf.RoundToInt(Mathf.Clamp01(color.r) * 255f);
                    rows[at + 1] = (byte)Mathf.RoundToInt(Mathf.Clamp01(color.g) * 255f);
                    rows[at + 2] = (byte)Mathf.RoundToInt(Mathf.Clamp01(color.b) * 255f);
                    rows[at + 3] = (byte)Mathf.RoundToInt(Mathf.Clamp01(color.a) * 255f);
                }
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream deflater = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                deflater.Write(rows);
            }

            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            MemoryStream png = new MemoryStream();
            png.Write(pngSignature);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Of left, up and upLeft, the one nearest to left + up - upLeft (ties in that order).</summary>
        private static int Paeth(int left, int up, int upLeft)
        {
            int toLeft = Math.Abs(up - upLeft), toUp = Math.Abs(left - upLeft), toUpLeft = Math.Abs(left + up - 2 * upLeft);
            return toLeft <= toUp && toLeft <= toUpLeft ? left : toUp <= toUpLeft ? up : upLeft;
        }

        /// <summary>Length, type, data and the CRC-32 of type and data.</summary>
        private static void WriteChunk(MemoryStream png, string type, byte[] data)
        {
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            byte[] number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(typeAndData);
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }

        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, width - 1);
                y = Mathf.Clamp(y, 0, height - 1);
            }
            else
            {
                x = (x % width + width) % width;
                y = (y % height + height) % height;
            }
            return y * width + x;
        }
    }
}
