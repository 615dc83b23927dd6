// Stand-in for UnityEngine.RenderTexture (not Unity's code): written from the project's calls.
// Nothing is drawn into it: reading it back gives empty pixels (see Texture2D.ReadPixels).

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
    }
}
