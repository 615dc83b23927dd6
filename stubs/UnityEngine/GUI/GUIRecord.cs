// Stand-in API of the GUI stand-in (not Unity's code): one control drawn in a Repaint pass.
namespace UnityEngine
{
    /// <summary>
    /// A control as GUIRecorder saw it: Kind (Button, Toggle, Label, Box, Texture, Window, Group, Slider), its
    /// visible Rect in screen pixels (origin top left), Text, Image (texture name; for a control without text or
    /// image, its style's background), Tooltip, State ("on"/"off" for toggles, the value for sliders), whether
    /// GUI.enabled was set, and GUI.color.
    /// </summary>
    public sealed class GUIRecord
    {
        public string Kind;
        public Rect Rect;
        public string Text;
        public string Image;
        public string Tooltip;
        public string State;
        public bool Enabled;
        public Color Color;

        /// <summary>The centre of Rect: where a test moves the mouse to click the control.</summary>
        public Vector2 Center
        {
            get { return new Vector2(Rect.x + 0.5f * Rect.width, Rect.y + 0.5f * Rect.height); }
        }
    }
}
