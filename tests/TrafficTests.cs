using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Traffic: the town cars, walkers and street lights of the host's in-game scene, then the rules of
/// tracks, the street graph and the transports' stops, on small scenes of their own.
/// </summary>
[Collection("Loca")]
public class TrafficTests : IDisposable {
    public void Dispose() {
        End();
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True((expected - actual).magnitude < tolerance, expected + " != " + actual);

    static T Piece<T>(Transform parent, Vector3 position, float heading, float length, float angle = 0f, float speed = 1f) where T : Segment {
        GameObject go = Host.Make.Object("Piece", parent, position);
        go.transform.rotation = Quaternion.Euler(0f, heading, 0f);
        T segment = go.AddComponent<T>();
        segment.length = length;
        segment.angle = angle;
        segment.speed = speed;
        return segment;
    }

    /// <summary>The truck stop's queue holder calls its truck: it drives its street path to the stop at
    /// the start of the third piece (130 along), reports Arrived, and once released drives to the end
    /// of the path and is put away.</summary>
    [Fact]
    public void Truck_ArrivesAtTheTruckStopAndLeaves() {
        StartInGame();
        Transport truck = Find("Truck").GetComponent<Transport>();
        QueueHolder queue = truck.GetComponentInChildren<QueueHolder>();
        Arrive(truck, queue);
        Near(new Vector3(830f, 0f, 40f), truck.transform.position, 0.02f);
        Leave(truck, queue);
        Assert.True(truck.transform.position.x > 990f, "left at " + truck.transform.position);
        Assert.Empty(Failures);
    }

    /// <summary>The train depot's train: its waggon runs on its axles to the waiting distance (the front
    /// axle 330 along the rails), then leaves to the rails' end, where the axles are put away.</summary>
    [Fact]
    public void Train_ArrivesAtTheTrainDepotAndLeaves() {
        StartInGame();
        Transport train = Find("Train").GetComponent<Transport>();
        QueueHolder queue = train.GetComponentInChildren<QueueHolder>();
        Transform front = Find("FrontAxle").transform;
        Arrive(train, queue);
        Assert.InRange(front.position.x, 930f, 930.2f);
        Assert.Equal(front.position.x - 6f, train.transform.position.x, 3);
        Leave(train, queue);
        Assert.True(train.transform.position.x > 1180f, "left at " + train.transform.position);
        Assert.False(front.gameObject.activeSelf);
        Assert.Empty(Failures);
    }

    static void Arrive(Transport transport, QueueHolder queue) {
        Vector3 start = transport.transform.position;
        queue.PrepareForArrival(0f);
        EngineLoop.Run(60);
        Assert.True(transport.transform.position.x > start.x + 10f, "still at " + transport.transform.position);
        RunUntil(() => transport.HasArrived, 2000);
        Assert.True(queue.HasTransporterArrived);
        Assert.Contains(GUIRecorder.Controls, c => c.Text == transport.LocalizedName + " has arrived at the " + (transport is TrainTransport ? "train depot." : "truck stop."));
    }

    static void Leave(Transport transport, QueueHolder queue) {
        queue.DisableTransports(0f, false, false);
        RunUntil(() => !transport.IsActive, 2000);
    }

    /// <summary>A game saved while the truck drives in, and one saved while it waits, put it back where
    /// it was; the first drives on to its stop.</summary>
    [Fact]
    public void Truck_SavedAndLoaded_IsPutBackWhereItWas() {
        StartInGame();
        Transport truck = Find("Truck").GetComponent<Transport>();
        truck.GetComponentInChildren<QueueHolder>().PrepareForArrival(0f);
        EngineLoop.Run(100);
        SaveGameData.STransport driving = new SaveGameData.STransport();
        truck.OnGameSave(ref driving);
        Vector3 drivingAt = truck.transform.position;
        RunUntil(() => truck.HasArrived, 1000);
        SaveGameData.STransport waiting = new SaveGameData.STransport();
        truck.OnGameSave(ref waiting);
        Assert.Empty(Failures);

        StartInGame();
        truck = Find("Truck").GetComponent<Transport>();
        truck.OnGameLoaded(ref driving);
        EngineLoop.Step();
        Assert.True(Vector3.Distance(drivingAt, truck.transform.position) < 1.5f, drivingAt + " != " + truck.transform.position);
        RunUntil(() => truck.HasArrived, 1000);
        Near(new Vector3(830f, 0f, 40f), truck.transform.position, 0.02f);
        Assert.Empty(Failures);

        StartInGame();
        truck = Find("Truck").GetComponent<Transport>();
        truck.OnGameLoaded(ref waiting);
        EngineLoop.Run(2);
        Assert.True(truck.HasArrived);
        Near(new Vector3(830f, 0f, 40f), truck.transform.position, 0.02f);
        Assert.Empty(Failures);
    }

    [Fact]
    public void TownCars_DriveTheirRoutesOnTheRightHandLane() {
        StartInGame();
        Node[] nodes = (Node[])UnityEngine.Object.FindObjectsOfType(typeof(Node));
        string[] names = { "TownCar1", "TownCar2" };
        Transform[] cars = names.Select(name => Find(name).transform).ToArray();
        float[] driven = new float[cars.Length];
        int onLane = 0;
        for (int frame = 0; frame < 3000; frame++) {
            Vector3[] before = cars.Select(car => car.position).ToArray();
            EngineLoop.Step();
            for (int i = 0; i < cars.Length; i++) {
                Transform car = cars[i];
                float step = (car.position - before[i]).magnitude;
                driven[i] += step;
                // Mid-street, away from corners and end points: a quarter of the width (2) right of the centre line.
                foreach (Node node in nodes) {
                    foreach (Node other in node.connections) {
                        Vector3 along = (other.Position - node.Position).normalized;
                        float t = Vector3.Dot(car.position - node.Position, along);
                        Vector3 offset = car.position - node.Position - along * t;
                        if (step > 0.05f && t > 25f && t < Vector3.Distance(node.Position, other.Position) - 25f && offset.magnitude < 5f) {
                            Assert.True(offset.magnitude > 1f && offset.magnitude < 3f, names[i] + " " + frame + " " + car.position + " " + node.name + "-" + other.name);
                            Assert.True(Vector3.Dot(offset, car.right) > 0f, names[i] + " left of the centre at " + car.position);
                            onLane++;
                        }
                    }
                }
            }
        }
        for (int i = 0; i < cars.Length; i++) Assert.True(driven[i] > 200f, names[i] + " drove " + driven[i]);
        Assert.True(onLane > 100, "frames on a lane: " + onLane);
        Assert.Empty(Failures);
    }

    [Fact]
    public void Walkers_WalkChatAndWalkOn() {
        StartInGame();
        Transform walker = Find("Walker1").transform;
        Animation animation = walker.GetComponent<Animation>();
        Vector3? talkedAt = null;
        float afterTalk = 0f;
        for (int frame = 0; frame < 20000 && afterTalk < 10f; frame++) {
            EngineLoop.Step();
            if (animation["idle_speak"].weight > 0f) {
                talkedAt = walker.position;
            } else if (talkedAt.HasValue) {
                afterTalk = Vector3.Distance(talkedAt.Value, walker.position);
            }
        }
        Assert.True(talkedAt.HasValue, "no talk");
        Assert.True(afterTalk >= 10f, "stood after the talk");
        Assert.Empty(Failures);
    }

    /// <summary>Two walkers on an L of three squares. With seed 0 the second picks the first for a talk
    /// while the first one's search for a random spot still runs; with seed 1 one picks the other while
    /// that one cuts the inner corner off the mesh. Either way the two come to talk.</summary>
    [Fact]
    public void Walkers_TalkWhenThePartnerIsSearchingOrOffTheMesh() {
        foreach (int seed in new[] { 0, 1 }) {
            Animation first = null, second = null;
            StartScene(() => {
                NMesh.NavigationMesh plaza = new GameObject("Plaza").AddComponent<NMesh.NavigationMesh>();
                plaza.points = new[] {
                    new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 20f), new Vector3(20f, 0f, 20f), new Vector3(20f, 0f, 0f),
                    new Vector3(40f, 0f, 20f), new Vector3(40f, 0f, 0f), new Vector3(20f, 0f, -20f), new Vector3(40f, 0f, -20f),
                };
                plaza.polygons = new[] {
                    new NMesh.NavigationMesh.PolygonData { points = new[] { 0, 1, 2, 3 } },
                    new NMesh.NavigationMesh.PolygonData { points = new[] { 3, 2, 4, 5 } },
                    new NMesh.NavigationMesh.PolygonData { points = new[] { 6, 3, 5, 7 } },
                };
                first = Walker(new Vector3(5f, 0f, 10f));
                second = Walker(new Vector3(30f, 0f, -15f));
                UnityEngine.Random.seed = seed;
            });
            RunUntil(() => first["idle_speak"].weight > 0f && second["idle_speak"].weight > 0f, 4000);
            Assert.Empty(Failures);
        }
    }

    static Animation Walker(Vector3 position) {
        GameObject go = Host.Make.Object("Walker", null, position);
        Animation animation = go.AddComponent<Animation>();
        animation.clipNames.AddRange(new[] { "idle", "walk", "idle_speak" });
        go.AddComponent<PathFinder>();
        go.AddComponent<NPC>();
        return animation;
    }

    [Fact]
    public void StreetLights_SwitchOnAtNightAndOffByDay() {
        StartInGame();
        Light lamp = Find("LampLight0").light;
        Skydome sky = Find<Skydome>();
        EngineLoop.Run(10);
        Assert.False(lamp.enabled);
        sky.FastForward(Skydome.DayTime.Midnight, null);
        RunUntil(() => lamp.enabled, 4500);
        sky.FastForward(Skydome.DayTime.Sunrise, null);
        RunUntil(() => !lamp.enabled, 500);
        Assert.Empty(Failures);
    }

    /// <summary>A line of 10 along z, then a right turn of 90 degrees (radius 20, half speed); read
    /// from its start, and the curve alone read from its end.</summary>
    [Fact]
    public void SegmentTrack_InterpolatesLinesAndCurvesInBothDirections() {
        SegmentTrack track = null, backwards = null;
        Segment curve = null;
        StartScene(() => {
            GameObject root = new GameObject("Track");
            Piece<StreetSegment>(root.transform, Vector3.zero, 0f, 10f);
            curve = Piece<StreetSegment>(root.transform, new Vector3(0f, 0f, 10f), 0f, 10f * Mathf.PI, 90f, 0.5f);
            track = root.AddComponent<StreetPath>();
            GameObject back = new GameObject("Back");
            back.transform.position = new Vector3(20f, 0f, 30f);
            Piece<StreetSegment>(back.transform, new Vector3(0f, 0f, 10f), 0f, 10f * Mathf.PI, 90f);
            backwards = back.AddComponent<StreetPath>();
        });
        Near(new Vector3(20f, 0f, 30f), curve.CalcEndPosition());
        Near(new Vector3(20f, 0f, 10f), curve.CalculateArcCenter());
        Assert.Equal(10f + 10f * Mathf.PI, track.Length, 3);

        float distance = 5f;
        int hint = -1;
        Assert.True(track.QueryPosition(ref distance, ref hint, out Vector3 position, out float heading, out float speed));
        Near(new Vector3(0f, 0f, 5f), position);
        Assert.Equal(0f, heading, 3);
        Assert.Equal(0.75f, speed, 3);
        Assert.Equal(0, hint);

        distance = 10f + 5f * Mathf.PI;
        Assert.True(track.QueryPosition(ref distance, ref hint, out position, out heading, out speed));
        Near(new Vector3(5.858f, 0f, 24.142f), position);
        Assert.Equal(45f, heading, 3);
        Assert.Equal(1, hint);

        distance = 5f * Mathf.PI;
        hint = -1;
        Assert.True(backwards.QueryPosition(ref distance, ref hint, out position, out heading, out speed));
        Near(new Vector3(5.858f, 0f, 24.142f), position);
        Near(Quaternion.Euler(0f, 225f, 0f) * Vector3.forward, Quaternion.Euler(0f, heading, 0f) * Vector3.forward);

        distance = track.Length + 1f;
        Assert.False(track.QueryPosition(ref distance, ref hint, out position, out heading, out speed));
        Assert.Equal(-1, hint);
        Assert.Equal(10f, track.FindDistance(new Vector3(0.5f, 0f, 10f), out hint), 3);
    }

    /// <summary>Two half circles make a closed loop: a distance past its length wraps once.</summary>
    [Fact]
    public void SegmentTrack_WrapsOnlyWhenItsEndsMeet() {
        SegmentTrack loop = null;
        StartScene(() => {
            GameObject root = new GameObject("Loop");
            Piece<RailSegment>(root.transform, Vector3.zero, 0f, 10f * Mathf.PI, 180f);
            Piece<RailSegment>(root.transform, new Vector3(20f, 0f, 0f), 180f, 10f * Mathf.PI, 180f);
            loop = root.AddComponent<Railtrack>();
        });
        float distance = loop.Length + 5f * Mathf.PI;
        int hint = -1;
        Assert.True(loop.QueryPosition(ref distance, ref hint, out Vector3 position, out float heading, out float speed));
        Assert.Equal(5f * Mathf.PI, distance, 3);
        Near(new Vector3(10f, 0f, 10f), position);
    }

    /// <summary>A to C: the short way by B (right-hand lane, width 8) rather than by D; a network whose
    /// end points are not linked gives back the car's position.</summary>
    [Fact]
    public void StreetNetwork_FindsTheShortestRouteWithAStar() {
        StreetNetwork network = null, broken = null;
        StartScene(() => {
            network = new GameObject("Streets").AddComponent<StreetNetwork>();
            Node a = Street(network, new Vector3(0f, 0f, 0f)), b = Street(network, new Vector3(0f, 0f, 10f));
            Node c = Street(network, new Vector3(10f, 0f, 10f)), d = Street(network, new Vector3(-50f, 0f, 50f));
            a.connections = new[] { b, d };
            b.connections = new[] { c };
            c.connections = new[] { d };
            StreetEnd(network, new Vector3(0f, 0f, -10f), a);
            StreetEnd(network, new Vector3(20f, 0f, 10f), c);
            broken = new GameObject("Broken").AddComponent<StreetNetwork>();
            StreetEnd(broken, new Vector3(100f, 0f, 0f), Street(broken, new Vector3(100f, 0f, 10f)));
            StreetEnd(broken, new Vector3(200f, 0f, 0f), Street(broken, new Vector3(200f, 0f, 10f)));
        });
        Vector3[] route = network.FindRandomPath(new Vector3(0f, 0f, -9f));
        Assert.Equal(5, route.Length);
        Near(new Vector3(0f, 0f, -10f), route[0]);
        Near(new Vector3(2f, 0f, 0f), route[1]);
        Near(new Vector3(1.414f, 0f, 8.586f), route[2]);
        Near(new Vector3(10f, 0f, 8f), route[3]);
        Near(new Vector3(20f, 0f, 10f), route[4]);

        Vector3 here = new Vector3(101f, 0f, 0f);
        Assert.Equal(new[] { here }, broken.FindRandomPath(here));
    }

    static Node Street(StreetNetwork network, Vector3 position) {
        return Host.Make.Object("Node", network.transform, position).AddComponent<Node>();
    }

    static void StreetEnd(StreetNetwork network, Vector3 position, Node node) {
        Host.Make.Object("End", network.transform, position).AddComponent<EndPoint>().connection = node;
    }

    /// <summary>A truck at speed 50 stopping at the start of the second piece (400): it slows inside
    /// the brake window, never below the 1 % creep, stops exactly there and can be set back.</summary>
    [Fact]
    public void StreetTransport_BrakesToItsWaitingSegment() {
        StreetTransport truck = TruckOnARoad(1);
        TruckEngine engine = truck.GetComponent<TruckEngine>();
        bool arrived = false;
        truck.SetActive(true, true, 0f, (t, active) => arrived = active);
        float last = float.MaxValue;
        for (int frame = 0; frame < 2000 && !arrived; frame++) {
            EngineLoop.Step();
            if (!arrived) {
                Assert.True(engine.Speed <= last + 1e-4f && engine.Speed >= 0.5f, "speed " + engine.Speed + " after " + last);
                last = engine.Speed;
            }
        }
        Assert.True(arrived);
        Assert.True(last < 1f);
        Assert.True(truck.HasArrived);
        Assert.Equal(400f, engine.Distance, 4);
        Near(new Vector3(0f, 0f, 400f), truck.transform.position, 0.02f);
        engine.SetToDistance(390f);
        Assert.Equal(390f, engine.Distance, 4);
        Assert.Empty(Failures);
    }

    /// <summary>A truck without a waiting segment drives its whole street path and waits at its end.</summary>
    [Fact]
    public void StreetTransport_WithoutAWaitingSegment_WaitsAtTheEndOfItsPath() {
        StreetTransport truck = TruckOnARoad(-1);
        TruckEngine engine = truck.GetComponent<TruckEngine>();
        bool arrived = false;
        truck.SetActive(true, true, 0f, (t, active) => arrived = active);
        RunUntil(() => arrived);
        Assert.InRange(engine.Distance, 499.9f, 500f);
        Near(new Vector3(0f, 0f, engine.Distance), truck.transform.position);
        Assert.Empty(Failures);
    }

    /// <summary>A waggon whose axles stand 10 apart on a straight piece runs through a curve to its
    /// waiting distance on the next straight: both axles move alike, the body sits between them facing
    /// the front one, the wheels turn with the distance.</summary>
    [Fact]
    public void TrainTransport_StopsAtItsWaitingDistanceWithTheWaggonOnItsAxles() {
        TrainTransport train = null;
        RailWaggon waggon = null;
        Transform wheel = null;
        StartScene(() => {
            GameObject rails = new GameObject("Rails");
            Piece<RailSegment>(rails.transform, Vector3.zero, 0f, 100f);
            Segment curve = Piece<RailSegment>(rails.transform, new Vector3(0f, 0f, 100f), 0f, 25f * Mathf.PI, 90f);
            Piece<RailSegment>(rails.transform, curve.CalcEndPosition(), 90f, 300f);
            Railtrack track = rails.AddComponent<Railtrack>();
            GameObject go = new GameObject("Train");
            go.transform.position = new Vector3(0f, 0f, 7f);
            train = go.AddComponent<TrainTransport>();
            train.waitDistance = 250f;
            waggon = go.AddComponent<RailWaggon>();
            waggon.track = track;
            waggon.front = Axle(go.transform, 12f);
            waggon.rear = Axle(go.transform, 2f);
            wheel = new GameObject("Wheel").transform;
            wheel.parent = waggon.front.transform;
            waggon.front.wheels = new[] { wheel };
            waggon.front.wheelRadius = 0.5f;
        });
        bool arrived = false;
        train.SetActive(true, true, 0f, (t, active) => arrived = active);
        RunUntil(() => arrived);
        Assert.InRange(waggon.Distance, 250f, 250.5f);
        Assert.Equal(waggon.Distance - 10f, waggon.rear.TrackDistance, 3);
        Near((waggon.front.Position + waggon.rear.Position) * 0.5f, train.transform.position);
        Near((waggon.front.Position - waggon.rear.Position).normalized, train.transform.forward);
        Near(new Vector3(50f + waggon.Distance - 100f - 25f * Mathf.PI, 0f, 150f), waggon.front.Position, 1e-2f);
        EngineLoop.Step();
        Near(waggon.front.Position, waggon.front.transform.position);
        Near(Quaternion.Euler((waggon.Distance - 12f) * 180f / (Mathf.PI * 0.5f), 0f, 0f) * Vector3.up, wheel.localRotation * Vector3.up, 1e-2f);
        Assert.Empty(Failures);
    }

    /// <summary>A vehicle in the way of an arriving train still far from its stop halts it; once the
    /// vehicle has left, the train drives on to its stop.</summary>
    [Fact]
    public void TrainTransport_DrivesOnToItsStopOnceAVehicleLeftItsWay() {
        TrainTransport train = null;
        TruckEngine engine = null;
        GameObject car = null;
        StartScene(() => {
            GameObject rails = new GameObject("Rails");
            Piece<RailSegment>(rails.transform, Vector3.zero, 0f, 1000f);
            Railtrack track = rails.AddComponent<Railtrack>();
            GameObject go = new GameObject("Train");
            Host.Make.Box(go, new Vector3(3f, 3f, 12f)).isTrigger = true;
            train = go.AddComponent<TrainTransport>();
            train.waitDistance = 700f;
            engine = go.AddComponent<TruckEngine>();
            engine.track = track;
            car = Host.Make.Object("Car", null, new Vector3(50f, 0f, 0f));
            Host.Make.Box(car, new Vector3(2f, 2f, 4f), "Vehicle");
            car.AddComponent<Rigidbody>();
        });
        bool arrived = false;
        train.SetActive(true, true, 0f, (t, active) => arrived = active);
        RunUntil(() => engine.Distance > 100f);
        car.transform.position = train.transform.position;
        EngineLoop.Run(5);
        Assert.Equal(0f, engine.Speed);
        car.transform.position = new Vector3(50f, 0f, 0f);
        RunUntil(() => arrived);
        Assert.InRange(engine.Distance, 700f, 700.2f);
        Assert.Empty(Failures);
    }

    /// <summary>A scene of a street path of two straight pieces, 400 and 100 long, and a truck on it
    /// that waits at the given segment (-1: none).</summary>
    static StreetTransport TruckOnARoad(int waitAtSegment) {
        StreetTransport truck = null;
        StartScene(() => {
            GameObject road = new GameObject("Road");
            Piece<StreetSegment>(road.transform, Vector3.zero, 0f, 400f);
            Piece<StreetSegment>(road.transform, new Vector3(0f, 0f, 400f), 0f, 100f);
            StreetPath path = road.AddComponent<StreetPath>();
            GameObject go = new GameObject("Truck");
            truck = go.AddComponent<StreetTransport>();
            truck.waitAtSegment = waitAtSegment;
            go.AddComponent<TruckEngine>().track = path;
        });
        return truck;
    }

    static RailMover Axle(Transform waggon, float z) {
        return Host.Make.Object("Axle", waggon, new Vector3(0f, 0f, z)).AddComponent<RailMover>();
    }
}
