// Stand-in for UnityEngine.RectOffset (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        /// <summary>
        /// Unity's parameterless RectOffset constructor is public; here it is internal.
        /// </summary>
        internal RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }

        internal RectOffset Copy()
        {
            return new RectOffset(left, right, top, bottom);
        }
    }
}
