// Stand-in for UnityEngine.ImagePosition (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    /// <summary>Where a style puts the image beside the text; CalcSize puts it left of the text.</summary>
    public enum ImagePosition
    {
        ImageLeft
    }
}
