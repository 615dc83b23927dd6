using UnityEngine;
using Xunit;

/// <summary>
/// The rules under the vehicle jobs on objects made here: outside a scene a component's Awake runs when
/// its object is first active, so the settings are made on an inactive object first.
/// </summary>
[Collection("Loca")]
public class VehicleRulesTests {
    public VehicleRulesTests() {
        EngineLoop.Reset();
        new GameObject("GameConfig").AddComponent<GameConfig>();
    }

    [Fact]
    public void ComponentControl_RampsAndClampsTheTargetVelocity_ZeroesItAndHoldsTheJoint_TurboDoublesTheRamp() {
        Rigidbody carrier = new GameObject("Carrier").AddComponent<Rigidbody>();
        GameObject part = new GameObject("Part");
        part.AddComponent<Rigidbody>();
        ConfigurableJoint joint = part.AddComponent<ConfigurableJoint>();
        joint.connectedBody = carrier;
        joint.yMotion = ConfigurableJointMotion.Limited;
        joint.linearLimit.limit = 2f;
        Vehicle.ComponentControl control = new Vehicle.ComponentControl { joint = joint, acceleration = 50f, velocity = 0.1f };
        float[] expected = { 0.02f, 0.06f, 0.1f };
        foreach (float velocity in expected) {
            control.Update(1f, 0.02f);
            control.FixedUpdate(0.02f);
            Assert.Equal(velocity, joint.targetVelocity.y, 4);
        }
        Assert.Equal(JointDriveMode.Velocity, joint.yDrive.mode);

        carrier.transform.position = new Vector3(0f, 1f, 0f);
        int steps = 0;
        while (joint.yDrive.mode == JointDriveMode.Velocity && steps++ < 100) {
            control.Update(0f, 0.02f);
            control.FixedUpdate(0.02f);
        }
        // change = -v / 0.7 a step until below 0.1: v is below 0.07 after 13 steps, held in the 14th.
        Assert.Equal(14, steps);
        Assert.Equal(Vector3.zero, joint.targetVelocity);
        Assert.Equal(1f, joint.targetPosition.y);
        Assert.Equal((1f + 1.98f) / 3.96f, control.JointValue, 4);

        // From the hold, Turbo doubles the ramp: change 2 at once, not 1.
        Input.SetButton("Turbo", true);
        control.Update(1f, 0.02f);
        control.FixedUpdate(0.02f);
        Assert.Equal(0.04f, joint.targetVelocity.y, 4);
        Assert.Equal(JointDriveMode.Velocity, joint.yDrive.mode);
    }

    [Fact]
    public void StackHolder_SlotPositions_FillOrder_PutRefusals_AndRemovalCompactsTheColumn() {
        StackHolder holder = Holder(2, 3, 2);
        Assert.True((new Vector3(3f, 2.9f, 7f) - holder.GetLocalPosition(1, 1, 1)).magnitude < 1e-5f);
        Logic.ContainerInstance[] c = new Logic.ContainerInstance[4];
        int[][] order = { new[] { 0, 0, 0 }, new[] { 1, 0, 0 }, new[] { 0, 0, 1 }, new[] { 1, 0, 1 } };
        for (int i = 0; i < 4; i++) {
            c[i] = new Logic.ContainerInstance(holder.container, 9, i, null);
            Assert.True(holder.FindEmpty(out int x, out int y, out int z));
            Assert.Equal(order[i], new[] { x, y, z });
            Assert.True(holder.Put(c[i], x, y, z));
        }
        Assert.False(holder.Put(c[0], 0, 1, 0));
        Assert.False(holder.Put(new Logic.ContainerInstance(holder.container, 9, 9, null), 0, 0, 0));
        Assert.True(holder.FindEmpty(out int ex, out int ey, out int ez));
        Assert.Equal(new[] { 0, 1, 0 }, new[] { ex, ey, ez });

        // Column (1,*,0): [B, D, -] after moving D on top of B; removing B lets D down.
        Assert.True(holder.Remove(c[3]));
        Assert.True(holder.Put(c[3], 1, 1, 0));
        Assert.True(holder.GetFreeStackPosition(holder.transform.TransformPoint(new Vector3(3.4f, 0f, 0.2f)), out int fx, out int fy, out int fz));
        Assert.Equal(new[] { 1, 2, 0 }, new[] { fx, fy, fz });
        Assert.True(holder.Remove(c[1]));
        Assert.Same(c[3], holder.GetAt(1, 0, 0));
        Assert.Null(holder.GetAt(1, 1, 0));
        Assert.Equal(holder.GetLocalPosition(1, 0, 0), c[3].ViewTarget.Transform.localPosition);
        Assert.Equal(3, holder.Count);
        Assert.False(holder.Remove(c[1]));

        // Column (0,*,0): [A, B, E]; removing E from the top leaves A and B in their slots.
        Logic.ContainerInstance e = new Logic.ContainerInstance(holder.container, 9, 4, null);
        Assert.True(holder.Put(c[1], 0, 1, 0) && holder.Put(e, 0, 2, 0));
        Assert.True(holder.Remove(e));
        Assert.Same(c[0], holder.GetAt(0, 0, 0));
        Assert.Same(c[1], holder.GetAt(0, 1, 0));
        Assert.Equal(4, holder.Count);
    }

    /// <summary>A holder of 20 ft containers at (10, 0, 20): pitch 3 x 2.7 x 7 above a 0.2 offset.</summary>
    static StackHolder Holder(int width, int height, int length) {
        GameObject visual = new GameObject("Dry20");
        visual.AddComponent<Rigidbody>();
        EngineLoop.MakePrefab(visual);
        GameObject go = new GameObject("Stack");
        go.SetActive(false);
        go.transform.position = new Vector3(10f, 0f, 20f);
        StackHolder holder = go.AddComponent<StackHolder>();
        holder.width = width;
        holder.height = height;
        holder.length = length;
        holder.spacing = new Vector2(0.5f, 1f);
        holder.heightOffset = 0.2f;
        holder.heightSpacing = 0.1f;
        holder.container = new Container { name = "Dry20", size = new Vector3(2.5f, 2.6f, 6f), visual = new[] { visual } };
        go.SetActive(true);
        return holder;
    }
}
