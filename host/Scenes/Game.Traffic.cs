/*
 * Builds the town's traffic once, during scene construction. Four street nodes each point to the
 * next, which closes them into a one-way ring. Three end points hang off that ring. Two cars start
 * beside two of the end points, and a detector is shared by the cars. A three-polygon plaza mesh
 * is built and two walkers are placed on it. Lamps are grouped under one StreetLight that is
 * handed the scene's sun.
 */
using NMesh;
using UnityEngine;

namespace Host
{
    /// <summary>Traffic: the street network (a ring of four nodes, three end points) with two town cars
    /// and their collision detector, a plaza's navigation mesh with two walkers, and street lights
    /// switched by the Skydome's sun.</summary>
    public sealed partial class GameScene
    {
        private void BuildTraffic()
        {
            GameObject streets = Make.Object("StreetNetwork");
            streets.AddComponent<StreetNetwork>();
            Node[] nodes = new Node[4];
            Vector3[] corners = { new Vector3(780f, 0f, -40f), new Vector3(900f, 0f, -40f), new Vector3(900f, 0f, -120f), new Vector3(780f, 0f, -120f) };
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = Make.Object("Node" + i, streets.transform, corners[i]).AddComponent<Node>();
            }
            for (int i = 0; i < nodes.Length; i++)
            {
                // The modulo wraps the last node back to the first, giving 0→1→2→3→0 with exactly
                // one outgoing link per node, so the ring runs one way only.
                nodes[i].connections = new[] { nodes[(i + 1) % nodes.Length] };
            }
            // The end points join the ring at nodes 0, 2 and 3; node 1 has no end point.
            AddEndPoint(streets.transform, "EndWest", new Vector3(740f, 0f, -40f), nodes[0]);
            AddEndPoint(streets.transform, "EndEast", new Vector3(940f, 0f, -120f), nodes[2]);
            AddEndPoint(streets.transform, "EndSouth", new Vector3(780f, 0f, -160f), nodes[3]);

            // Each car starts 2 units inside its end point and faces the ring. TownCar1 turns 90°
            // to face +x toward node 0 at x 780, and TownCar2 turns 270° to face -x toward node 2
            // at x 900.
            AddTownCar("TownCar1", new Vector3(742f, 0f, -42f), 90f);
            AddTownCar("TownCar2", new Vector3(938f, 0f, -118f), 270f);
            Make.Object("CollisionDetector").AddComponent<CollisionDetector>();

            // An L of three 20 x 20 squares, wound clockwise seen from above.
            NavigationMesh plaza = Make.Object("Plaza").AddComponent<NavigationMesh>();
            plaza.points = new[]
            {
                new Vector3(920f, 0f, -20f), new Vector3(920f, 0f, 0f), new Vector3(940f, 0f, 0f), new Vector3(940f, 0f, -20f),
                new Vector3(960f, 0f, 0f), new Vector3(960f, 0f, -20f), new Vector3(940f, 0f, -40f), new Vector3(960f, 0f, -40f),
            };
            // Neighbouring polygons reuse point indices to share an edge: squares 0 and 1 share
            // points 3 and 2 (x 940), and squares 1 and 2 share points 3 and 5 (z -20).
            plaza.polygons = new[]
            {
                new NavigationMesh.PolygonData { points = new[] { 0, 1, 2, 3 } },
                new NavigationMesh.PolygonData { points = new[] { 3, 2, 4, 5 } },
                new NavigationMesh.PolygonData { points = new[] { 6, 3, 5, 7 } },
            };
            // Walker1 at (925, -10) lies in square 0 (x 920–940, z -20–0), and Walker2 at (950,
            // -35) lies in square 2 (x 940–960, z -40–-20).
            AddWalker("Walker1", new Vector3(925f, 0f, -10f));
            AddWalker("Walker2", new Vector3(950f, 0f, -35f));

            StreetLight lights = Make.Object("StreetLights").AddComponent<StreetLight>();
            // Build calls BuildSky before this method, so sun is read after the sky part has run.
            lights.sunLight = sun;
            for (int i = 0; i < 3; i++)
            {
                // The lamps are placed 40 apart at x 800, 840 and 880, 6 high.
                GameObject lamp = Make.Object("Lamp" + i, lights.transform, new Vector3(800f + 40f * i, 6f, -34f));
                Make.Renderer(lamp, "Custom/LightObject");
                Make.Object("LampLight" + i, lamp.transform, lamp.transform.position).AddComponent<Light>().color = Color.yellow;
            }
        }

        private static void AddEndPoint(Transform network, string name, Vector3 position, Node node)
        {
            Make.Object(name, network, position).AddComponent<EndPoint>().connection = node;
        }

        /// <summary>A car with its box, four wheel colliders (the front ones steer, the rear ones drive),
        /// route following, collision avoidance and WheelMotion for the wheel physics.</summary>
        private static void AddTownCar(string name, Vector3 position, float heading)
        {
            // Cars get no parent, so they sit outside the street network's hierarchy.
            GameObject go = Make.Object(name, null, position);
            go.transform.rotation = Quaternion.Euler(0f, heading, 0f);
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.mass = 10f;
            body.drag = 0.2f;
            Make.Box(go, new Vector3(2f, 1.5f, 4.5f)).center = new Vector3(0f, 0.8f, 0f);
            Car car = go.AddComponent<Car>();
            // The wheels are set 0.8 to either side and 1.4 fore and aft of the car's origin, at
            // local height 0.4.
            car.steeringWheels = new[] { Wheel(go, "WheelFL", -0.8f, 1.4f), Wheel(go, "WheelFR", 0.8f, 1.4f) };
            car.motorWheels = new[] { Wheel(go, "WheelRL", -0.8f, -1.4f), Wheel(go, "WheelRR", 0.8f, -1.4f) };
            go.AddComponent<PathFollow>().debugDriveAround = true;
            go.AddComponent<CollisionAvoid>();
            go.AddComponent<WheelMotion>();
        }

        private static WheelCollider Wheel(GameObject car, string name, float x, float z)
        {
            GameObject wheel = Make.Object(name, car.transform);
            wheel.transform.localPosition = new Vector3(x, 0.4f, z);
            return wheel.AddComponent<WheelCollider>();
        }

        /// <summary>A walker with the clips NPC blends, its path finder and two outfits of which NPC keeps one.</summary>
        private static void AddWalker(string name, Vector3 position)
        {
            GameObject go = Make.Object(name, null, position);
            go.AddComponent<Animation>().clipNames.AddRange(new[] { "idle", "walk", "idle_speak" });
            go.AddComponent<PathFinder>();
            go.AddComponent<NPC>();
            // Both bodies start at the walker's own position.
            Make.Object("Body_1", go.transform, position).AddComponent<Renderer>();
            Make.Object("Body_2", go.transform, position).AddComponent<Renderer>();
        }
    }
}
