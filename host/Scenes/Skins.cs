/*
 * Builds the menu and in-game GUISkins in code, giving each style its name, fixed size, spacing
 * and, for icons, a generated background texture. Menu() changes the skin's built-in button style
 * directly and adds named styles for popups, save slots and options, while Game() adds only
 * underscore-prefixed named styles. Both call Add, which creates the style, registers it on the
 * skin and returns it so that the caller can set margin, border or padding in the same statement.
 * Each method returns a new skin on every call, so styles are not shared between calls.
 */
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The GUISkins with every style name the code looks up. Only sizes count in the stand-in: fixed
    /// sizes, margins, paddings and borders for a 1280x720 layout; icons get blank named textures.
    /// </summary>
    public static class Skins
    {
        /// <summary>MainMenu.guiSkin: the menu column, the popups, the credits and the options.</summary>
        public static GUISkin Menu()
        {
            GUISkin skin = new GUISkin();
            // The built-in button style is already part of every skin, so it is sized in place
            // instead of being added by name; its 10-pixel bottom margin spaces the menu column.
            skin.button.fixedWidth = 220f;
            skin.button.fixedHeight = 44f;
            skin.button.margin = new RectOffset(4, 4, 4, 10);
            // The disabled style has the same 220x44 size as the default button, so swapping one
            // for the other leaves the column layout unchanged.
            Add(skin, "button_disabled", 220f, 44f);
            Add(skin, "credits_section", 0f, 28f);
            Add(skin, "credits_entry", 0f, 24f);
            // A width of 0 in the credits styles above means only their height is fixed; the
            // popup's 60-pixel top border is thicker than its other sides.
            Add(skin, "popup", 640f, 520f).border = new RectOffset(20, 20, 60, 20);
            Add(skin, "popup_button", 160f, 40f).margin = new RectOffset(10, 10, 10, 10);
            Add(skin, "frame_savegame_entry", 180f, 180f).margin = new RectOffset(15, 10, 10, 10);
            // The selected and plain save-slot frames have the same size and margin, so selecting
            // an entry does not move the grid.
            Add(skin, "frame_savegame_entry_selected", 180f, 180f).margin = new RectOffset(15, 10, 10, 10);
            Add(skin, "savegame_slider_bg", 16f, 380f).margin = new RectOffset(0, 10, 60, 0);
            Add(skin, "savegame_slider_thumb", 16f, 40f);
            Add(skin, "popup_confirm", 560f, 280f).border = new RectOffset(20, 20, 50, 20);
            Add(skin, "confirm_question", 280f, 120f).margin = new RectOffset(20, 10, 20, 10);
            Add(skin, "loading", 300f, 40f);
            Add(skin, "options_slider_bg", 240f, 20f).margin = new RectOffset(0, 20, 22, 30);
            Add(skin, "options_slider_thumb", 16f, 20f);
            Add(skin, "options_label", 240f, 20f).margin = new RectOffset(0, 20, 0, 0);
            // This style needs two further settings, so it is held in a variable rather than set
            // in a single chained statement.
            GUIStyle value = Add(skin, "options_value", 240f, 20f);
            value.margin = new RectOffset(0, 20, 0, 0);
            value.alignment = TextAnchor.UpperRight;
            return skin;
        }

        /// <summary>Main.skin: the HUD, the windows, the rollouts, the tables and the tooltips.</summary>
        public static GUISkin Game()
        {
            GUISkin skin = new GUISkin();
            // Styles given no size keep 0 width and 0 height, so they are sized by their content,
            // and only their padding is set.
            Add(skin, "_tooltip").padding = new RectOffset(4, 4, 2, 2);
            Add(skin, "_wnd_title").padding = new RectOffset(2, 2, 2, 2);
            // The texture name can differ from the style name, as here, where "_btn_close" uses
            // the image "btn_close".
            Add(skin, "_btn_close", 20f, 20f, "btn_close");
            Add(skin, "_label_storage").padding = new RectOffset(4, 4, 4, 4);
            Add(skin, "_focus", 24f, 24f, "btn_focus");
            Add(skin, "_reset", 24f, 24f, "btn_reset");
            Add(skin, "_icon_Ok", 20f, 20f, "icon_ok");
            Add(skin, "_rollout_header").padding = new RectOffset(8, 8, 6, 6);
            Add(skin, "_btn_rollout", 20f, 20f, "btn_rollout");
            Add(skin, "_wnd_rollout").padding = new RectOffset(4, 4, 4, 4);
            Add(skin, "_item_rollout").padding = new RectOffset(2, 2, 2, 2);
            Add(skin, "_description").padding = new RectOffset(4, 4, 4, 4);
            Add(skin, "_expansion_storage", 64f, 64f, "expansion_storage");
            Add(skin, "_expansion_parking", 64f, 64f, "expansion_parking");
            Add(skin, "_purchase_bg").padding = new RectOffset(8, 8, 8, 8);
            // The right padding of 16 is wider than the left padding of 4.
            Add(skin, "_table_header").padding = new RectOffset(4, 16, 2, 2);
            Add(skin, "_table_sort", 12f, 12f, "table_sort");
            Add(skin, "_table_nosort", 12f, 12f, "table_nosort");
            Add(skin, "_table_row");
            Add(skin, "_table_cell").padding = new RectOffset(4, 4, 2, 2);
            Add(skin, "_foldout", 16f, 16f, "btn_foldout");
            Add(skin, "_btn_remove", 16f, 16f, "btn_remove");
            Add(skin, "_label_small").padding = new RectOffset(2, 2, 1, 1);
            Add(skin, "_stars_bg", 80f, 16f, "stars_bg");
            Add(skin, "_stars_fg", 80f, 16f, "stars_fg");
            Add(skin, "_detail_container").padding = new RectOffset(2, 2, 2, 2);
            Add(skin, "_task_detail").padding = new RectOffset(4, 4, 4, 4);
            Add(skin, "_arrow_start", 16f, 16f, "arrow_start").margin = new RectOffset(2, 2, 2, 2);
            Add(skin, "_arrow_end", 16f, 16f, "arrow_end").margin = new RectOffset(2, 2, 2, 2);
            return skin;
        }

        /// <summary>A style with a fixed size (0: sized by its content) and a blank background named image.</summary>
        public static GUIStyle Add(GUISkin skin, string name, float width = 0f, float height = 0f, string image = null)
        {
            GUIStyle style = new GUIStyle();
            style.fixedWidth = width;
            style.fixedHeight = height;
            if (image != null)
            {
                // The texture takes the style's fixed size with the fraction dropped by the int
                // cast, so the 64x64 expansion icons get a 64x64 texture. When image is null, the
                // style's normal state keeps its default background.
                style.normal.background = Make.Texture(image, (int)width, (int)height);
            }
            skin.AddStyle(name, style);
            // The style is returned after registration, so changes the caller makes through this
            // reference apply to the registered style.
            return style;
        }
    }
}
