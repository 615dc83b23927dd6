using UnityEngine;

namespace Host
{
    /// <summary>The two scenes, registered under the names the game loads them by.</summary>
    public static class Scenes
    {
        /// <summary>The main menu: SaveGameManager goes back to it by this name.</summary>
        public const string Menu = SaveGameManager.SCENE_MAIN_MENU;
        /// <summary>The in-game scene: MainMenu.sceneIngame, which SaveGameManager.Load loads too.</summary>
        public const string Game = "Terminal";

        public static void Register()
        {
            EngineLoop.RegisterScene(Menu, MenuScene.Build);
            EngineLoop.RegisterScene(Game, () => new GameScene().Build());
        }
    }
}
