// Stand-in for UnityEngine.AddComponentMenu (not Unity's code): written from the project's calls.
using System;

namespace UnityEngine
{
    /// <summary>Editor menu entry of a component; no effect in the stand-in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
