using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Through the host's in-game scene: the components nothing in the game enables (Steam
/// achievements, FPS display, data tracker), the crash-report dialog, and what the no-parking area
/// and the spawn lots count through their triggers.
/// </summary>
[Collection("Loca")]
public class ExtrasTests : IDisposable {
    readonly List<string> log = new List<string>();
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public void Dispose() {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    [Fact]
    public void Achievements_OnceEnabled_TakeTheStatsAndUnlockOnce() {
        Play();
        SteamAchievements.EAchievement achievement = default(SteamAchievements.EAchievement);
        SteamAchievements.Unlock(achievement);
        Assert.Equal(0, SteamUserStats.SetAchievementCalls);

        Find<SteamAchievements>().enabled = true;
        EngineLoop.Run(3);
        Assert.Contains("Log: Received stats and achievements from Steam\n", log);

        SteamAchievements.Unlock(achievement);
        SteamAchievements.Unlock(achievement);
        Assert.True(SteamUserStats.GetAchievement(achievement.ToString(), out bool achieved) && achieved);
        Assert.Equal(1, SteamUserStats.SetAchievementCalls);
    }

    [Fact]
    public void CrashReport_ExceptionDuringPlay_CancelPlaysOnYesReportsAndQuits() {
        Play();
        Fault("first");
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Label" && c.Text.StartsWith("Exception\nInvalidOperationException: first\n"));
        Click(c => c.Kind == "Button" && c.Text == "Cancel");
        EngineLoop.Run(2);
        Assert.False(EngineLoop.QuitRequested);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Kind == "Label" && c.Text.StartsWith("Exception"));

        Fault("second");
        string printed = Printed(() => Click(c => c.Kind == "Button" && c.Text == "Yes"));
        Assert.StartsWith("OpenURL: http://bugs.example/mantisbt/bug_report_page.php?project_id=41&summary=1.0.1678:Exception&severity=70&description='InvalidOperationException%3A+second", printed);
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void CrashReport_NoQuitsWithoutReport_OtherLinesOpenNothing() {
        Play();
        Debug.LogError("an error");
        Debug.LogWarning("a warning");
        Emitter.Throw = "Trying to reload asset from disk";
        EngineLoop.Run(2);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Kind == "Button" && c.Text == "No");

        Fault("third");
        Assert.Empty(Printed(() => Click(c => c.Kind == "Button" && c.Text == "No")));
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void FpsDisplay_OnceEnabled_ShowsTheRateColouredByThresholds() {
        Play();
        Find<HUDFPS>().enabled = true;
        foreach ((float step, string text, Color color) in new[] {
            (0.02f, "50.0 fps", Color.green), (0.05f, "20.0 fps", Color.yellow), (0.1f, "10.0 fps", Color.red) }) {
            Time.fixedDeltaTime = step;
            EngineLoop.Run(30);
            GUIRecord label = GUIRecorder.Controls.Single(c => c.Kind == "Label" && c.Text.EndsWith(" fps"));
            Assert.Equal(text, label.Text);
            Assert.Equal(color, label.Color);
        }
    }

    [Fact]
    public void DataTracker_OnceEnabled_PlotsTheMotionIntoItsTexture() {
        Play();
        DataTracker tracker = Find<DataTracker>();
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Kind == "Texture" && c.Rect.width == 512f);
        tracker.enabled = true;
        EngineLoop.Run(1);
        tracker.transform.position += new Vector3(1f, 0f, -1f);
        EngineLoop.Run(2);

        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Texture" && c.Rect.width == 512f);
        Texture2D texture = (Texture2D)typeof(DataTracker).GetField("texture", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tracker);
        Assert.Equal(Color.red, texture.GetPixel(0, 133));
        Assert.Equal(Color.green, texture.GetPixel(0, 128));
        Assert.Equal(Color.blue, texture.GetPixel(0, 123));
    }

    [Fact]
    public void NoParking_VehicleOnTheDriveway_GreysNextDayWithTheReason() {
        Play();
        Transform forklift = InputScript.Find("Forklifter").transform;
        Vector3 home = forklift.position;
        forklift.position = InputScript.Find("Driveway").transform.position;
        EngineLoop.Run(2);
        Assert.False(NextDay().Enabled);
        Assert.Equal("A vehicle is parked in a no-parking zone.", NextDay().Tooltip);

        forklift.position = home;
        EngineLoop.Run(2);
        Assert.True(NextDay().Enabled);
    }

    [Fact]
    public void SpawnLots_TakenByVehicles_BlockBuying_OneMovedOffFreesALot() {
        Play();
        Transform carrier = InputScript.Find("SaddleCarrier").transform;
        Vector3 home = carrier.position;
        InputScript.Find("Reacher").transform.position = InputScript.Find("Lot0").transform.position;
        carrier.position = InputScript.Find("Lot1").transform.position;
        EngineLoop.Run(2);
        Click(c => c.Kind == "Button" && c.Text == "Vehicles");
        Assert.Equal(3, GUIRecorder.Controls.Count(c => c.Kind == "Label" && c.Text == "The vehicle lot is blocked."));
        Assert.All(Prices(), c => Assert.False(c.Enabled));

        Click(c => c.Image == "btn_close");
        carrier.position = home;
        EngineLoop.Run(2);
        Click(c => c.Kind == "Button" && c.Text == "Vehicles");
        Assert.Equal(3, Prices().Count(c => c.Enabled));
    }

    [Fact]
    public void Triggers_NoParkingCountsVehicleColliders_SpawnLotCountsAnyBody() {
        Play();
        StackHolder rack = InputScript.Find("Rack").GetComponent<RackTrigger>().stackHolder;
        Logic.ContainerInstance container = new Logic.ContainerInstance(rack.container, 7, 1, null);
        rack.Put(container, 0, 0, 0);
        ((ContainerObject)container.ViewTarget).Connect(null);
        Transform box = container.ViewTarget.Transform;
        NonParkingArea driveway = InputScript.Find("Driveway").GetComponent<NonParkingArea>();
        SpawnTrigger lot = InputScript.Find("Lot0").GetComponent<SpawnTrigger>();

        box.position = driveway.transform.position;
        EngineLoop.Run(2);
        Assert.True(driveway.IsEmpty);
        box.position = lot.transform.position;
        EngineLoop.Run(2);
        Assert.False(lot.IsFree);
        box.position += new Vector3(0f, 0f, 20f);
        EngineLoop.Run(2);
        Assert.True(lot.IsFree);
    }

    static GUIRecord NextDay() {
        return GUIRecorder.Controls.Single(c => c.Kind == "Button" && c.Text == "Next day");
    }

    static IEnumerable<GUIRecord> Prices() {
        return GUIRecorder.Controls.Where(c => c.Kind == "Button" && c.Text.StartsWith("$"));
    }

    /// <summary>The in-game scene of a new game, welcome window closed.</summary>
    void Play() {
        // Other tests of the collection load their own tables into the shared manager.
        GarvoMex.ILocaManager.Instance().Load(Path.Combine(AppContext.BaseDirectory, "Resources", "loca", "texts_en.xml"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
        EngineLoop.Reset();
        EngineLoop.Log += (condition, stackTrace, type) => log.Add(type + ": " + condition);
        Scenes.Register();
        SaveGameManager saves = new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
        UnityEngine.Object.DontDestroyOnLoad(saves.gameObject);
        saves.DisableTutorial = true;    // as No to the tutorial: its contract closes the market
        EngineLoop.LoadScene(Scenes.Game);
        Emitter.Throw = null;
        new GameObject("Emitter").AddComponent<Emitter>();
        EngineLoop.Run(2);
        Click(c => c.Image == "btn_close");
    }

    /// <summary>A component that throws once in its Update: an exception during play.</summary>
    static void Fault(string message) {
        Emitter.Throw = message;
        EngineLoop.Run(2);
    }

    static T Find<T>() where T : UnityEngine.Object {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    static string Printed(Action action) {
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

    static void Click(Func<GUIRecord, bool> match) {
        Vector2 center = GUIRecorder.Controls.First(match).Center;
        Input.SetMousePosition(center.x, center.y);
        Input.SetMouseButton(0, true);
        EngineLoop.Step();
        Input.SetMouseButton(0, false);
        EngineLoop.Step();
    }

    class Emitter : MonoBehaviour {
        public static string Throw;

        void Update() {
            string message = Throw;
            Throw = null;
            if (message != null) {
                throw new InvalidOperationException(message);
            }
        }
    }
}
