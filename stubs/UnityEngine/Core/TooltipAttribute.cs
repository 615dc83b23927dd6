// Stand-in for UnityEngine.TooltipAttribute (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    /// <summary>Editor tooltip of a field.</summary>
    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
