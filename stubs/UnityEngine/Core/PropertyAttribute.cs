// Stand-in for UnityEngine.PropertyAttribute (not Unity's code): written from the project's calls.
using System;

namespace UnityEngine
{
    /// <summary>Base of the editor hints on fields.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
