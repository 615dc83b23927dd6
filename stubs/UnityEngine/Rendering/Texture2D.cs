// Stand-in for UnityEngine.Texture2D (not Unity's code): written from the project's calls.
// Keeps its pixels (rows from y = 0, x fastest); coordinates outside are clamped or repeated by wrapMode.
// Reads and writes them as PNG files through BigGustave, for Application.CaptureScreenshot and the saves' pictures.
using System;
using BigGustave;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private Color[] pixels;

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

        /// <summary>Takes the size and pixels of a PNG file; false, and the texture unchanged, for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(data);
            }
            catch (Exception)
            {
                return false;
            }
            width = png.Width;
            height = png.Height;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Pixel pixel = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color(pixel.R / 255f, pixel.G / 255f, pixel.B / 255f, pixel.A / 255f);
                }
            }
            return true;
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA); Unity's is public, here only the capture uses it.</summary>
        internal byte[] EncodeToPNG()
        {
            PngBuilder png = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color color = pixels[y * width + x];
                    png.SetPixel(new Pixel(Byte(color.r), Byte(color.g), Byte(color.b), Byte(color.a), false), x, height - 1 - y);
                }
            }
            return png.Save();
        }

        private static byte Byte(float channel)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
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
