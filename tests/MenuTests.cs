/*
 * Drives the game through the engine loop and the recorded GUI, clicking as a player would. The
 * tests check what the main menu hands on: loading and deleting saves, leaving and starting fresh,
 * options kept in PlayerPrefs, the credits, the tutorial question, the save round trip and the
 * tutorial's step order. The helpers at the end turn the scene into comparable text. State lists
 * what a save should keep, in an order fixed by hierarchy paths, so a list taken before saving can
 * be compared with one taken after loading. Named, All, Has and Controls query scene components
 * and recorded controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GUIEx;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The main menu and what it hands on, through the host's scenes: loading and deleting saves from
/// the menu, leaving and starting afresh, the options kept in PlayerPrefs, the credits and the
/// tutorial question; then the save round trip and the tutorial's order of steps. Saving itself,
/// from the options window, is in WindowsTests.
/// </summary>
[Collection("Loca")]
public class MenuTests : IDisposable {
    /// <summary>
    /// xUnit calls this after every test, even a failed one, so each test begins from a new run.
    /// </summary>
    public void Dispose() {
        End();
    }

    [Fact]
    public void Load_FromMenu_RestoresDayCashCameraStorageAndContractWithoutWelcome() {
        Start(("GameWasStarted", 1));
        NewGame();
        AcceptOffers();
        Buy("Rail terminal");
        Click(c => c.Image == "btn_close");
        NextDay();
        Click(Toggle("Buildings"));
        // Steps the loop so the buildings list is drawn before its labels' positions are read.
        EngineLoop.Run(30);
        float row = Controls("Label").First(c => c.Text == "Truck stop").Rect.y;
        // Picks the focus button on the same row as the Truck stop label (within 20 pixels
        // vertically), which gives the camera a position other than its start.
        Click(c => c.Image == "btn_focus" && Math.Abs(c.Rect.y - row) < 20f);
        SaveGame();
        // The values are captured before leaving, so they can be compared after the load.
        string date = Game.Date, cash = Game.Cash.text;
        uint contract = Game.ActiveContracts.Single().ID;
        List<string> quests = QuestTexts();
        Vector3 cameraPosition = Camera.main.transform.position;
        Leave();

        LoadFirstSave();
        // A loaded game shows neither the welcome window nor tutorial texts.
        Assert.False(Has("Window", "Welcome"));
        Assert.Empty(TutorTexts());
        Assert.Equal(date, Game.Date);
        Assert.True(Has("Box", cash));
        Assert.True(RailTerminal.enabled);
        Assert.Equal(contract, Game.ActiveContracts.Single().ID);
        // Guards against the next comparison passing on two empty lists.
        Assert.NotEmpty(quests);
        Assert.Equal(quests, QuestTexts());
        Assert.Equal(cameraPosition, Camera.main.transform.position);
        Assert.Empty(Failures);
    }

    [Fact]
    public void Delete_FromLoadMenu_AsksAndRemovesTheSave() {
        Start();
        NewGame(tutorial: true);
        SaveGame();
        Leave();
        Click(Button("Load game"));
        EngineLoop.Run(60);
        // The first save's name is also its button text in the load list.
        string name = SaveGameManager.Instance.GetSaveGameName(0);
        Click(Button(name));
        Click(Button("Delete"));
        EngineLoop.Run(60);
        Assert.True(Has("Label", "Are you sure?"));
        Click(Button("OK"));
        EngineLoop.Run(60);

        // Deletion leaves no file starting with savegame_ in the save folder, which covers the
        // save's screenshot too.
        Assert.Empty(Directory.GetFiles(Folder, "savegame_*"));
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Text == name);
        Click(Button("Back"));
        EngineLoop.Run(60);
        Assert.True(Has("Label", "Load game"));
        Assert.Empty(Failures);
    }

    [Fact]
    public void LeaveLoadedGame_ThenNewGame_StartsFresh() {
        Start();
        NewGame(tutorial: true);
        Buy("Rail terminal");
        Click(c => c.Image == "btn_close");
        SaveGame();
        Leave();
        LoadFirstSave();
        // The loaded game keeps the cash left after buying the rail terminal.
        Assert.True(Has("Box", "$490,000"));
        Leave();

        // A new game started after a loaded one carries nothing over: start cash, no terminal, no
        // contracts, day 1.
        NewGame();
        Assert.True(Has("Box", "$500,000"));
        Assert.False(RailTerminal.enabled);
        Assert.Empty(Game.ActiveContracts);
        Assert.Equal(1u, Game.Day);
        Assert.Empty(Failures);
    }

    [Fact]
    public void Options_ApplyKeepsThemForTheGameAndTheNextRun_BackRestores() {
        Start();
        Click(Button("Options"));
        EngineLoop.Run(60);
        Click(Toggle("Shadows"));
        // Clicks 60 pixels right of the third slider's left edge, which the asserts below read as
        // the music volume.
        ClickAt(Controls("Slider")[2].Rect.x + 60f, Controls("Slider")[2].Center.y);
        Click(Button("Apply"));
        // The weather toggle changes after Apply, so Back meets an unapplied change; the asserts
        // expect Weather stored as 1 and shown on after a restart.
        Click(Toggle("Changing weather"));
        Click(Button("Back"));

        Assert.Equal(0, PlayerPrefs.GetInt("Shadows", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("Weather", 0));
        float music = PlayerPrefs.GetFloat("VolumeMusic", 1f);
        Assert.InRange(music, 0.1f, 0.4f);
        // The applied shadow setting reaches the menu scene's light at once.
        Assert.Equal(LightShadows.None, Find<Light>().shadows);
        MainMenu menu = Find<MainMenu>();
        // The menu's first child plays the music at the stored volume.
        Assert.Equal(music, menu.transform.GetChild(0).GetComponent<AudioSource>().volume);

        EngineLoop.Run(60);
        NewGame(tutorial: true);
        // The stored shadow setting also reaches the game scene's sun light.
        Assert.Equal(LightShadows.None, Find<Skydome>().sunLight.shadows);

        // A new run rebuilds the options screen from PlayerPrefs; the label shows the music volume
        // times 100, rounded, with a percent sign.
        Restart();
        Click(Button("Options"));
        EngineLoop.Run(60);
        Assert.Equal("off", Toggle("Shadows").State);
        Assert.Equal("on", Toggle("Changing weather").State);
        Assert.True(Has("Label", Mathf.RoundToInt(music * 100f) + "%"));
        Assert.Empty(Failures);
    }

    [Fact]
    public void Credits_ScrollUpWithSectionTitlesStripped() {
        Start();
        Click(Button("Credits"));
        // Steps long enough for the credits to scroll the Game design title into view before its
        // position is taken.
        EngineLoop.Run(1500);
        GUIRecord title = Controls("Label").First(c => c.Text == "Game design");
        // No drawn text keeps the %% prefix, yet the section title The game team is still shown.
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Text.StartsWith("%%"));
        Assert.True(Has("Label", "The game team"));
        EngineLoop.Run(50);
        // GUI y grows downward, so a smaller y means the text has moved up.
        Assert.True(Controls("Label").First(c => c.Text == "Game design").Rect.y < title.Rect.y);
        Assert.Empty(Failures);
    }

    [Fact]
    public void Menu_ClickOnAScreensFirstFrame_StillChangesTheScreen() {
        Start();
        Click(Button("Credits"));
        RunUntil(() => Shown("Back"));
        // Remembers where Back is drawn, so a click can be aimed there before the button appears
        // again.
        Vector2 back = Button("Back").Center;
        Click(Button("Back"));
        RunUntil(() => Shown("Credits"));
        Click(Button("Credits"));
        // Presses and releases the mouse at Back's spot each step until Back is drawn, so the
        // click lands on the credits screen's first frame; the menu must still come back.
        while (!Drawn(c => c.Kind == "Button" && c.Text == "Back")) {
            Input.SetMousePosition(back.x, back.y);
            Input.SetMouseButton(0, true);
            Input.SetMouseButton(0, false);
            EngineLoop.Step();
        }
        RunUntil(() => Shown("New game"), 200);
    }

    [Fact]
    public void NewGame_AsksForTheTutorial_YesShowsItsFirstMessageAndMentor() {
        Start(("GameWasStarted", 1));
        Click(Button("New game"));
        EngineLoop.Run(60);
        Assert.True(Has("Label", "Do you want to play the tutorial?"));
        Click(Button("Yes"));
        EngineLoop.Run(60);
        CloseWelcome();

        // The first tutorial message is the localised Welcome text.
        Assert.True(Has("Button", LocaMgr.GetLocaText("Tutorial.Welcome")));
        Assert.Contains(GUIRecorder.Controls, c => c.Image == "mentor");
        // The tutorial starts one custom contract, which is active and is not listed among the
        // offers.
        Logic.Contract first = Game.ActiveContracts.Single();
        Assert.True(first.IsCustomContract);
        Assert.DoesNotContain(Game.AvailableContracts, offer => offer.ID == first.ID);
        Assert.Empty(Failures);
    }

    [Fact]
    public void NewGame_WithoutTutorial_ShowsNoneOfIt() {
        Start(("GameWasStarted", 1));
        Click(Button("New game"));
        EngineLoop.Run(60);
        Click(Button("No"));
        EngineLoop.Run(60);
        CloseWelcome();

        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Image == "icon_tutor" || c.Image == "mentor");
        // Declining leaves no Tutorial component and no contract.
        Assert.Null(Find<Tutorial>());
        Assert.Empty(Game.ActiveContracts);
        Assert.Empty(Failures);
    }

    [Fact]
    public void SaveLoad_RoundTrip_KeepsEveryPart() {
        TutorialTruckArrived();
        // One container set down on the truck stop's stack, as a vehicle would.
        ContainerObject moved = Named<ContainerObject>(null);
        StackHolder stack = Named<StackHolder>("Stack1", "TruckStop");
        moved.StackHolder.Remove(moved.ContainerInstance);
        // Puts the container at slot (1,0,0) of the stack.
        Assert.True(stack.Put(moved.ContainerInstance, 1, 0, 0));
        // The reach stacker driven off its lot with its boom raised, as physics would.
        VehicleControl reacher = Named<VehicleControl>("Reacher");
        reacher.transform.position = new Vector3(850f, 0f, 36f);
        reacher.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
        // Raises the first joint's part by 1.5 to stand in for a raised boom.
        reacher.GetComponentsInChildren<ConfigurableJoint>()[0].transform.localPosition += new Vector3(0f, 1.5f, 0f);
        // Two steps let the moves settle before the state is taken.
        EngineLoop.Run(2);
        List<string> before = State();

        SaveGame();
        // Saving also writes a PNG screenshot beside the save.
        Assert.True(File.Exists(Path.Combine(Folder, "savegame_001.png")));
        Leave();
        LoadFirstSave();

        Assert.Equal(before, State());
        // The Pickup step survives the load; the container was moved without the pick-up the step
        // waits for.
        Assert.Equal(new[] { LocaMgr.GetLocaText("Tutorial.Pickup") }, TutorTexts());
        // The load list's picture, read from the save's file: the screen as captured, blank black here.
        Texture2D picture = SaveGameManager.Instance.GetSaveGameScreenshot(0);
        Assert.Equal("savegame_001.png", picture.name);
        Assert.Equal(new Vector2(Screen.width, Screen.height), new Vector2(picture.width, picture.height));
        Assert.Equal(Color.black, picture.GetPixel(0, 0));
        Assert.Empty(Failures);
    }

    [Fact]
    public void Tutorial_StepsEndOnlyOnTheirOwnTriggerInOrder() {
        Start();
        NewGame(tutorial: true);
        // Step texts and their ending triggers are matched by index; NextDay appears twice, and so
        // does CanFinishDay.
        string[] texts = { "Welcome", "Pickup", "Drop", "FinishTasks", "NextDay", "Departure", "NextDay", "FreightMarket", "AcceptContract",
            "Purchase" };
        TutorialTrigger[] triggers = { TutorialTrigger.ActiveContracts, TutorialTrigger.ContainerPickup, TutorialTrigger.ContainerDrop,
            TutorialTrigger.CanFinishDay, TutorialTrigger.NextDay, TutorialTrigger.CanFinishDay, TutorialTrigger.NextDay,
            TutorialTrigger.FreightMarket, TutorialTrigger.AcceptContract, TutorialTrigger.Purchase };
        for (int i = 0; i < texts.Length; i++) {
            Assert.Equal(new[] { LocaMgr.GetLocaText("Tutorial." + texts[i]) }, TutorTexts());
            // Firing the next step's trigger must not advance the step (for the last step this
            // wraps to ActiveContracts); for example, at FinishTasks the NextDay trigger is
            // ignored and only CanFinishDay ends it.
            Tutorial.OnTrigger(triggers[(i + 1) % triggers.Length]);
            EngineLoop.Run(2);
            Assert.Equal(new[] { LocaMgr.GetLocaText("Tutorial." + texts[i]) }, TutorTexts());
            Tutorial.OnTrigger(triggers[i]);
            EngineLoop.Run(2);
        }
        // After all ten steps, both the tutor texts and the mentor are gone.
        Assert.Empty(TutorTexts());
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Image == "mentor");
        Assert.Empty(Failures);
    }

    [Fact]
    public void Tutorial_StepTextStaysAfterADayChange() {
        TutorialTruckArrived();
        // Both containers set down on the truck stop's stack as a vehicle would, without the pick-up the step waits for.
        StackHolder stack = Named<StackHolder>("Stack1", "TruckStop");
        ContainerObject[] containers = All<ContainerObject>().ToArray();
        for (int i = 0; i < containers.Length; i++) {
            containers[i].StackHolder.Remove(containers[i].ContainerInstance);
            Assert.True(stack.Put(containers[i].ContainerInstance, i, 0, 0));
        }

        NextDay();
        EngineLoop.Run(2);
        Assert.Equal(new[] { LocaMgr.GetLocaText("Tutorial.Pickup") }, TutorTexts());
        Assert.Empty(Failures);
    }

    // The steps to the scenes, as the player takes them.

    static IGameInterface Game {
        // The game's state is read from the scene's Main component.
        get { return Find<Main>(); }
    }

    static Storage RailTerminal {
        // The rail terminal is the storage of Transshipment type; it turns enabled once bought.
        get { return Storage.FindStorageOfType(Storage.Type.Transshipment); }
    }

    static void TutorialTruckArrived() {
        Start();
        NewGame(tutorial: true);
        Click(Button("Contracts"));    // the tutorial's first step ends
        // The truck is then waited for frame by frame until it reports arrival.
        Click(Button("Contracts"));
        Transport truck = Named<Transport>("Truck");
        RunUntil(() => truck.HasArrived);
    }

    static void LoadFirstSave() {
        Click(Button("Load game"));
        EngineLoop.Run(60);
        // The save's name selects it; the second Load game click loads it.
        Click(Button(SaveGameManager.Instance.GetSaveGameName(0)));
        Click(Button("Load game"));
        EngineLoop.Run(60);
    }

    /// <summary>What a save keeps, as seen in the scene: storages and holders, every container's slot and
    /// place, the vehicles' parts, the transports, the contracts with their quest lines, the camera, day and cash.</summary>
    static List<string> State() {
        // Date, cash and camera come first; every later group is ordered by hierarchy path through
        // All, so lists from separate runs line up.
        List<string> state = new List<string> { Game.Date, Game.Cash.text, Camera.main.transform.position.ToString() };
        foreach (Storage storage in All<Storage>()) state.Add(storage.name + " " + storage.enabled);
        foreach (StackHolder holder in All<StackHolder>()) state.Add(PathOf(holder.transform) + " " + holder.enabled);
        foreach (ContainerObject container in All<ContainerObject>()) {
            int x, y, z;
            StackHolder holder = container.StackHolder;
            // Find writes the container's slot in its holder into x, y and z.
            holder.Find(container.ContainerInstance, out x, out y, out z);
            state.Add(container.name + " " + container.ContainerInstance.ContractId + "/" + container.ContainerInstance.ContractIndex
                + " in " + PathOf(holder.transform) + " " + x + "," + y + "," + z + " at " + container.transform.position);
        }
        // Every transform under each vehicle is listed with its local pose, so a moved body or a
        // raised boom is caught.
        foreach (VehicleControl vehicle in All<VehicleControl>())
            foreach (Transform part in vehicle.GetComponentsInChildren<Transform>())
                state.Add(PathOf(part) + " " + part.localPosition + " " + part.localRotation.eulerAngles);
        foreach (Transport transport in All<Transport>())
            state.Add(transport.name + " " + transport.IsActive + " " + transport.HasArrived + " " + transport.transform.position);
        foreach (Logic.Contract contract in Game.ActiveContracts) state.Add("active " + contract.ID);
        foreach (Logic.Contract contract in Game.AvailableContracts) state.Add("offer " + contract.ID);
        state.AddRange(QuestTexts().Select(q => "quest " + q));
        return state;
    }

    static string PathOf(Transform t) {
        // Recurses up to the root, giving a path such as "Parent/Child/Name".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static IEnumerable<T> All<T>() where T : Component {
        // Sorting by path gives a stable order across a save and a load.
        return ((T[])UnityEngine.Object.FindObjectsOfType(typeof(T))).OrderBy(c => PathOf(c.transform));
    }

    /// <summary>The first of its kind with this name (any with null) under a parent of that name (any with null).</summary>
    static T Named<T>(string name, string parent = null) where T : Component {
        // First throws when nothing matches, which fails the calling test.
        return All<T>().First(c => (name == null || c.name == name) && (parent == null || c.transform.parent.name == parent));
    }

    /// <summary>The quest log's task lines.</summary>
    static List<string> QuestTexts() {
        // Quest task lines are the labels containing " / ".
        return GUIRecorder.Controls.Where(c => c.Kind == "Label" && c.Text.Contains(" / ")).Select(c => c.Text).ToList();
    }

    static List<string> TutorTexts() {
        // Tutor messages are the controls drawn with the icon_tutor image.
        return GUIRecorder.Controls.Where(c => c.Image == "icon_tutor").Select(c => c.Text).ToList();
    }

    static bool Has(string kind, string text) {
        return GUIRecorder.Controls.Any(c => c.Kind == kind && c.Text == text);
    }

    static List<GUIRecord> Controls(string kind) {
        return GUIRecorder.Controls.Where(c => c.Kind == kind).ToList();
    }
}
