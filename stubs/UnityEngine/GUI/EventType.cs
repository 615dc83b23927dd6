// Stand-in for UnityEngine.EventType (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    /// <summary>The kinds of pass the GUI stand-in runs; Used is what Event.Use leaves.</summary>
    public enum EventType
    {
        MouseDown,
        MouseUp,
        KeyDown,
        KeyUp,
        Repaint,
        Layout,
        Used
    }
}
