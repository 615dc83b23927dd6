/*
 * Builds a small navigation mesh in a registered scene and checks path finding, path following,
 * and the corridor and polygon pieces beneath them. The mesh has four quads: the x leg, the corner
 * square, the z leg, and an island that shares no edge with the rest. Start lies in the first quad
 * and Target in the z leg, so a path has to bend round the inner corner. Load rebuilds the scene
 * for each test and steps one frame. A search then runs over later frames until the finder is no
 * longer busy, and its result arrives through OnPathCreated into the path field.
 */
using System.Collections.Generic;
using NMesh;
using UnityEngine;
using Xunit;

/// <summary>
/// NMesh: path finding and following on an L-shaped corridor 2 wide (a leg along x, a corner
/// square, a leg along z; the inner corner at (6,0,2)) and a separate island, built as a scene
/// builds it and run by the engine loop.
/// </summary>
[Collection("Engine")]
public class NMeshTests
{
    static readonly Vector3 Start = new Vector3(1f, 0f, 1f);
    static readonly Vector3 Target = new Vector3(7f, 0f, 7f);

    /// <summary>
    /// xUnit makes a new instance per test, so these fields hold only that test's scene and path.
    /// </summary>
    NavigationMesh mesh;
    GameObject walker;
    IList<PathPoint> path;

    /// <summary>
    /// Loads a scene with the mesh and a walker at Start carrying PathFinder (and PathFollower), and
    /// runs the first frame.
    /// </summary>
    void Load(bool follow)
    {
        // Reset clears the previous test's scene before the builder is registered and loaded.
        EngineLoop.Reset();
        EngineLoop.RegisterScene("NMesh", () =>
        {
            mesh = new GameObject("NavigationMesh").AddComponent<NavigationMesh>();
            mesh.points = new[] { P(0, 0), P(0, 2), P(6, 2), P(6, 0), P(8, 2), P(8, 0), P(6, 8), P(8, 8),
                P(20, 0), P(20, 2), P(22, 2), P(22, 0) };
            mesh.polygons = new[] { Poly(0, 1, 2, 3), Poly(3, 2, 4, 5), Poly(2, 6, 7, 4), Poly(8, 9, 10, 11) };
            walker = new GameObject("Walker");
            walker.transform.position = Start;
            walker.AddComponent<PathFinder>();
            if (follow)
            {
                walker.AddComponent<PathFollower>();
            }
        });
        EngineLoop.LoadScene("NMesh");
        EngineLoop.Step();
        if (!follow)
        {
            // Without a follower, the test takes the path from the callback, which is set after
            // the first frame.
            walker.GetComponent<PathFinder>().OnPathCreated = (t, p) => path = p;
        }
    }

    static Vector3 P(float x, float z) => new Vector3(x, 0f, z);

    static NavigationMesh.PolygonData Poly(params int[] points) => new NavigationMesh.PolygonData { points = points };

    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual);

    PathFinder Finder => walker.GetComponent<PathFinder>();

    void RunSearch()
    {
        // Steps at least once and at most 100 times, stopping once the finder is no longer busy.
        for (int i = 0; i < 100 && (i == 0 || Finder.IsBusy); i++)
        {
            EngineLoop.Step();
        }
        Assert.False(Finder.IsBusy);
    }

    [Fact]
    public void SetTarget_FindsPathRoundTheInnerCorner()
    {
        Load(false);
        Vector3 target = Target;
        Assert.True(Finder.SetTarget(ref target));
        Assert.Null(path);
        RunSearch();

        Assert.Equal(3, path.Count);
        Near(Start, path[0].position);
        Near(new Vector3(6.25f, 0f, 1.75f), path[1].position); // the inner corner, 0.25 (edgeOffset) off both walls
        Near(Target, path[2].position);
        // The last point carries the z leg's polygon, where the target lies.
        Assert.Same(mesh.Polygons[2], path[2].polygon);
        for (int i = 1; i < path.Count; i++)
        {
            // Samples each segment every 5% and requires every sample to lie on the mesh.
            for (float t = 0f; t <= 1f; t += 0.05f)
            {
                Assert.NotEqual(-1, mesh.Pick(Vector3.Lerp(path[i - 1].position, path[i].position, t)));
            }
        }
    }

    [Fact]
    public void SetTarget_OnAMovedMesh_EndsThePathAtTheTarget()
    {
        Load(false);
        Vector3 offset = new Vector3(100f, 5f, -50f);
        mesh.transform.position = offset;
        walker.transform.position = Start + offset;
        Vector3 target = Target + offset;
        Assert.True(Finder.SetTarget(ref target));
        // SetTarget leaves the world-space target as given.
        Near(Target + offset, target);
        RunSearch();

        // Path points come out in the mesh's own space: the walker at (101,5,-49) gives a first
        // point of (1,0,1).
        Near(Start, path[0].position);
        Near(Target, path[path.Count - 1].position);
    }

    [Fact]
    public void PathFollower_WalksThePathFrameByFrameToTheTarget()
    {
        Load(true);
        Vector3 target = Target;
        Assert.True(Finder.SetTarget(ref target));
        Vector3 last = walker.transform.position;
        bool passedCorner = false;
        for (int frame = 0; frame < 200; frame++)
        {
            EngineLoop.Step();
            Vector3 position = walker.transform.position;
            // Each frame moves at most 10 units per second over a 0.02 s frame, 0.2, plus rounding
            // slack.
            Assert.True((position - last).magnitude <= 10f * 0.02f + 1e-4f);
            Assert.NotEqual(-1, mesh.Pick(position));
            // Being at x > 6 and z < 2 means being in the corner square.
            passedCorner |= position.x > 6f && position.z < 2f;
            last = position;
        }
        Assert.True(passedCorner);
        Assert.True((walker.transform.position - Target).magnitude <= 0.2f);
    }

    [Fact]
    public void SetTarget_OnAnUnconnectedPolygonOrOffTheMesh_GivesNoPath()
    {
        Load(false);
        Vector3 island = new Vector3(21f, 0f, 1f);
        // The island is on the mesh, so the target is accepted, but no corridor reaches it and no
        // path is delivered.
        Assert.True(Finder.SetTarget(ref island));
        RunSearch();
        Assert.Null(path);

        Vector3 wall = new Vector3(3f, 0f, 5f);
        // A point on no polygon is refused at once, and no search starts.
        Assert.False(Finder.SetTarget(ref wall));
        Assert.False(Finder.IsBusy);
        EngineLoop.Step();
        Assert.Null(path);
    }

    [Fact]
    public void Corridor_LengthIsThePulledStringNarrowedByTheOffset()
    {
        Load(false);
        IList<Polygon> polygons = mesh.Polygons;
        PolygonCorridor corridor = new PolygonCorridor();
        corridor.Init(Start);
        // The portals are the shared edges into the corner square and into the z leg, each given
        // with the polygon it leads into.
        corridor.AddSegment(polygons[1], polygons[1].Edges[0]);
        corridor.AddSegment(polygons[2], polygons[2].Edges[3]);
        // Without offset the string touches the corner itself: 2 x sqrt(26).
        Assert.Equal(2f * System.MathF.Sqrt(26f), corridor.Finish(Target, 0f, polygons[0], polygons[2]), 4);
        // (1,1) to (6,2) and (6,2) to (7,7) each have legs of 5 and 1, so the bend lies exactly on
        // the corner.
        Near(new Vector3(6f, 0f, 2f), corridor.Path[1].position);
        // An offset of 0.5 moves the corner to (6.5,0,1.5): 2 x sqrt(5.5^2 + 0.5^2).
        float length = corridor.Finish(Target, 0.5f, polygons[0], polygons[2]);
        Assert.Equal(2f * System.MathF.Sqrt(30.5f), length, 4);
        // A point's distance is the length along the path so far, so the last point holds the
        // whole length.
        Assert.Equal(length, corridor.Path[2].distance, 4);
        // No portals: straight from start to end.
        corridor.Init(Start);
        // With no portals the offset doesn't matter: (1,1) to (2,1.5) has legs of 1 and 0.5,
        // giving sqrt(1.25).
        Assert.Equal(System.MathF.Sqrt(1.25f), corridor.Finish(new Vector3(2f, 0f, 1.5f), 0.5f, polygons[0], polygons[0]), 4);
        Assert.Equal(2, corridor.Path.Count);
    }

    [Fact]
    public void Polygon_ReplaceOfTheLastEdge_KeepsPointsAndEdgesMatched()
    {
        Point[] points = { new Point(P(0, 0)), new Point(P(0, 2)), new Point(P(2, 2)), new Point(P(2, 0)) };
        Edge[] edges = new Edge[4];
        for (int i = 0; i < 4; i++)
        {
            edges[i] = new Edge(points[i], points[(i + 1) % 4]);
        }
        Polygon polygon = new Polygon(points, edges);
        Point split = new Point(P(1, 0));
        // Splits the closing edge, from (2,0) back to (0,0), into two edges at (1,0).
        polygon.Replace(edges[3], split, new[] { new Edge(points[3], split), new Edge(split, points[0]) });
        for (int i = 0; i < 5; i++)
        {
            // After the split, each point i must still be the start of edge i on this polygon's
            // side, as GetSide reports.
            Assert.Same(polygon.Points[i], polygon.Edges[i].Points[polygon.Edges[i].GetSide(polygon)]);
        }
        // The point from splitting the last edge is appended as the fifth point.
        Assert.Same(split, polygon.Points[4]);
    }
}
