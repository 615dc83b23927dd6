using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GUIEx;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's steps that the game's tests share: the program started through the host's scenes, a new
/// game begun, clicks on what the GUI drew, waits. The loop, the loca manager and the data folder are
/// process-wide: one test at a time.
/// </summary>
public static class Play {
    /// <summary>The data folder: PlayerPrefs and save games.</summary>
    public static string Folder { get; private set; }

    /// <summary>Every line logged since Start: "type: condition".</summary>
    public static readonly List<string> Log = new List<string>();

    /// <summary>The logged lines other than plain Debug.Log ones: errors, exceptions, warnings.</summary>
    public static List<string> Failures {
        get { return Log.Where(line => !line.StartsWith(LogType.Log + ": ")).ToList(); }
    }

    /// <summary>The program started in a new data folder with these PlayerPrefs: the main menu shown.</summary>
    public static void Start(params (string key, int value)[] prefs) {
        NewFolder();
        Restart(prefs);
    }

    /// <summary>The program started again in the same data folder: the main menu shown; the log goes on.</summary>
    public static void Restart(params (string key, int value)[] prefs) {
        Boot(prefs);
        EngineLoop.LoadScene(Scenes.Menu);
        RunUntil(() => Shown("New game"));
    }

    /// <summary>The program started in a new data folder straight in the in-game scene, the tutorial off
    /// as No to its question does; setup changes the scene before its Start; the welcome window closed.</summary>
    public static void StartInGame(Action setup = null) {
        NewFolder();
        Boot();
        SaveGameManager saves = new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
        UnityEngine.Object.DontDestroyOnLoad(saves.gameObject);
        saves.DisableTutorial = true;
        EngineLoop.LoadScene(Scenes.Game);
        setup?.Invoke();
        CloseWelcome();
    }

    /// <summary>The program started in a new data folder in a scene that build makes.</summary>
    public static void StartScene(Action build) {
        NewFolder();
        Boot();
        EngineLoop.RegisterScene("Test", build);
        EngineLoop.LoadScene("Test");
    }

    /// <summary>The loop reset and the data folder removed.</summary>
    public static void End() {
        EngineLoop.Reset();
        if (Folder != null && Directory.Exists(Folder)) Directory.Delete(Folder, true);
    }

    static void NewFolder() {
        End();
        Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Folder);
        Log.Clear();
    }

    /// <summary>The loop reset, the game's loca table loaded again (other tests load theirs into the shared
    /// manager), the log captured, the scenes registered, the PlayerPrefs set.</summary>
    static void Boot(params (string key, int value)[] prefs) {
        GarvoMex.ILocaManager.Instance().Load(Path.Combine(AppContext.BaseDirectory, "Resources", "loca", "texts_en.xml"));
        EngineLoop.Reset();
        EngineLoop.Log += (condition, stackTrace, type) => Log.Add(type + ": " + condition);
        foreach ((string key, int value) in prefs) PlayerPrefs.SetInt(key, value);
        Scenes.Register();
    }

    /// <summary>New Game from the main menu, the tutorial off as No to its question does (on with tutorial,
    /// as on a first start); setup changes the scene before its Start; the welcome window closed.</summary>
    public static IGameInterface NewGame(Action setup = null, bool tutorial = false) {
        Click(Button("New game"));
        RunUntil(() => Find<Main>() != null || Shown("No"));
        if (Find<Main>() == null) {
            Click(Button(tutorial ? "Yes" : "No"));
            RunUntil(() => Find<Main>() != null);
        }
        SaveGameManager.Instance.DisableTutorial = !tutorial;    // No: the tutorial's contract closes the market
        setup?.Invoke();
        CloseWelcome();
        return Find<Main>();
    }

    public static void CloseWelcome() {
        RunUntil(() => Drawn(c => c.Kind == "Window" && c.Text == "Welcome"));
        Click(c => c.Image == "btn_close");
    }

    /// <summary>Next day: the finance window's labels; then the window closed and the sky run to sunrise.</summary>
    public static List<string> NextDay() {
        IGameInterface game = Find<Main>();
        uint day = game.Day;
        Click(Button("Next day"));
        RunUntil(() => Drawn(c => c.Kind == "Window" && c.Text == "Finance"));
        List<string> labels = GUIRecorder.Controls.Where(c => c.Kind == "Label").Select(c => c.Text).ToList();
        Click(c => c.Image == "btn_close");
        RunUntil(() => game.Day == day + 1);
        EngineLoop.Step();
        return labels;
    }

    /// <summary>The accept toggles of the freight market's rows, top down.</summary>
    public static IEnumerable<GUIRecord> Offers() {
        return GUIRecorder.Controls.Where(c => c.Kind == "Toggle" && c.Text == "" && c.Rect.height == 32f).OrderBy(c => c.Rect.y);
    }

    /// <summary>Ticks the first offer that can be ticked.</summary>
    public static void TickOffer() {
        Click(Offers().First(c => c.State == "off" && c.Enabled));
    }

    public static void OpenMarket() {
        Click(Button("Administration"));
        Assert.True(Drawn(c => c.Kind == "Window" && c.Text == "Freight market"));
    }

    /// <summary>The first offers that can be ticked, accepted in the freight market.</summary>
    public static void AcceptOffers(int count = 1) {
        OpenMarket();
        for (int i = 0; i < count; i++) TickOffer();
        Click(Button("Accept"));
    }

    /// <summary>The storage of that button bought, the price agreed to.</summary>
    public static void Buy(string storage) {
        Click(Button(storage));
        Click(Button("Buy"));
        Click(Button("Yes"));
    }

    /// <summary>Save game from the options window.</summary>
    public static void SaveGame() {
        Click(Button("Menu"));
        Click(Button("Save game"));
    }

    /// <summary>Back to the main menu from the options window.</summary>
    public static void Leave() {
        Click(Button("Menu"));
        Click(Button("Back to main menu"));
        Click(Button("Yes"));
        RunUntil(() => Shown("New game"));
    }

    /// <summary>Whether the main menu's button is drawn with its screen faded in.</summary>
    public static bool Shown(string button) {
        return Drawn(c => c.Kind == "Button" && c.Text == button && c.Color.a == 1f);
    }

    public static T Find<T>() where T : UnityEngine.Object {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    /// <summary>The first object of that name in the scene, inactive ones included.</summary>
    public static GameObject Find(string name) {
        return InputScript.Find(name);
    }

    public static bool Drawn(Func<GUIRecord, bool> match) {
        return GUIRecorder.Controls.Any(match);
    }

    public static GUIRecord Button(string text) {
        return GUIRecorder.Controls.First(c => c.Kind == "Button" && c.Text == text);
    }

    public static GUIRecord Toggle(string text) {
        return GUIRecorder.Controls.First(c => c.Kind == "Toggle" && c.Text == text);
    }

    public static void Click(Func<GUIRecord, bool> match) {
        Click(GUIRecorder.Controls.First(match));
    }

    public static void Click(GUIRecord control) {
        ClickAt(control.Center.x, control.Center.y);
    }

    /// <summary>The left button pressed and released there, then a frame to draw what the click changed.</summary>
    public static void ClickAt(float x, float y) {
        Input.SetMousePosition(x, y);
        Input.SetMouseButton(0, true);
        EngineLoop.Step();
        Input.SetMouseButton(0, false);
        EngineLoop.Step();
        EngineLoop.Step();
    }

    public static void RunUntil(Func<bool> done, int frames = 3000) {
        for (int i = 0; i < frames && !done(); i++) EngineLoop.Step();
        Assert.True(done(), "still waiting after " + frames + " frames");
    }

    /// <summary>What the action printed: the stand-in prints the sounds played at a point and the URLs opened.</summary>
    public static string Printed(Action action) {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try {
            action();
        } finally {
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}
