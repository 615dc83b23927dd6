/*
 * Each test starts the in-game scene of a new game through StartGame, steps the engine loop a few
 * frames at a time and then checks what the GUI recorder captured, the log, printed output or
 * component state. StartGame adds an Emitter to the scene, and Fault uses it to raise an exception
 * during play. The static Emitter.Throw is shared state: the next Update reads it, and StartGame
 * resets it so a message left over from an earlier test cannot fire.
 */
using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Through the host's in-game scene: the components nothing in the game enables (Steam
/// achievements, FPS display, data tracker), the crash-report dialog, and what the no-parking area
/// and the spawn lots count through their triggers.
/// </summary>
[Collection("Loca")]
public class ExtrasTests : IDisposable {
    /// <summary>
    /// xUnit disposes the class instance after each test, so End runs once per test and no scene
    /// carries over.
    /// </summary>
    public void Dispose() {
        End();
    }

    [Fact]
    public void Achievements_OnceEnabled_TakeTheStatsAndUnlockOnce() {
        StartGame();
        // The enum's default value is enough here, since any achievement will do. Before the
        // component is enabled, an unlock must not reach SetAchievement.
        SteamAchievements.EAchievement achievement = default(SteamAchievements.EAchievement);
        SteamAchievements.Unlock(achievement);
        Assert.Equal(0, SteamUserStats.SetAchievementCalls);

        Find<SteamAchievements>().enabled = true;
        // Three frames let the newly enabled component receive the stats, as the next log check
        // shows.
        EngineLoop.Run(3);
        Assert.Contains("Log: Received stats and achievements from Steam\n", Log);

        // Two unlocks give one SetAchievement call: unlocking an achievement that is already
        // achieved does not call again.
        SteamAchievements.Unlock(achievement);
        SteamAchievements.Unlock(achievement);
        Assert.True(SteamUserStats.GetAchievement(achievement.ToString(), out bool achieved) && achieved);
        Assert.Equal(1, SteamUserStats.SetAchievementCalls);
    }

    [Fact]
    public void CrashReport_ExceptionDuringPlay_CancelPlaysOnYesReportsAndQuits() {
        StartGame();
        // Two frames after setting Throw, Emitter's Update has thrown, and the dialog's label
        // starts with the exception's type and message.
        Fault("first");
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Label" && c.Text.StartsWith("Exception\nInvalidOperationException: first\n"));
        Click(Button("Cancel"));
        // Cancel closes the dialog and play goes on without a quit request.
        EngineLoop.Run(2);
        Assert.False(EngineLoop.QuitRequested);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Kind == "Label" && c.Text.StartsWith("Exception"));

        Fault("second");
        // Only the output printed during the click is captured, so the button's sound comes first
        // and the report follows.
        string printed = Printed(() => Click(Button("Yes")));
        Assert.StartsWith("PlayClipAtPoint: Click ", printed);    // the button's sound, then the report
        Assert.Contains("\nOpenURL: http://bugs.example/mantisbt/bug_report_page.php?project_id=41&summary=1.0.1678:Exception&severity=70&description='InvalidOperationException%3A+second", printed);
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void CrashReport_NoQuitsWithoutReport_OtherLinesOpenNothing() {
        StartGame();
        Debug.LogError("an error");
        Debug.LogWarning("a warning");
        // None of these lines, neither the error, the warning nor an exception with this message,
        // brings up the dialog.
        Emitter.Throw = "Trying to reload asset from disk";
        EngineLoop.Run(2);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Kind == "Button" && c.Text == "No");

        Fault("third");
        // No quits without opening any page.
        Assert.DoesNotContain("OpenURL", Printed(() => Click(Button("No"))));
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void FpsDisplay_OnceEnabled_ShowsTheRateColouredByThresholds() {
        StartGame();
        Find<HUDFPS>().enabled = true;
        // The frame rate is 1 / fixedDeltaTime after 30 frames: 0.02 s gives 50.0 fps in green,
        // 0.05 s gives 20.0 in yellow and 0.1 s gives 10.0 in red.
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
        StartGame();
        DataTracker tracker = Find<DataTracker>();
        // While the tracker is disabled, no 512-wide texture is drawn.
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Kind == "Texture" && c.Rect.width == 512f);
        tracker.enabled = true;
        EngineLoop.Run(1);
        // The move comes after one frame so that the tracker sees motion between two frames.
        tracker.transform.position += new Vector3(1f, 0f, -1f);
        EngineLoop.Run(2);

        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Texture" && c.Rect.width == 512f);
        // The texture is a private field, so it is read by reflection.
        Texture2D texture = (Texture2D)typeof(DataTracker).GetField("texture", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tracker);
        // In column 0 the three colours sit five rows apart, at 133, 128 and 123.
        Assert.Equal(Color.red, texture.GetPixel(0, 133));
        Assert.Equal(Color.green, texture.GetPixel(0, 128));
        Assert.Equal(Color.blue, texture.GetPixel(0, 123));
    }

    [Fact]
    public void NoParking_VehicleOnTheDriveway_GreysNextDayWithTheReason() {
        StartGame();
        Transform forklift = Find("Forklifter").transform;
        Vector3 home = forklift.position;
        // The trigger needs two frames to notice the forklift; moving it back home enables Next
        // day again.
        forklift.position = Find("Driveway").transform.position;
        EngineLoop.Run(2);
        Assert.False(NextDayButton().Enabled);
        Assert.Equal("A vehicle is parked in a no-parking zone.", NextDayButton().Tooltip);

        forklift.position = home;
        EngineLoop.Run(2);
        Assert.True(NextDayButton().Enabled);
    }

    [Fact]
    public void Triggers_NoParkingCountsVehicleColliders_SpawnLotCountsAnyBody() {
        StartGame();
        StackHolder rack = Find("Rack").GetComponent<RackTrigger>().stackHolder;
        Logic.ContainerInstance container = new Logic.ContainerInstance(rack.container, 7, 1, null);
        rack.Put(container, 0, 0, 0);
        ((ContainerObject)container.ViewTarget).Connect(null);
        Transform box = container.ViewTarget.Transform;
        NonParkingArea driveway = Find("Driveway").GetComponent<NonParkingArea>();
        SpawnTrigger lot = Find("Lot0").GetComponent<SpawnTrigger>();

        // A container on the driveway leaves it empty, but on a spawn lot it takes the lot. Moving
        // it 20 units along z frees the lot again.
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

    static GUIRecord NextDayButton() {
        return GUIRecorder.Controls.Single(c => c.Kind == "Button" && c.Text == "Next day");
    }

    /// <summary>The in-game scene of a new game with a component that throws on demand, welcome window closed.</summary>
    static void StartGame() {
        Emitter.Throw = null;
        StartInGame(() => new GameObject("Emitter").AddComponent<Emitter>());
    }

    /// <summary>A component that throws once in its Update: an exception during play.</summary>
    static void Fault(string message) {
        Emitter.Throw = message;
        EngineLoop.Run(2);
    }

    class Emitter : MonoBehaviour {
        public static string Throw;

        /// <summary>
        /// Throw is read and cleared before the throw, so each message throws in one Update only.
        /// </summary>
        void Update() {
            string message = Throw;
            Throw = null;
            if (message != null) {
                throw new InvalidOperationException(message);
            }
        }
    }
}
