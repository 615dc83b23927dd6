// Stand-in for UnityEngine.HideInInspector (not Unity's code): written from the project's calls.
using System;

namespace UnityEngine
{
    /// <summary>Hides a field in the editor; the field is still copied by Instantiate.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
