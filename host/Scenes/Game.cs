using System.Collections.Generic;
using GUIEx;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The in-game scene. This part holds the core: Main with its welcome screen and skin, the game
    /// config, the HUD (HUDHelper, MainUI with Notifier and QuestLog, ContainerUI), the tutorial and
    /// the no-parking folder. Each area adds its part in its own file (Game.&lt;Area&gt;.cs); all of it is
    /// made before any Awake runs, so Main finds everything.
    /// </summary>
    public sealed partial class GameScene
    {
        private TaskManager taskManager;
        /// <summary>The Skydome's sun, which the weather, the water and the street lights follow.</summary>
        private Light sun;
        /// <summary>Main.storageList, filled by the storages part.</summary>
        private readonly List<Storage> storages = new List<Storage>();
        /// <summary>Main.nonParkingAreaFolder: parents of the NonParkingArea triggers.</summary>
        private Transform noParking;

        public void Build()
        {
            GameObject root = Make.Object("Main");
            Main main = root.AddComponent<Main>();
            main.skin = Skins.Game();
            noParking = Make.Object("NoParking").transform;
            main.nonParkingAreaFolder = noParking;

            WelcomeScreen welcome = root.AddComponent<WelcomeScreen>();
            welcome.titleId = "Text.Welcome";
            welcome.locaId = "Text.WelcomeText";
            welcome.image = Make.Texture("welcome", 512, 384);

            BuildConfig();
            BuildHUD();
            BuildSky();
            BuildContracts();
            BuildTutorial();
            BuildStorages();
            BuildVehicles();
            BuildTraffic();
            BuildPurchases();
            BuildExtras();

            main.storageList = storages.ToArray();
        }

        private static void BuildConfig()
        {
            GameConfig config = Make.Object("GameConfig").AddComponent<GameConfig>();
            config.contractPayment = new GameConfig.ContractPayment();
            config.difficultyChange = new GameConfig.DifficultyChange();
            config.countdownSettings = new GameConfig.CountdownSettings[0];
            // PlayerPrefs "Difficulty" (default 1) indexes these.
            config.difficultySettings = new[]
            {
                new GameConfig.DifficultySettings { name = "Easy", moneyScale = 1.2f },
                new GameConfig.DifficultySettings { name = "Normal" },
                new GameConfig.DifficultySettings { name = "Hard", moneyScale = 0.8f },
            };
        }

        private static void BuildHUD()
        {
            Make.Object("HUDHelper").AddComponent<HUDHelper>();

            GameObject hud = Make.Object("MainUI");
            MainUI ui = hud.AddComponent<MainUI>();
            ui.styleDate = Box(200f, 40f);
            ui.styleCash = Box(200f, 40f);
            ui.buttonNextDay = new UIButton("HUD.NextDay") { tooltipId = "Tooltip.NextDay" };
            ui.buttonContracts = new UIButton("HUD.Contracts") { tooltipId = "Tooltip.Contracts" };
            ui.buttonMenu = new UIButton("HUD.Menu") { tooltipId = "Tooltip.Menu" };
            ui.rolloutVehicles = new RolloutMenu { locaId = "HUD.Vehicles", maxScreenHeight = 0.5f };
            ui.rolloutBuildings = new RolloutMenu { locaId = "HUD.Buildings", maxScreenHeight = 0.5f };

            Notifier notifier = hud.AddComponent<Notifier>();
            notifier.styleNotifications = new GUIStyle { padding = new RectOffset(6, 6, 4, 4), imagePosition = ImagePosition.ImageLeft };
            notifier.DefaultIcon = Make.Texture("icon_message", 32, 32);
            notifier.OkIcon = Make.Texture("icon_ok", 32, 32);
            notifier.WarningIcon = Make.Texture("icon_warning", 32, 32);
            notifier.CriticalIcon = Make.Texture("icon_critical", 32, 32);
            notifier.Tutor = Make.Texture("icon_tutor", 32, 32);
            notifier.notifySound = Make.Clip("notify", 0.5f);

            QuestLog quests = hud.AddComponent<QuestLog>();
            quests.styleTask = new GUIStyle { padding = new RectOffset(4, 4, 2, 2) };

            Make.Object("ContainerUI").AddComponent<ContainerUI>();
        }

        /// <summary>The tutorial on its own object (a loaded game without it destroys that), with the mentor's
        /// portrait, and its first contract on the TaskManager: two containers by truck today, leaving tomorrow.</summary>
        private void BuildTutorial()
        {
            CustomContract first = taskManager.gameObject.AddComponent<CustomContract>();
            first.storageType = Storage.Type.TruckStop;
            first.numContainer = 2;
            first.departureAtDay = 1;

            GameObject root = Make.Object("Tutorial");
            Tutorial tutorial = root.AddComponent<Tutorial>();
            GameObject portrait = Make.Object("Mentor", root.transform);
            Animation animation = portrait.AddComponent<Animation>();
            animation.clipNames.AddRange(new[] { "talk_01", "idle_01", "idle_02", "idle_03" });
            tutorial.mentor = portrait.AddComponent<Mentor>();
            tutorial.mentor.mentorTexture = Make.Texture("mentor", 128, 128);
            tutorial.mentor.mentorAnimation = animation;
        }

        private static GUIStyle Box(float width, float height)
        {
            return new GUIStyle { fixedWidth = width, fixedHeight = height, alignment = TextAnchor.MiddleCenter, padding = new RectOffset(4, 4, 4, 4) };
        }
    }
}
