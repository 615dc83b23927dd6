/*
 * Tests the HUD's windows and the purchase rules by clicking through them in a running game and
 * reading the GUI controls that GUIRecorder lists. Unlike the constructor, each test calls NewGame
 * itself, some with a hook that changes the starting cash. Cash is checked as the displayed text
 * after each Yes or No in the confirmation dialog. Game.Purchase and game.ResetVehicle are also
 * called directly, to show that an unaffordable or blocked request opens no dialog and changes
 * nothing. Small helpers locate lots, rollout rows, holder toggles and storages.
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
/// The HUD's windows and the purchases through the host's in-game scene, as the player uses them:
/// a storage's window, its stacks and lanes, the options window and its save, tooltips and the HUD
/// in front of the world; then the rules of affording and saving.
/// </summary>
[Collection("Loca")]
public class WindowsTests : IDisposable {
    /// <summary>
    /// Assigned inside each test by NewGame, since the tests need different start options.
    /// </summary>
    IGameInterface game;

    public WindowsTests() {
        Start();
    }

    public void Dispose() {
        // Unlike the vehicle tests, Failures is checked at the end of each test rather than in
        // Dispose.
        End();
    }

    // ---- jobs ----

    [Fact]
    public void Storage_StackLaneAndStorageBought_AfterAskingFirst() {
        game = NewGame();
        Click(Toggle("Buildings"));
        EngineLoop.Run(20);    // the rollout slides open
        // The Train depot is not listed in the rollout until it has been bought.
        Assert.False(Drawn(c => c.Kind == "Label" && c.Text == "Train depot"));
        Click(RolloutIcon("icon_Warehouse"));
        Assert.True(Drawn(c => c.Kind == "Window" && c.Text == "Warehouse"));
        // Of the Warehouse's two stacks, only the first starts out bought.
        Assert.Equal(new[] { "on", "off" }, Holders("expansion_storage"));

        Click(Button("Buy"));
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "Buy Warehouse for $2,000?"));
        Assert.Equal("$500,000", game.Cash.text);
        Click(Button("Yes"));
        // $500,000 minus the $2,000 price leaves $498,000.
        Assert.Equal("$498,000", game.Cash.text);
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "All stacks bought"));
        Assert.Equal(new[] { "on", "on" }, Holders("expansion_storage"));
        Click(c => c.Image == "btn_close");

        Click(Button("Train depot"));
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "$10,000"));
        Click(Button("Buy"));
        Click(Button("Yes"));
        // $498,000 minus $10,000 for the depot leaves $488,000; the lane's $1,500 then leaves
        // $486,500.
        Assert.Equal("$488,000", game.Cash.text);
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "Train depot"));    // in the rollout now
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "Next lane: $1,500"));
        Click(Button("Buy"));
        Click(Button("Yes"));
        Assert.Equal("$486,500", game.Cash.text);
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "All lanes bought"));
        Assert.Equal(new[] { "on", "on" }, Holders("expansion_parking"));
        Assert.Empty(Failures);
    }

    [Fact]
    public void BuildingsRollout_ListsTheAdministrationInTheFrameItsWorldButtonAppears() {
        game = NewGame(tutorial: true);    // its contract keeps the administration closed
        Click(Toggle("Buildings"));
        EngineLoop.Run(20);    // the rollout slides open
        Assert.False(Drawn(c => c.Kind == "Label" && c.Text == "Administration"));

        Find<AdministrationBuilding>().SetAvailable(true);    // as the first morning without that contract does
        // One step is enough: the world button and the rollout label both appear in the same
        // frame.
        EngineLoop.Step();
        Assert.True(Drawn(c => c.Kind == "Button" && c.Text == "Administration"));    // its world button, drawn first
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "Administration"));
        Assert.Empty(Failures);
    }

    [Fact]
    public void Options_CancelCloses_SaveWritesAndShowsItsNameForFiveSeconds_LeaveAsksThenGoesToTheMenu() {
        game = NewGame();
        Click(Button("Menu"));
        Assert.True(Drawn(c => c.Kind == "Window" && c.Text == "Options"));
        Assert.False(Drawn(c => c.Text == "Next day"));
        Click(Button("Cancel"));
        Assert.False(Drawn(c => c.Kind == "Window"));
        // Closing the options window enables Next day again.
        Assert.True(Button("Next day").Enabled);

        Click(Button("Menu"));
        Assert.True(Button("Save game").Enabled);
        Click(Button("Save game"));
        Assert.Equal(1, SaveGameManager.Instance.NumSaveGames);
        // Exactly one save file is written to the folder.
        Assert.Single(Directory.GetFiles(Folder, "savegame_*.xml"));
        string saved = "Saved:" + SaveGameManager.Instance.GetSaveGameName(0);
        Assert.True(Drawn(c => c.Kind == "Box" && c.Text == saved));
        // At 0.02 s per step, 240 frames is 4.8 s and the save name is still shown; 20 more frames
        // make 5.2 s and it is gone.
        EngineLoop.Run(240);
        Assert.True(Drawn(c => c.Kind == "Box" && c.Text == saved));
        EngineLoop.Run(20);
        Assert.False(Drawn(c => c.Kind == "Box" && c.Text == saved));

        Click(Button("Menu"));
        Click(Button("Back to main menu"));
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "Are you sure?"));
        Click(Button("No"));
        // Answering No keeps the game running; Leave then goes to the menu, and Main disappears.
        Assert.NotNull(Find<Main>());
        Leave();
        Assert.Null(Find<Main>());
        Assert.Empty(Failures);
    }

    [Fact]
    public void Hud_ShowsTooltipAtTheMouse_AndKeepsClicksFromTheWorldBehind() {
        game = NewGame();
        Input.SetMousePosition(30f, 20f);
        EngineLoop.Step();
        GUIRecord tip = GUIRecorder.Controls.Single(c => c.Kind == "Box" && c.Text == "Save or leave the game");
        // The tooltip is drawn below and to the right of the mouse position.
        Assert.True(tip.Rect.x > 30f && tip.Rect.y > 20f);

        Click(Button("Truck stop"));
        Rect window = GUIRecorder.Controls.Single(c => c.Kind == "Window" && c.Text == "Truck stop").Rect;
        Rect behind = Button("Administration").Rect;
        // The point lies at the button's horizontal centre, halfway down between the window's top
        // and the button's bottom, so it falls inside both.
        Vector2 both = new Vector2(behind.x + behind.width / 2f, (window.yMin + behind.yMax) / 2f);
        Assert.True(window.Contains(both) && behind.Contains(both));
        Input.SetMousePosition(both.x, both.y);
        EngineLoop.Step();
        // With the mouse over the window, the world button behind it is disabled, and clicking
        // there opens no Freight market window.
        Assert.False(Button("Administration").Enabled);
        Click(Button("Administration"));
        Assert.False(Drawn(c => c.Kind == "Window" && c.Text == "Freight market"));
        Assert.Empty(Failures);
    }

    [Fact]
    public void Vehicle_BoughtAtAFreeLot_AfterAsking_ItsDailyCostTakenAtTheDayChange() {
        game = NewGame();
        Click(Button("Vehicles"));
        Assert.True(Drawn(c => c.Kind == "Window" && c.Text == "Vehicles"));
        Assert.Equal(new[] { "Reach stacker", "Straddle carrier", "Forklift" },
            GUIRecorder.Controls.Where(c => c.Kind == "Box" && c.Rect.x == 448f).Select(c => c.Text));
        Click(Button("$30,000"));
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "Buy Reach stacker for $30,000?"));
        Assert.Equal(3, VehicleControl.List.Length);
        Click(Button("Yes"));

        // $500,000 minus $30,000.
        Assert.Equal("$470,000", game.Cash.text);
        VehicleControl bought = VehicleControl.List.Last();
        Assert.Equal("Reacher", bought.name);
        Assert.Equal(Lot(0), bought.transform.position);
        Click(c => c.Image == "btn_close");
        Click(Toggle("Vehicles"));
        EngineLoop.Run(20);
        // The placed Reacher and the bought one each have a row in the rollout.
        Assert.Equal(2, GUIRecorder.Controls.Count(c => c.Kind == "Label" && c.Text == "Reach stacker"));

        int daily = VehicleControl.List.Sum(v => v.dailyCost);
        Assert.Equal(580, daily);    // 150 + 200 + 80 placed, 150 bought
        List<string> finance = NextDay();
        Assert.Equal("$-580", finance[finance.IndexOf("Vehicle costs") + 1]);
        // $470,000 minus the $580 in vehicle costs taken at the day change.
        Assert.Equal("$469,420", game.Cash.text);
        Assert.Empty(Failures);
    }

    [Fact]
    public void VehicleRollout_FocusMovesTheCamera_ResetAsksThenPutsTheVehicleAtAFreeLot() {
        game = NewGame();
        Click(Toggle("Vehicles"));
        EngineLoop.Run(20);
        Click(InRow("Forklift", "btn_focus"));
        EngineLoop.Run(60);
        // The camera comes to rest over the Forklifter's lot at x 878.
        Assert.Equal(878f, Camera.main.transform.position.x, 1);

        VehicleControl reacher = VehicleControl.List.First(v => v.name == "Reacher");
        Click(InRow("Reach stacker", "btn_reset"));
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "Put Reach stacker back at its parking lot?"));
        // Until the player answers Yes, the vehicle has not moved.
        Assert.Equal(new Vector3(850f, 0f, 30f), reacher.transform.position);
        Click(Button("Yes"));
        Assert.Equal(Lot(0), reacher.transform.position);
        EngineLoop.Run(60);
        Assert.Equal(Lot(0).x, Camera.main.transform.position.x, 1);
        Assert.Empty(Failures);
    }

    // ---- rules ----

    [Fact]
    public void Afford_CashEqualToTheCostBuys_AboveItNothingIsAskedOrTaken() {
        game = NewGame(() => Find<Main>().startCash = 10000);
        // The start cash is 10,000.
        Assert.False(Drawn(c => c.Text == "Port"));    // too dear at the day's begin: no button
        Click(Button("Rail terminal"));
        Click(Button("Buy"));
        Click(Button("No"));
        Assert.Equal("$10,000", game.Cash.text);
        Assert.False(Storage(global::Storage.Type.Transshipment).enabled);
        Click(Button("Buy"));
        Click(Button("Yes"));
        // The Rail terminal costs exactly the cash available, so it is bought and leaves $0.
        Assert.Equal("$0", game.Cash.text);
        Assert.True(Storage(global::Storage.Type.Transshipment).enabled);
        Click(c => c.Image == "btn_close");

        Click(Button("Warehouse"));
        Assert.False(Button("Buy").Enabled);
        StackHolder stack = Storage(global::Storage.Type.Warehouse).StackHolder.First(h => !h.enabled);
        // A direct purchase with no cash opens no dialog, buys nothing and takes nothing.
        game.Purchase(stack);
        EngineLoop.Step();
        Assert.Null(UI.ModalDialog.Instance);
        Assert.False(stack.enabled);
        Assert.Equal("$0", game.Cash.text);

        Click(c => c.Image == "btn_close");
        Click(Button("Vehicles"));
        // One notice for each of the three vehicles in the shop.
        Assert.Equal(3, GUIRecorder.Controls.Count(c => c.Kind == "Label" && c.Text == "You can't afford this."));
        Assert.False(Button("$15,000").Enabled);
        Assert.Empty(Failures);
    }

    [Fact]
    public void Save_RefusedWhileAContainerIsOffItsPlace() {
        game = NewGame();
        AcceptOffers();
        NextDay();
        StreetTransport truck = Find<StreetTransport>();
        RunUntil(() => truck.HasArrived);

        ContainerObject box = Find<ContainerObject>();
        StackHolder queue = box.StackHolder;
        // Connecting to null takes the container off its holder, and saving is refused while it is
        // off.
        box.Connect(null);
        EngineLoop.Step();
        Click(Button("Menu"));
        Assert.False(Button("Save game").Enabled);
        Click(Button("Cancel"));
        // Connected back to the same queue, the container makes saving allowed again.
        box.Connect(queue);
        EngineLoop.Step();
        Click(Button("Menu"));
        Assert.True(Button("Save game").Enabled);
        Assert.Empty(Failures);
    }

    [Fact]
    public void SpawnLots_EachPurchaseTakesTheFirstFree_NoneFreeBlocksBuyingAndReset() {
        game = NewGame();
        Click(Button("Vehicles"));
        Click(Button("$15,000"));
        Click(Button("Yes"));
        Click(Button("$40,000"));
        Click(Button("Yes"));
        // The bought Forklifter is the one not standing on the placed one's spot at (878, 0, 30).
        Assert.Equal(Lot(0), VehicleControl.List.Single(v => v.name == "Forklifter" && v.transform.position != new Vector3(878f, 0f, 30f)).transform.position);
        Assert.Equal(Lot(1), VehicleControl.List.Last().transform.position);
        // $500,000 minus $15,000 and $40,000.
        Assert.Equal("$445,000", game.Cash.text);
        // With both lots taken, every offer shows the blocked notice and every price button is
        // disabled.
        Assert.Equal(3, GUIRecorder.Controls.Count(c => c.Kind == "Label" && c.Text == "The vehicle lot is blocked."));
        Assert.All(GUIRecorder.Controls.Where(c => c.Text.StartsWith("$") && c.Kind == "Button"), c => Assert.False(c.Enabled));

        // Blocked lots make both the direct purchase and the reset no-ops: no dialog appears, the
        // count stays at 5 (3 placed, 2 bought) and the cash is unchanged.
        game.Purchase(VehicleControl.List.First());
        VehicleControl stuck = VehicleControl.List.First();
        game.ResetVehicle(stuck);
        EngineLoop.Step();
        Assert.Null(UI.ModalDialog.Instance);
        Assert.Equal(5, VehicleControl.List.Length);
        Assert.Equal(new Vector3(850f, 0f, 30f), stuck.transform.position);
        Assert.Equal("$445,000", game.Cash.text);
        Assert.Empty(Failures);
    }

    [Fact]
    public void DebtLimit_FollowsTheWealthOfStoragesHoldersAndVehicles() {
        game = NewGame(() => Find<Main>().startCash = 30000);
        Click(Button("Vehicles"));
        Click(Button("$30,000"));
        Click(Button("Yes"));
        Assert.Equal("$0", game.Cash.text);
        Click(c => c.Image == "btn_close");
        Click(Button("Next day"));

        // Truck stop 10,000 + its stack 2,000 + the truck's lane 1,500, warehouse 10,000 + its first
        // stack 2,000; vehicles 85,000 placed + 30,000 bought: 140,500 x 0.9 in whole thousands.
        RunUntil(() => Drawn(c => c.Kind == "Label" && c.Text == "Your cash is below zero. If it falls below $-126,000, the game is over."));
        Assert.Equal("Debt limit: $-126,000", game.Cash.tooltip);
        // The day change takes the $580 in vehicle costs from $0.
        Assert.Equal("$-580", game.Cash.text);
        Click(Button("Yes"));    // the dialog is the game's one: a next one waits for it
        Assert.Empty(Failures);
    }

    // ---- the player's steps ----

    /// <summary>The vehicle depot's spawn lot.</summary>
    static Vector3 Lot(int i) {
        // Lots are numbered in the child order of the VehicleList's spawn triggers.
        return Find<VehicleList>().GetComponentsInChildren<SpawnTrigger>()[i].transform.position;
    }

    /// <summary>A button in the rollout row of the named element.</summary>
    static GUIRecord InRow(string label, string image) {
        Rect row = GUIRecorder.Controls.First(c => c.Kind == "Label" && c.Text == label).Rect;
        // The first control with that image whose top lies within 40 px below the row label's top.
        return GUIRecorder.Controls.First(c => c.Image == image && c.Rect.y >= row.y && c.Rect.y < row.y + 40f);
    }

    /// <summary>The toggles of a storage window's holders, left to right: on for bought.</summary>
    static string[] Holders(string image) {
        // Sorted by x, so the states come out left to right.
        return GUIRecorder.Controls.Where(c => c.Kind == "Toggle" && c.Image == image).OrderBy(c => c.Rect.x).Select(c => c.State).ToArray();
    }

    static Storage Storage(Storage.Type type) {
        // Inside this class the name Storage refers to this method, so global:: is needed to reach
        // the type.
        return global::Storage.FindStorageOfType(type);
    }

    // ---- GUI ----

    /// <summary>A building's icon in the rollout (its world button carries its name too).</summary>
    static GUIRecord RolloutIcon(string image) {
        // Empty text tells the rollout icon apart from the world button with the same image.
        return GUIRecorder.Controls.First(c => c.Kind == "Button" && c.Image == image && c.Text == "");
    }
}
