// Stand-in for UnityEngine.RenderTexture (not Unity's code): written from the project's calls.
// Nothing is drawn into it: reading it back gives empty pixels (see Texture2D.ReadPixels) unless a test has put in
// what a render would have drawn.

namespace UnityEngine
{
    public sealed class RenderTexture : Texture
    {
        /// <summary>Stand-in API for the host (Unity's constructor); the depth buffer is not kept.</summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        /// <summary>Stand-in API for tests: what a render drew (rows from y = 0, x fastest); null reads as empty.</summary>
        public Color[] pixels;
    }
}
