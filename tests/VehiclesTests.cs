using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GUIEx;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The vehicles through the host's in-game scene: a new game is started from the menu, then the player
/// takes a vehicle, drives it and moves containers with it; input goes in through the stand-in's Input
/// and motion, which the stand-in's physics does not make, is set on the transforms.
/// </summary>
[Collection("Loca")]
public class VehiclesTests : IDisposable {
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly List<string> failures = new List<string>();
    readonly IGameInterface game;

    public VehiclesTests() {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
        EngineLoop.Reset();
        EngineLoop.Log += (condition, stackTrace, type) => {
            if (type == LogType.Exception || type == LogType.Error) failures.Add(condition + stackTrace);
        };
        Scenes.Register();
        EngineLoop.LoadScene(Scenes.Menu);
        EngineLoop.Run(30);
        Click(c => c.Text == "New game");
        EngineLoop.Run(60);
        Click(c => c.Image == "btn_close");
        game = (IGameInterface)UnityEngine.Object.FindObjectOfType(typeof(Main));
    }

    public void Dispose() {
        Assert.Empty(failures);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void TakeControl_ByClickOrRollout_CameraFollows_VehicleUIAndHelp_BackLeaves() {
        VehicleControl reacher = Vehicle("Reacher");
        Vector3 screen = Camera.main.WorldToScreenPoint(reacher.transform.position + Vector3.up);
        Input.SetMousePosition(screen.x, Screen.height - screen.y);
        EngineLoop.Run(12);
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

        Press("Back");
        Assert.False(reacher.IsControlled);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Image == "portrait_Reacher");
        Click(c => c.Kind == "Toggle" && c.Text == "Vehicles");
        EngineLoop.Run(25);
        Click(c => c.Image == "icon_Forklifter");
        Assert.True(Vehicle("Forklifter").IsControlled);
        Assert.Contains(GUIRecorder.Controls, c => c.Image == "portrait_Forklifter");
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Image == "target_marker");
    }

    [Fact]
    public void Drive_AxesGiveTorqueSteerAndBrake_LightsToggle_OffStreetWarns() {
        WheelVehicleControl forklift = (WheelVehicleControl)Vehicle("Forklifter");
        game.ControlVehicle(forklift);
        Input.SetAxis("Vertical", 1f);
        Input.SetAxis("Horizontal", 1f);
        EngineLoop.Run(10);
        // Torque grows 400/s, steer 1 a frame (sign inverted); the wheels get them in the next FixedUpdate.
        Assert.Equal(72f, forklift.motorizedWheels[0].motorTorque, 3);
        Assert.Equal(-9f, forklift.steeringWheels[1].steerAngle, 3);
        Assert.Equal(0f, forklift.steeringWheels[0].motorTorque);
        // The brake held while uncontrolled is let go at 3/s.
        Assert.Equal(200f * (1f - 9 * 0.06f), forklift.motorizedWheels[1].brakeTorque, 2);
        Input.SetAxis("Vertical", 0f);
        Input.SetAxis("Horizontal", 0f);
        forklift.GetComponent<Rigidbody>().velocity = 4f * forklift.transform.forward;
        EngineLoop.Run(30);
        Input.SetButton("Brake", true);
        EngineLoop.Run(11);
        Input.SetButton("Brake", false);
        Assert.Equal(200f * 10 * 0.012f, forklift.motorizedWheels[0].brakeTorque, 2);

        Light light = forklift.GetComponentInChildren<Light>();
        Press("Lights");
        EngineLoop.Run(10);
        Assert.True(light.enabled && light.intensity > 0f);

        forklift.transform.position = new Vector3(900f, 0f, 150f);
        EngineLoop.Run(240);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Text == "You left the street.");
        EngineLoop.Run(15);
        Assert.Contains(GUIRecorder.Controls, c => c.Text == "You left the street.");
    }

    [Fact]
    public void Crane_HookTracesContainer_ConnectPicksItUp_ReleaseStacksIt() {
        CraneControl crane = CraneWithContainer(out StackHolder stack, out Logic.ContainerInstance container);

        Input.SetAxis("UpDown", -1f);
        EngineLoop.Run(5);
        float slow = crane.hookMove.joint.targetVelocity.y;
        Input.SetButton("Turbo", true);
        EngineLoop.Run(5);
        Input.SetButton("Turbo", false);
        Input.SetAxis("UpDown", 0f);
        Assert.True(slow < 0f && crane.hookMove.joint.targetVelocity.y < 3f * slow);

        Transform hook = crane.GetComponentInChildren<ContainerHook>().transform;
        hook.position = new Vector3(900.2f, 0f, 70f);
        EngineLoop.Run(2);
        // The crosshair moves 30 px for each tolerance (0.75) of offset.
        GUIRecord box = GUIRecorder.Controls.First(c => c.Kind == "Box" && c.Text == "7-1");
        GUIRecord crosshair = GUIRecorder.Controls.First(c => c.Image == "target_marker");
        Assert.Equal(box.Rect.x + 8f, crosshair.Rect.x, 2);
        Press("Connect");
        Assert.Equal(0, stack.Count);
        Assert.Same(hook, container.ViewTarget.Transform.parent);

        hook.position = new Vector3(903f, 0f, 70.3f);
        EngineLoop.Run(2);
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Box" && c.Text == "Rail terminal: [1,0,0]");
        Press("Connect");
        Assert.Same(container, stack.GetAt(1, 0, 0));
        Assert.Equal(new Vector3(903f, 0f, 70f), container.ViewTarget.Transform.position);
    }

    [Fact]
    public void Forklift_ForkTakesEnteringContainer_AndSetsItDownInRackSlot() {
        ForklifterControl forklift = (ForklifterControl)Vehicle("Forklifter");
        StackHolder rack = InputScript.Find("RackTrigger").GetComponent<RackTrigger>().stackHolder;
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
        Assert.Equal(0, rack.Count);
        forklift.transform.position += new Vector3(3f, -1f, 0f);
        box.position += new Vector3(3f, -1f, 0f);
        EngineLoop.Run(2);
        forklift.transform.position += new Vector3(0f, 0f, -4f);
        EngineLoop.Run(2);
        Assert.Same(container, rack.GetAt(1, 0, 0));
    }

    [Fact]
    public void Collision_AboveThreshold_DamagesCargoAndWarns_BelowDoesNothing() {
        CraneControl crane = CraneWithContainer(out StackHolder stack, out Logic.ContainerInstance container);
        crane.GetComponentInChildren<ContainerHook>().transform.position = new Vector3(900f, 0f, 70f);
        EngineLoop.Run(2);
        Press("Connect");

        Collide(crane, container, new Vector3(3f, 1f, 2f));
        Assert.Equal(1f, container.Condition);
        Assert.DoesNotContain(GUIRecorder.Controls, c => c.Text.StartsWith("Careful!"));
        Collide(crane, container, new Vector3(9f, 0f, 12f));
        Assert.Equal(0.9f, container.Condition, 4);
        Assert.Contains(GUIRecorder.Controls, c => c.Text == "A container was damaged. Condition: 90%");
        Assert.Contains(GUIRecorder.Controls, c => c.Text.StartsWith("Careful!"));
    }

    [Fact]
    public void LocationList_Invalidated_IsRebuiltWhenAVehicleLooksForItsLocation() {
        ReacherControl reacher = (ReacherControl)Vehicle("Reacher");
        game.ControlVehicle(reacher);
        EngineLoop.Run(2);
        VehicleControl.InvalidateLocationList();
        reacher.transform.position = new Vector3(870f, 0f, 50f);
        EngineLoop.Run(2);
        Assert.Equal("Warehouse", reacher.Location.name);
    }

    /// <summary>The rail terminal bought (its crane comes with it), a container in its stack's first slot,
    /// the player in the crane.</summary>
    CraneControl CraneWithContainer(out StackHolder stack, out Logic.ContainerInstance container) {
        Click(c => c.Text == "Rail terminal");
        Click(c => c.Text == "Buy");
        Click(c => c.Text == "Yes");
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
        Collision collision = new Collision(new[] { new ContactPoint(vehicle.transform.position, vehicle.GetComponent<BoxCollider>()) }, velocity);
        Send(vehicle, "OnCollisionEnter", collision);
        Send((Component)cargo.ViewTarget, "OnCollisionEnter", collision);
        EngineLoop.Run(2);
    }

    static void Send(Component target, string message, object argument) {
        for (Type type = target.GetType(); type != null; type = type.BaseType) {
            MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (method != null) {
                method.Invoke(target, new[] { argument });
                return;
            }
        }
    }

    static VehicleControl Vehicle(string name) {
        return InputScript.Find(name).GetComponent<VehicleControl>();
    }

    static void Press(string button) {
        Input.SetButton(button, true);
        EngineLoop.Step();
        Input.SetButton(button, false);
        EngineLoop.Run(2);
    }

    static void Press(KeyCode key) {
        Input.SetKey(key, true);
        EngineLoop.Step();
        Input.SetKey(key, false);
        EngineLoop.Run(2);
    }

    static void Click(Func<GUIRecord, bool> match) {
        Vector2 center = GUIRecorder.Controls.First(match).Center;
        Input.SetMousePosition(center.x, center.y);
        Input.SetMouseButton(0, true);
        EngineLoop.Step();
        Input.SetMouseButton(0, false);
        EngineLoop.Step();
    }
}
