/*
 * Builds the main-menu scene that Scenes.Register ties to Scenes.Menu. One root object carries
 * MainMenu, a bare AudioSource and a Music child that loops, and the menu's fields are then filled
 * with buttons, toggles and art. The Sun light is made last, on its own object outside that root.
 */
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The main menu: MainMenu with its buttons, option toggles, skin and art, a click sound, its music
    /// as child 0, and a light whose shadows the Shadows option switches.
    /// </summary>
    public static class MenuScene
    {
        public static void Build()
        {
            GameObject root = Make.Object("MainMenu");
            MainMenu menu = root.AddComponent<MainMenu>();
            // This source gets no clip here; GetComponent<AudioSource> on the root finds it and
            // not the Music child's looping source.
            root.AddComponent<AudioSource>();
            // As the root's first child, Music is child 0; since it loops, isPlaying stays true
            // from Play until Stop.
            Make.Loop(Make.Object("Music", root.transform), "menu_music", 180f);

            // Scenes.Game is "Terminal", the name under which GameScene.Build is registered.
            menu.sceneIngame = Scenes.Game;
            menu.guiSkin = Skins.Menu();
            menu.logos = new[] { new MainMenu.LogoInfo { locaID = "en", texture = Make.Texture("logo", 512, 160) } };
            menu.offsetLogo = new Vector2(0f, 40f);
            menu.mainButtons = new[]
            {
                Button("NewGame", MainMenu.State.tutorActive),
                Button("Load", MainMenu.State.menuLoad),
                Button("Options", MainMenu.State.menuOptions),
                Button("Credits", MainMenu.State.menuCredits),
                Button("Exit", MainMenu.State.exit),
            };
            menu.offsetMainButtons = new Vector2(60f, 60f);
            menu.sndClick = Make.Clip("click", 0.1f);
            menu.texOverlay = Make.Texture("overlay", 4, 4);
            menu.texTutor = Make.Texture("tutor", 164, 164);
            menu.loadingPics = new[] { Make.Texture("loading_1", 512, 512), Make.Texture("loading_2", 512, 512) };
            // ScreenFX and Weather carry ToggleType.undef; only Shadows is tied to a type, the one
            // the Sun's shadows follow.
            menu.toggleOptions = new[]
            {
                Toggle("Menu.Shadows", "Shadows", MainMenu.ToggleType.shadows),
                Toggle("Menu.ScreenFX", "ScreenFX", MainMenu.ToggleType.undef),
                Toggle("Menu.Weather", "Weather", MainMenu.ToggleType.undef),
            };

            Make.Object("Sun").AddComponent<Light>().shadows = LightShadows.Soft;
        }

        private static MainMenu.ButtonInfo Button(string label, MainMenu.State state)
        {
            return new MainMenu.ButtonInfo { label = label, state = state };
        }

        /// <summary>On by default, as the game reads these keys with a default of 1.</summary>
        private static MainMenu.ToggleInfo Toggle(string locaId, string key, MainMenu.ToggleType type)
        {
            return new MainMenu.ToggleInfo { locaID = locaId, key = key, value = true, type = type };
        }
    }
}
