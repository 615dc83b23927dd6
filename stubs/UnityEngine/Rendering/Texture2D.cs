// Stand-in for UnityEngine.Texture2D (not Unity's code): written from the project's calls.
// Keeps its pixels (rows from y = 0, x fastest); coordinates outside are clamped or repeated by wrapMode.
using System;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private readonly Color[] pixels;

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
