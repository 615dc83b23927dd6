// Stand-in for UnityEngine.GUIStyleState (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    [System.Serializable]
    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }
}
