/*
 * Tests the vehicles with xUnit against a running game: the constructor starts a fresh tutorial
 * game for every test, inputs go in through Input, and EngineLoop advances the frames. Outcomes
 * are read off vehicle joints, wheels, stack holders and the GUI controls that GUIRecorder lists.
 * Private helpers build the player's moves: Place puts a vehicle and its hook at a pose, and Carry
 * uses Place twice with Connect presses to move a container into a slot. CraneWithContainer and
 * ArrivedContract set up a container to work on. Dispose fails the test if Failures holds
 * anything, then ends the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GUIEx;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The vehicles through the host's in-game scene: a new game is started from the menu, then the player
/// takes a vehicle, drives it and moves containers with it; input goes in through the stand-in's Input
/// and the arms' motion, which the stand-ins do not make, is set on the transforms.
/// </summary>
[Collection("Loca")]
public class VehiclesTests : IDisposable {
    /// <summary>
    /// Set once by NewGame in the constructor, so each test gets its own game.
    /// </summary>
    readonly IGameInterface game;

    public VehiclesTests() {
        // Start comes before NewGame; the lambda passed to NewGame runs against the scene that
        // Start prepared.
        Start();
        // The tutorial runs (its hints are heard), without its contract, which would close the market.
        game = NewGame(() => Find<CustomContract>().enabled = false, tutorial: true);
    }

    public void Dispose() {
        // Any failure the game recorded during the test fails it here, even if every assertion in
        // the test passed.
        Assert.Empty(Failures);
        End();
    }

    [Fact]
    public void TakeControl_ByClickOrRollout_CameraFollows_VehicleUIAndHelp_BackLeaves() {
        VehicleControl reacher = Vehicle("Reacher");
        // Aims one metre above the vehicle's origin. WorldToScreenPoint counts y from the bottom
        // of the screen and the mouse position counts it from the top, which is why y is flipped
        // on the next line.
        Vector3 screen = Camera.main.WorldToScreenPoint(reacher.transform.position + Vector3.up);
        Input.SetMousePosition(screen.x, Screen.height - screen.y);
        // The mouse rests over the vehicle for a dozen frames before the button goes down.
        EngineLoop.Run(12);
        // The button is held for exactly one step, so the game sees a single click.
        Input.SetMouseButton(0, true);
        EngineLoop.Step();
        Input.SetMouseButton(0, false);
        EngineLoop.Run(2);
        Assert.True(reacher.IsControlled);
        Assert.Equal(reacher.TPSCamera.position, Camera.main.transform.position);
        Assert.Contains(GUIRecorder.Controls, c => c.Image == "portrait_Reacher");
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Box" && c.Text == "None");
        Assert.Contains(GUIRecorder.Controls, c => c.Image == "target_marker");
        Press(KeyCode.F1);
        Assert.Contains(GUIRecorder.Controls, c => c.Image == "help_Reacher");

        // Back leaves the vehicle; its portrait disappears with the control.
        Press("Back");
        Assert.False(reacher.IsControlled);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Image == "portrait_Reacher");
        Click(Toggle("Vehicles"));
        // Gives the Vehicles rollout time to slide open before its icon is clicked.
        EngineLoop.Run(25);
        Click(c => c.Image == "icon_Forklifter");
        Assert.True(Vehicle("Forklifter").IsControlled);
        Assert.Contains(GUIRecorder.Controls, c => c.Image == "portrait_Forklifter");
        // The Forklifter's UI draws no target marker, unlike the Reacher's.
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Image == "target_marker");
    }

    [Fact]
    public void Drive_AxesMoveAndTurnIt_CameraBehind_ReleasedItBrakesToAStop_LightsToggle_OffStreetWarns() {
        // The cast gives access to motorizedWheels, which the brake and motor assertions read.
        WheelVehicleControl forklift = (WheelVehicleControl)Vehicle("Forklifter");
        Transform body = forklift.transform;
        Vector3 start = body.position;
        // Takes control directly, without the click route the first test exercises.
        game.ControlVehicle(forklift);
        Input.SetAxis("Vertical", 1f);
        Input.SetAxis("Horizontal", 1f);
        EngineLoop.Run(50);
        // Ahead under the motor torque, turned left by the negative steer angle, the camera on its marker behind.
        Assert.True(body.position.z - start.z > 1f && body.position.x < start.x);
        // A left turn makes the yaw go negative, and Unity reports it wrapped into the 270 to 359
        // range.
        Assert.InRange(body.eulerAngles.y, 270f, 359f);
        Assert.Equal(forklift.TPSCamera.position, Camera.main.transform.position);
        // The brake pedal fills the brake at 0.6/s; released, it rolls out and stands braked.
        Input.SetButton("Brake", true);
        EngineLoop.Run(11);
        Input.SetButton("Brake", false);
        // 0.012 per frame from a 0.6/s fill means one step lasts 0.02 s. The expected value is 200
        // × 10 × 0.012 = 24, which is ten increments of the full 200 torque, even though the
        // button was held for eleven steps.
        Assert.Equal(200f * 10 * 0.012f, forklift.motorizedWheels[0].brakeTorque, 2);
        Input.SetAxis("Vertical", 0f);
        Input.SetAxis("Horizontal", 0f);
        // With the pedal and the axes released, the brake climbs back to the full 200 that an
        // uncontrolled wheel holds.
        RunUntil(() => forklift.motorizedWheels[0].brakeTorque == 200f);
        Vector3 stopped = body.position;
        EngineLoop.Run(10);
        // Ten more frames with an exactly unchanged position show the vehicle is standing, not
        // creeping.
        Assert.Equal(stopped, body.position);

        Light light = forklift.GetComponentInChildren<Light>();
        Press("Lights");
        EngineLoop.Run(10);
        Assert.True(light.enabled && light.intensity > 0f);

        // Stopped astride the yard's edge (z 110): the front wheels on the terrain are half, not more, no warning.
        body.position = new Vector3(900f, 0f, 110f);
        body.rotation = Quaternion.identity;
        // 300 frames at 0.02 s is 6 s, longer than the 5 s warning delay, so the absence of a
        // warning here means none was started.
        EngineLoop.Run(300);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Text == "You left the street.");
        // Driven on north off the yard: all four wheels on the terrain, warned 5 s later.
        Input.SetAxis("Vertical", 1f);
        // Once z passes 111.5, all four wheels are off the yard; the timing below is measured from
        // this frame.
        RunUntil(() => body.position.z > 111.5f);
        EngineLoop.Run(240);
        // 240 frames is 4.8 s, just short of the 5 s delay.
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Text == "You left the street.");
        EngineLoop.Run(15);
        // Fifteen frames later, at 5.1 s, the warning is drawn.
        Assert.Contains(GUIRecorder.Controls, c => c.Text == "You left the street.");
    }

    [Fact]
    public void Crane_HookTracesContainer_ConnectPicksItUp_ReleaseStacksIt() {
        // The container sits in the rail terminal stack's slot (0,0,0), whose world position is
        // (900, 0, 70).
        CraneControl crane = CraneWithContainer(out StackHolder stack, out Logic.ContainerInstance container);

        // Up and back from rest ramp alike: the hook and the cabin start inside their travel.
        Input.SetAxis("UpDown", 1f);
        Input.SetAxis("FwdBack", -1f);
        EngineLoop.Run(5);
        Input.SetAxis("UpDown", 0f);
        Input.SetAxis("FwdBack", 0f);
        Assert.True(crane.hookMove.joint.targetVelocity.y > 0f);
        // The hook climbs at the same speed the cabin moves back, because both follow the same
        // ramp.
        Assert.Equal(-crane.cabinMove.joint.targetVelocity.z, crane.hookMove.joint.targetVelocity.y, 5);

        Transform hook = crane.GetComponentInChildren<ContainerHook>().transform;
        // 0.2 m off the slot in x. At 30 px per 0.75 m that comes to 8 px, the offset asserted for
        // the crosshair.
        hook.position = new Vector3(900.2f, 0f, 70f);
        EngineLoop.Run(2);
        // The crosshair moves 30 px for each tolerance (0.75) of offset.
        GUIRecord box = GUIRecorder.Controls.First(c => c.Kind == "Box" && c.Text == "7-1");
        GUIRecord crosshair = GUIRecorder.Controls.First(c => c.Image == "target_marker");
        Assert.Equal(box.Rect.x + 8f, crosshair.Rect.x, 2);
        Press("Connect");
        // Picking the container up removes it from the stack, and it now hangs from the hook's
        // transform.
        Assert.Equal(0, stack.Count);
        Assert.Same(hook, container.ViewTarget.Transform.parent);

        // 0.3 m off the next slot, (1,0,0) at (903, 0, 70), which is inside the 0.75 tolerance.
        hook.position = new Vector3(903f, 0f, 70.3f);
        EngineLoop.Run(2);
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Box" && c.Text == "Rail terminal: [1,0,0]");
        Press("Connect");
        Assert.Same(container, stack.GetAt(1, 0, 0));
        // Set down, the container snaps to the slot's exact position; the hook's 0.3 m offset in z
        // is dropped.
        Assert.Equal(new Vector3(903f, 0f, 70f), container.ViewTarget.Transform.position);
    }

    [Fact]
    public void Forklift_ForkTakesEnteringContainer_AndSetsItDownInRackSlot() {
        ForklifterControl forklift = (ForklifterControl)Vehicle("Forklifter");
        StackHolder rack = Find("Rack").GetComponent<RackTrigger>().stackHolder;
        // Built from the rack's own container kind, so the rack accepts it.
        Logic.ContainerInstance container = new Logic.ContainerInstance(rack.container, 7, 1, null);
        rack.Put(container, 0, 0, 0);
        Transform box = container.ViewTarget.Transform;
        game.ControlVehicle(forklift);

        // Fork under the container, then both lifted and carried to the next slot, then the fork backs out.
        forklift.transform.position = box.position + new Vector3(0f, 0.3f, -3.5f);
        EngineLoop.Run(2);
        forklift.transform.position += Vector3.up;
        box.position += Vector3.up;
        EngineLoop.Run(2);
        // Lifting the fork and the container together by 1 m takes the container out of the rack.
        Assert.Equal(0, rack.Count);
        // In this rack, 3 m along x is one slot over; the metre lowered brings the container back
        // to floor level.
        forklift.transform.position += new Vector3(3f, -1f, 0f);
        box.position += new Vector3(3f, -1f, 0f);
        EngineLoop.Run(2);
        forklift.transform.position += new Vector3(0f, 0f, -4f);
        EngineLoop.Run(2);
        // Backing the fork 4 m out releases the container into the slot beneath it, (1,0,0).
        Assert.Same(container, rack.GetAt(1, 0, 0));

        // Still inside the rack, the fork takes it again and sets it down in the slot beside.
        forklift.transform.position += new Vector3(0f, 0f, 4f);
        EngineLoop.Run(2);
        forklift.transform.position += new Vector3(3f, 0f, 0f);
        box.position += new Vector3(3f, 0f, 0f);
        EngineLoop.Run(2);
        forklift.transform.position += new Vector3(0f, 0f, -4f);
        EngineLoop.Run(2);
        Assert.Same(container, rack.GetAt(2, 0, 0));

        // A container without a contract on the first slot: the fork backing out of it lets it go.
        GameObject bare = (GameObject)UnityEngine.Object.Instantiate(rack.container.visual[0]);
        bare.AddComponent<ContainerObject>();
        // Only the world position of slot (0,0,0) is used; its rotation is discarded.
        rack.GetWorldTransform(0, 0, 0, out Vector3 first, out Quaternion _);
        bare.transform.position = first;
        forklift.transform.position = first + new Vector3(0f, 0.3f, -3.5f);
        EngineLoop.Run(2);
        forklift.transform.position += new Vector3(0f, 0f, -4f);
        EngineLoop.Run(2);
        // Backing out leaves nothing connected, so a bare container is never carried away.
        Assert.False(forklift.GetComponentInChildren<ContainerFork>().IsConnected);
    }

    [Fact]
    public void Collision_AboveThreshold_DamagesCargoPlaysTheCrashAndWarns_BelowDoesNothing() {
        CraneControl crane = CraneWithContainer(out StackHolder stack, out Logic.ContainerInstance container);
        crane.GetComponentInChildren<ContainerHook>().transform.position = new Vector3(900f, 0f, 70f);
        EngineLoop.Run(2);
        Press("Connect");

        // Printed captures what the collision writes. The velocity (3, 1, 2) has magnitude √14 ≈
        // 3.7, below the threshold, so nothing is printed, damaged or warned.
        string heard = Printed(() => Collide(crane, container, new Vector3(3f, 1f, 2f)));
        Assert.Equal(1f, container.Condition);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Text.StartsWith("Careful!"));
        Assert.Equal("", heard);
        // The velocity (9, 0, 12) has magnitude 15, above the threshold: a crash clip plays and
        // the cargo loses 10% condition, dropping from 1 to 0.9.
        heard = Printed(() => Collide(crane, container, new Vector3(9f, 0f, 12f)));
        Assert.Contains("PlayClipAtPoint: crash at (900.0, 0.0, 70.0)", heard);
        Assert.Equal(0.9f, container.Condition, 4);
        Assert.Contains(GUIRecorder.Controls, c => c.Text == "A container was damaged. Condition: 90%");
        Assert.Contains(GUIRecorder.Controls, c => c.Text.StartsWith("Careful!"));
    }

    [Fact]
    public void DamagedContainerGone_ItsWarningLeaves_TheOthersStayAtTheScreensBottom() {
        CraneControl crane = CraneWithContainer(out StackHolder stack, out Logic.ContainerInstance container);
        crane.GetComponentInChildren<ContainerHook>().transform.position = new Vector3(900f, 0f, 70f);
        EngineLoop.Run(2);
        Press("Connect");
        Collide(crane, container, new Vector3(9f, 0f, 12f));
        // Destroying the damaged container takes its damage notice away; the general warning
        // remains.
        container.Destroy(false);
        EngineLoop.Run(2);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Text.StartsWith("A container was damaged"));
        // With the notice gone, the warning that remains sits flush with the bottom edge of the
        // screen.
        Assert.Equal(Screen.height, GUIRecorder.Controls.Single(c => c.Text.StartsWith("Careful!")).Rect.yMax);
    }

    [Fact]
    public void LocationList_Invalidated_IsRebuiltWhenAVehicleLooksForItsLocation() {
        ReacherControl reacher = (ReacherControl)Vehicle("Reacher");
        game.ControlVehicle(reacher);
        EngineLoop.Run(2);
        // The list is rebuilt when the next location lookup runs, so moving to (870, 0, 50)
        // resolves to the Warehouse.
        VehicleControl.InvalidateLocationList();
        reacher.transform.position = new Vector3(870f, 0f, 50f);
        EngineLoop.Run(2);
        Assert.Equal("Warehouse", reacher.Location.name);
    }

    [Fact]
    public void Tooltip_ShowsTheContainersTask_AMisplacedOneIsReset_AKnockedOneStraightened() {
        Logic.Contract contract = ArrivedContract(out QueueHolder queue);
        ContainerObject box = Box(contract, 0);
        ReacherControl reacher = (ReacherControl)Vehicle("Reacher");
        game.ControlVehicle(reacher);
        // Picks up the contract's first container from where the truck left it.
        Transform hook = Place(reacher, box.Position, box.transform.rotation);
        Press("Connect");
        reacher.transform.position = new Vector3(837f, 0f, 44f);
        // Sets it down at (845, 0, 50), which is no valid place for it, so the day counts as
        // unfinished and misplaced.
        hook.position = new Vector3(845f, 0f, 50f);
        EngineLoop.Run(2);
        Press("Connect");
        Assert.Equal(Main.DayState.UnfinishedAndMisplaced, game.DayState);

        Hover(box);
        // The tooltip opens with the contract's ID on its own line and ends with the condition.
        Assert.Contains(GUIRecorder.Controls, c => c.Text.StartsWith(contract.ID + "\n") && c.Text.EndsWith("Condition: 100%"));
        // The container was set down upright, so Straighten has nothing to do and is greyed out.
        Assert.False(GUIRecorder.Controls.First(c => c.Text == "Straighten").Enabled);
        Click(c => c.Text == "Reset" && c.Enabled);
        // Reset puts the container back into the truck's queue.
        Assert.Same(queue, box.StackHolder);

        box.transform.rotation = Quaternion.Euler(0f, 120f, 0f);
        reacher.transform.position = new Vector3(827f, 0f, 52f);
        // The Reacher is moved and turned to face the container, so the hover below lands on it.
        reacher.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Hover(box);
        Click(c => c.Text == "Straighten" && c.Enabled);
        // Straighten sets the container's local rotation back to identity.
        Assert.Equal(Quaternion.identity, box.transform.localRotation);
    }

    [Fact]
    public void Tooltip_ATimedTasksCountdown_ThenItsDoneMarker_InTheTopRightCorner() {
        Logic.Contract contract = ArrivedContract(out QueueHolder queue);
        ContainerObject box = Box(contract, 0);
        ReacherControl reacher = (ReacherControl)Vehicle("Reacher");
        game.ControlVehicle(reacher);
        Hover(box);
        // An m:ss countdown label is drawn in the tooltip's top-right corner while the task is
        // still running.
        Assert.True(InTooltipCorner(c => c.Kind == "Label" && Regex.IsMatch(c.Text, @"^\d+:\d\d$")));

        // The first stack of the storage the truck's queue belongs to.
        StackHolder stack = queue.ParentStorage.StackHolder[0];
        Carry(reacher, box, stack, 0, 0, 0);
        Carry(reacher, Box(contract, 1), stack, 1, 0, 0);
        // Both containers stacked completes the unload task, and the day turns Ok.
        RunUntil(() => game.DayState == Main.DayState.Ok);
        // Taken again and set down beside the stack: still done, and Straighten greyed does not grey the marker.
        Transform hook = Place(reacher, box.Position, box.transform.rotation);
        Press("Connect");
        hook.position = new Vector3(845f, 0f, 50f);
        EngineLoop.Run(2);
        Press("Connect");
        Hover(box);
        Assert.False(GUIRecorder.Controls.First(c => c.Text == "Straighten").Enabled);
        Assert.True(InTooltipCorner(c => c.Kind == "Box" && c.Image == "icon_ok" && c.Enabled));
    }

    [Fact]
    public void Loop_AContractsContainersUnloadedIntoAStackAndLoadedOntoTheirDeparture_ThePaidContract() {
        Logic.Contract contract = ArrivedContract(out QueueHolder queue);
        ReacherControl reacher = (ReacherControl)Vehicle("Reacher");
        game.ControlVehicle(reacher);
        StackHolder stack = queue.ParentStorage.StackHolder[0];
        Carry(reacher, Box(contract, 0), stack, 0, 0, 0);
        // The task line counts stacked containers against the contract's two.
        Assert.Contains(GUIRecorder.Controls, c => c.Text == "Unload 20 ft container from Truck: 1 / 2");
        Carry(reacher, Box(contract, 1), stack, 1, 0, 0);
        RunUntil(() => game.DayState == Main.DayState.Ok);

        Press("Back");
        while (game.Day < contract.GetContainerList()[0].Departure.day) NextDay();
        RunUntil(() => queue.HasTransporterArrived);
        game.ControlVehicle(reacher);
        Carry(reacher, Box(contract, 0), queue, 0, 0, 0);
        // The two containers are loaded one behind the other in the queue, along z.
        Carry(reacher, Box(contract, 1), queue, 0, 0, 1);
        RunUntil(() => game.DayState == Main.DayState.Ok);
        Press("Back");
        List<string> finance = NextDay();
        // In the finance list, the contract's text is followed by the amount it paid.
        int i = finance.IndexOf(contract.FinanceText);
        Assert.Equal(LocaMgr.Format("Text.Currency", contract.Money), finance[i + 1]);
        // Once paid, the contract leaves the active list.
        Assert.Empty(game.ActiveContracts);
    }

    [Fact]
    public void Hook_TakesOnlyAContainerOfItsKind_WithinPositionAndYawTolerance() {
        CraneControl crane = CraneWithContainer(out StackHolder stack, out Logic.ContainerInstance container);
        ContainerHook hook = crane.GetComponentInChildren<ContainerHook>();
        // A different Container object of the same size and look, so only its kind differs.
        Container other = new Container { name = "Other", size = stack.container.size, visual = stack.container.visual };
        // The stack now holds two containers: the crane's kind at (0,0,0) and the other kind at
        // (1,0,0).
        stack.Put(new Logic.ContainerInstance(other, 7, 2, null), 1, 0, 0);
        // 0.8 off, 4 degrees off, at the free slot a layer above it: traced, not taken; the other kind: only
        // the slot above it named; 0.7 and 2 degrees off: taken.
        Assert.False(TakeAt(hook, new Vector3(900.8f, 0f, 70f), 90f, "7-1"));
        Assert.False(TakeAt(hook, new Vector3(900f, 0f, 70f), 94f, "7-1"));
        Assert.False(TakeAt(hook, new Vector3(900f, 2.7f, 70f), 90f, "7-1"));
        Assert.False(TakeAt(hook, new Vector3(903f, 0f, 70f), 90f, "Rail terminal: [1,1,0]"));
        Assert.True(TakeAt(hook, new Vector3(900.7f, 0.7f, 69.3f), 92f, "7-1"));
        // Two were put and the one taken is gone, leaving 1; none of the refused attempts removed
        // anything.
        Assert.Equal(1, stack.Count);
    }

    [Fact]
    public void StackHolder_CustomSlotsForSomeOnly_TheOthersAreTracedAndFoundOnTheGrid() {
        // A warehouse stack of 2 x 2 x 1 slots whose (1,0,0) alone has its own transform, 10 m off the grid.
        GameObject go = new GameObject("Custom");
        go.SetActive(false);
        go.transform.parent = Find("Warehouse").transform;
        go.transform.position = new Vector3(900f, 0f, 0f);
        StackHolder holder = go.AddComponent<StackHolder>();
        holder.width = 2;
        holder.height = 2;
        holder.length = 1;
        holder.spacing = new Vector2(0.5f, 1f);
        holder.heightSpacing = 0.1f;
        holder.container = Find("Rack").GetComponent<RackTrigger>().stackHolder.container;
        Transform own = new GameObject("Slot").transform;
        own.parent = go.transform;
        own.position = new Vector3(903f, 0f, 10f);
        // Only x is set, so this entry covers slot (1,0,0), with y and z left at their defaults.
        go.AddComponent<ContainerPosition>().customTransform = new[] { new ContainerPosition.CustomTransform { parent = own, x = 1 } };
        go.SetActive(true);

        Assert.True(holder.GetFreeStackPosition(new Vector3(900.2f, 0f, 0f), out int x, out int y, out int z));
        Assert.Equal(new[] { 0, 0, 0 }, new[] { x, y, z });
        Assert.True(holder.Trace(new Vector3(900.2f, 0f, 0f), out Vector4 offset, out string name));
        // Slot (0,0,0) has no transform of its own, so the trace snaps to the grid origin (900, 0,
        // 0) and the offset from the 0.2 m is dropped.
        Assert.Equal(("Warehouse: [0,0,0]", new Vector4(900f, 0f, 0f, 0f)), (name, offset));
        // Its own slot taken, the one above it has no transform of its own: the grid's.
        Assert.True(holder.Put(new Logic.ContainerInstance(holder.container, 7, 1, null), 1, 0, 0));
        // Tracing at the custom slot's position now finds the free slot above it.
        Assert.True(holder.Trace(own.position, out offset, out name));
        holder.GetWorldTransform(1, 1, 0, out Vector3 above, out Quaternion _);
        // That slot above, (1,1,0), has no custom transform, so its position comes from the grid.
        Assert.Equal(("Warehouse: [1,1,0]", (Vector4)above), (name, offset));
    }

    [Fact]
    public void Wheels_UncontrolledBrakeFully_TorqueClampsAndDecays_OpposingInputWhileMovingBrakes() {
        WheelVehicleControl forklift = (WheelVehicleControl)Vehicle("Forklifter");
        // Before anyone takes control, the wheel holds the full 200 brake torque.
        Assert.Equal(200f, forklift.motorizedWheels[0].brakeTorque);
        game.ControlVehicle(forklift);
        Input.SetAxis("Vertical", 1f);
        EngineLoop.Run(30);
        // After 30 frames at full throttle, the motor torque has reached its 200 clamp.
        Assert.Equal(200f, forklift.motorizedWheels[0].motorTorque);
        Input.SetAxis("Vertical", 0f);
        EngineLoop.Run(2);
        // Two frames after the throttle is released, the torque has decayed to 8 below the clamp.
        Assert.Equal(192f, forklift.motorizedWheels[0].motorTorque, 3);
        // Against the motion the brake fills at 10/s.
        Input.SetAxis("Vertical", -1f);
        EngineLoop.Run(3);
        // 0.4 of the full 200 is two fills of 0.2 each, which is 10/s over a 0.02 s step.
        Assert.Equal(200f * 0.4f, forklift.motorizedWheels[0].brakeTorque, 2);
    }

    [Fact]
    public void ArmInputs_DriveTheirParts_ModifySwitchesLiftToTiltAndBoomToExtension() {
        ForklifterControl forklift = (ForklifterControl)Vehicle("Forklifter");
        game.ControlVehicle(forklift);
        Input.SetAxis("UpDown", 1f);
        EngineLoop.Run(3);
        Assert.True(forklift.forkLift.joint.targetVelocity.y > 0f && forklift.forkLift2.joint.targetVelocity.y > 0f);
        Assert.Equal(0f, forklift.forkTilt.joint.targetAngularVelocity.x);
        // Modify stays held into the Reacher section below, until it is released further down.
        Input.SetButton("Modify", true);
        EngineLoop.Run(3);
        Assert.True(forklift.forkTilt.joint.targetAngularVelocity.x > 0f);

        // Down and right from rest ramp alike: every part starts inside its travel.
        ReacherControl reacher = (ReacherControl)Vehicle("Reacher");
        game.ControlVehicle(reacher);
        // These axes stay set for the Reacher and then the SaddleCarrier; with Modify still held,
        // the Reacher moves its side and extractor, not its rotator.
        Input.SetAxis("UpDown", -1f);
        Input.SetAxis("LeftRight", 1f);
        EngineLoop.Run(3);
        Assert.True(reacher.side.joint.targetVelocity.x > 0f);
        Assert.Equal(-reacher.side.joint.targetVelocity.x, reacher.extractor.joint.targetVelocity.z, 5);
        Assert.Equal(Vector3.zero, reacher.rotator.joint.targetAngularVelocity);
        Input.SetButton("Modify", false);
        EngineLoop.Run(3);
        // With Modify released, the same axes move the rotator and the hand instead.
        Assert.True(reacher.rotator.joint.targetAngularVelocity.x < 0f && reacher.hand.joint.targetAngularVelocity.y > 0f);

        SaddleCarrierControl carrier = (SaddleCarrierControl)Vehicle("SaddleCarrier");
        game.ControlVehicle(carrier);
        // The UpDown and LeftRight axes still set from above now drive the carrier's hook.
        EngineLoop.Run(3);
        Assert.True(carrier.hookLeftRight.joint.targetVelocity.x > 0f);
        Assert.Equal(-carrier.hookLeftRight.joint.targetVelocity.x, carrier.hookUpDown.joint.targetVelocity.y, 5);
    }

    /// <summary>Traces with the hook at that pose, then connects: whether it took the container.</summary>
    static bool TakeAt(ContainerHook hook, Vector3 position, float yaw, string expectedName) {
        hook.transform.position = position;
        hook.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        Assert.True(hook.Trace(out Vector4 offset, out string name));
        Assert.Equal(expectedName, name);
        hook.ToggleConnection();
        return hook.IsConnected;
    }

    /// <summary>The first offer accepted and the next day begun, until its truck has brought its containers.</summary>
    Logic.Contract ArrivedContract(out QueueHolder queue) {
        AcceptOffers();
        Logic.Contract contract = game.ActiveContracts[0];
        NextDay();
        queue = Find<StreetTransport>().GetComponentInChildren<QueueHolder>();
        // A lambda cannot use an out parameter, so RunUntil waits on this local copy instead.
        QueueHolder arriving = queue;
        RunUntil(() => arriving.HasTransporterArrived);
        return contract;
    }

    /// <summary>With the vehicle, from where the container is to the holder's slot.</summary>
    static void Carry(VehicleControl vehicle, ContainerObject box, StackHolder target, int x, int y, int z) {
        Place(vehicle, box.Position, box.transform.rotation);
        Press("Connect");
        target.GetWorldTransform(x, y, z, out Vector3 position, out Quaternion rotation);
        Place(vehicle, position, rotation);
        Press("Connect");
        Assert.Same(box.ContainerInstance, target.GetAt(x, y, z));
    }

    /// <summary>The vehicle there, turned along the container or slot, its hook on the floor centre.</summary>
    static Transform Place(VehicleControl vehicle, Vector3 position, Quaternion rotation) {
        // The rotation is set before the position. The body goes to ground level at the target's x
        // and z, while the hook goes to the target's exact position.
        vehicle.transform.rotation = rotation;
        vehicle.transform.position = new Vector3(position.x, 0f, position.z);
        Transform hook = vehicle.GetComponentInChildren<ContainerHook>().transform;
        hook.position = position;
        // Two frames let the hook trace the new pose before Connect is pressed.
        EngineLoop.Run(2);
        return hook;
    }

    /// <summary>The mouse over the container (as the camera sees it after a frame) past the tooltip's delay.</summary>
    static void Hover(ContainerObject box) {
        // One step first, so the camera has settled before the container is projected to the
        // screen.
        EngineLoop.Step();
        // Aims 1.3 m above the container's position, with y flipped from bottom-up screen space to
        // top-down mouse space.
        Vector3 screen = Camera.main.WorldToScreenPoint(box.Position + 1.3f * Vector3.up);
        Input.SetMousePosition(screen.x, Screen.height - screen.y);
        // Forty frames keep the mouse still until the tooltip appears.
        EngineLoop.Run(40);
    }

    /// <summary>Whether such a control is drawn in the top-right corner of the tooltip's task line.</summary>
    static bool InTooltipCorner(Func<GUIRecord, bool> match) {
        // Exactly one Group must be drawn; it is the task line's frame.
        Rect line = GUIRecorder.Controls.Single(c => c.Kind == "Group").Rect;
        // The edges are compared exactly, so the control must be flush with the line's right edge
        // and top.
        return GUIRecorder.Controls.Any(c => match(c) && c.Rect.xMax == line.xMax && c.Rect.y == line.y);
    }

    static ContainerObject Box(Logic.Contract contract, int index) {
        // The contract's container list is indexed in order; its view object is cast to the
        // scene's ContainerObject.
        return (ContainerObject)contract.GetContainerList()[index].ViewTarget;
    }

    /// <summary>The rail terminal bought (its crane comes with it), a container in its stack's first slot,
    /// the player in the crane.</summary>
    CraneControl CraneWithContainer(out StackHolder stack, out Logic.ContainerInstance container) {
        // Buying the terminal also brings its crane, which Vehicle can then find by name.
        Buy("Rail terminal");
        EngineLoop.Run(2);
        CraneControl crane = (CraneControl)Vehicle("Crane");
        stack = crane.Location.StackHolder[0];
        container = new Logic.ContainerInstance(stack.container, 7, 1, null);
        stack.Put(container, 0, 0, 0);
        game.ControlVehicle(crane);
        return crane;
    }

    /// <summary>One collision with a contact on the vehicle's body, sent to the vehicle and its cargo.</summary>
    static void Collide(VehicleControl vehicle, Logic.ContainerInstance cargo, Vector3 velocity) {
        // A collision built by hand, with one contact at the vehicle's origin on its box collider
        // and the given relative velocity.
        Collision collision = new Collision(new[] { new ContactPoint(vehicle.transform.position, vehicle.GetComponent<BoxCollider>()) }, velocity);
        Send(vehicle, "OnCollisionEnter", collision);
        // The cargo's view object receives the same collision, so both the vehicle's handler and
        // the container's handler run.
        Send((Component)cargo.ViewTarget, "OnCollisionEnter", collision);
        EngineLoop.Run(2);
    }

    static void Send(Component target, string message, object argument) {
        // Walks from the concrete type toward the base types, since a message handler may be
        // private and declared on an ancestor; DeclaredOnly looks at one level per step. If no
        // type declares the method, nothing is called.
        for (Type type = target.GetType(); type != null; type = type.BaseType) {
            MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (method != null) {
                // Calls only the first match found, the most derived one.
                method.Invoke(target, new[] { argument });
                return;
            }
        }
    }

    static VehicleControl Vehicle(string name) {
        return Find(name).GetComponent<VehicleControl>();
    }

    static void Press(string button) {
        Input.SetButton(button, true);
        EngineLoop.Step();
        Input.SetButton(button, false);
        // After the release, two frames let the press take effect before the caller asserts.
        EngineLoop.Run(2);
    }

    static void Press(KeyCode key) {
        Input.SetKey(key, true);
        EngineLoop.Step();
        Input.SetKey(key, false);
        EngineLoop.Run(2);
    }
}
