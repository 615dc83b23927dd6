// Stand-in for UnityEngine.Event (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    /// <summary>
    /// The event of the current OnGUI pass. Outside OnGUI, <c>current</c> is the last input event queued for
    /// this frame's GUI (null if none), so code in Update can use it up before the GUI sees it.
    /// </summary>
    public sealed class Event
    {
        private static Event current_;
        /// <summary>The mouse when the event was made, in script coordinates (pixels, origin top left).</summary>
        internal Vector2 screenPosition;

        internal Event(EventType type, int button, Vector2 screenPosition)
        {
            this.type = type;
            this.button = button;
            this.screenPosition = screenPosition;
        }

        public static Event current
        {
            get
            {
                if (GUIFrame.InPass)
                {
                    return current_;
                }
                return Input.events.Count > 0 ? Input.events[Input.events.Count - 1] : null;
            }
            set { current_ = value; }
        }

        public EventType type { get; set; }
        public int button { get; set; }

        /// <summary>The mouse in the current GUI coordinates (through groups, windows and GUI.matrix).</summary>
        public Vector2 mousePosition
        {
            get { return GUIFrame.ToLocal(screenPosition); }
        }

        public void Use()
        {
            type = EventType.Used;
        }
    }
}
