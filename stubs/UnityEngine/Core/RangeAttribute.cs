// Stand-in for UnityEngine.RangeAttribute (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    /// <summary>Editor slider range of a field; the field itself is not clamped.</summary>
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
