/*
 * Finds a route across a navigation mesh with an A*-style search over polygons that runs backward,
 * from the target polygon toward the polygon the object stands on, spread over frames by a
 * coroutine. Start binds the component to the first NavigationMesh whose Pick finds a polygon
 * under it and builds one reusable Node per polygon; SetTarget or DebugTestMove set the end and
 * launch the search, while UpdateLocation keeps the start polygon and position current. Each
 * expansion rebuilds a PolygonCorridor through the parent chain to cost the route, and reaching
 * the start node fires OnPathCreated with the corridor's path and the mesh transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NMesh;
using UnityEngine;

public class PathFinder : MonoBehaviour
{
    private enum ListType
    {
        UNASSIGNED,
        OPEN,
        CLOSED
    }

    /// <summary>
    /// Search state for one polygon, reused across searches and reset lazily by GetNode when its
    /// updateIndex lags behind.
    /// </summary>
    private class Node
    {
        public PathFinder.Node parent;
        /// <summary>
        /// Index into the mesh's Polygons, equal to the node's slot in nodeStorage.
        /// </summary>
        public readonly int polygon;
        /// <summary>
        /// Index into the parent polygon's Edges and Connection that leads to this node; -1 when
        /// there is no parent.
        /// </summary>
        public int parentEdge;
        /// <summary>
        /// Mesh-space point where the search enters this polygon; the end node uses endPosition.
        /// </summary>
        public Vector3 position;
        public uint updateIndex;
        public float totalCost;
        public float distanceFromStart;
        public float estimatedDistanceToGoal;
        public float nodeCost;
        public PathFinder.ListType listType;

        public Node(int polygon)
        {
            this.polygon = polygon;
        }

        public void UpdateTotal()
        {
            this.totalCost = this.distanceFromStart + this.estimatedDistanceToGoal + this.nodeCost;
        }
    }

    public delegate void PathCreated(Transform transform, IList<PathPoint> path);

    public bool debugShowCorridor;

    private NavigationMesh navigationMesh;

    private PolygonCorridor polygonCorridor;

    /// <summary>
    /// One node per polygon, so nodeStorage[i] belongs to Polygons[i].
    /// </summary>
    private PathFinder.Node[] nodeStorage;

    /// <summary>
    /// Kept sorted by totalCost from highest to lowest, so the cheapest node is popped from the
    /// end.
    /// </summary>
    private List<PathFinder.Node> openList;

    /// <summary>
    /// Search generation: StartSearch increments it, and any node whose own updateIndex differs is
    /// treated as untouched, so nodes need no clearing between searches.
    /// </summary>
    private uint updateIndex;

    private bool isSearching;

    private Vector3 startPosition;

    private PathFinder.Node startNode;

    private Vector3 endPosition;

    private PathFinder.Node endNode;

    /// <summary>
    /// currentNode and connectionIndex carry an unfinished expansion from one frame to the next;
    /// connectionIndex is -1 before the first connection is tried.
    /// </summary>
    private PathFinder.Node currentNode;

    private int connectionIndex;

    public PathFinder.PathCreated OnPathCreated;

    /// <summary>
    /// Passed to the corridor's Finish whenever a route is measured.
    /// </summary>
    public float edgeOffset = 0.25f;

    public bool IsBusy
    {
        get
        {
            return this.isSearching;
        }
    }

    public IList<Polygon> Polygons
    {
        get
        {
            return this.navigationMesh.Polygons;
        }
    }

    private void Start()
    {
        // Binds to the first mesh whose Pick finds a polygon under this object's world position;
        // if none does, the component disables itself.
        NavigationMesh[] navigationMeshes = (NavigationMesh[])UnityEngine.Object.FindObjectsOfType(typeof(NavigationMesh));
        for (int i = 0; i < navigationMeshes.Length; i++)
        {
            NavigationMesh navigationMesh = navigationMeshes[i];
            int polygonIndex = navigationMesh.Pick(base.transform.position);
            if (polygonIndex != -1)
            {
                this.InitNavigationMesh(navigationMesh, polygonIndex);
                break;
            }
        }
        if (null == this.navigationMesh)
        {
            base.enabled = false;
            Debug.LogWarning(base.name + " could not find navigation mesh!");
            return;
        }
        this.polygonCorridor = new PolygonCorridor();
        // With no target yet, end and start coincide.
        this.endPosition = this.startPosition;
        this.endNode = this.startNode;
        this.updateIndex = 0u;
        this.currentNode = null;
        this.openList = new List<PathFinder.Node>();
        this.isSearching = false;
    }

    private void InitNavigationMesh(NavigationMesh navMesh, int polygon)
    {
        this.navigationMesh = navMesh;
        this.nodeStorage = new PathFinder.Node[this.navigationMesh.Polygons.Count];
        for (int i = 0; i < this.nodeStorage.Length; i++)
        {
            this.nodeStorage[i] = new PathFinder.Node(i);
        }
        this.startNode = this.nodeStorage[polygon];
        // The start is stored in the mesh's local space, as every position used by the search is.
        this.startPosition = this.navigationMesh.transform.InverseTransformPoint(base.transform.position);
    }

    private void OnDrawGizmos()
    {
        if (this.debugShowCorridor && this.polygonCorridor != null && this.navigationMesh != null)
        {
            this.polygonCorridor.DebugRender(this.navigationMesh.transform);
        }
    }

    public void DebugTestMove(Ray ray)
    {
        // A click while a search is running is ignored.
        if (this.isSearching)
        {
            return;
        }
        Vector3 hitPoint;
        int polygonIndex = this.navigationMesh.PickPolygon(ray, out hitPoint);
        if (polygonIndex != -1)
        {
            this.endNode = this.nodeStorage[polygonIndex];
            this.endPosition = hitPoint;
            base.StartCoroutine(this.IncompleteFunnelSearch());
        }
    }

    /// <summary>
    /// Converts the target to mesh space, projects it onto the plane of the picked polygon (and
    /// gives it back so, in world space) and starts a search. Returns false when there is no mesh,
    /// the current position is off the mesh, or the target is off the mesh.
    /// </summary>
    public bool SetTarget(ref Vector3 position)
    {
        if (null == this.navigationMesh)
        {
            return false;
        }
        // currentPosition is a local copy, so the projected position UpdateLocation writes back is
        // not kept here.
        Vector3 currentPosition = base.transform.position;
        // The stored start is in mesh space, so the position is compared in mesh space too.
        if (this.navigationMesh.transform.InverseTransformPoint(currentPosition) != this.startPosition
            && !this.UpdateLocation(ref currentPosition))
        {
            return false;
        }
        // Pick takes the world-space target, while the stored end position is converted into mesh
        // space.
        int polygonIndex = this.navigationMesh.Pick(position);
        if (polygonIndex == -1)
        {
            return false;
        }
        this.endNode = this.nodeStorage[polygonIndex];
        Polygon polygon = this.navigationMesh.Polygons[polygonIndex];
        this.endPosition = this.navigationMesh.transform.InverseTransformPoint(position);
        // Removing the signed plane distance drops the target onto the polygon's plane: a point
        // 0.5 above it moves 0.5 back along the normal.
        float distanceToPoint = polygon.Plane.GetDistanceToPoint(this.endPosition);
        this.endPosition -= polygon.Plane.normal * distanceToPoint;
        position = this.navigationMesh.transform.TransformPoint(this.endPosition);
        base.StartCoroutine(this.IncompleteFunnelSearch());
        return true;
    }

    /// <summary>
    /// Keeps the current start polygon while IsInside still holds, otherwise picks again, then
    /// projects the position onto that polygon's plane and writes it back in world space. Returns
    /// false with the position unchanged when no polygon is found, though startPosition is updated
    /// even then.
    /// </summary>
    public bool UpdateLocation(ref Vector3 positionOnPolygon)
    {
        if (null == this.navigationMesh)
        {
            return false;
        }
        this.startPosition = this.navigationMesh.transform.InverseTransformPoint(positionOnPolygon);
        if (this.startNode != null)
        {
            Polygon polygon = this.navigationMesh.Polygons[this.startNode.polygon];
            if (!polygon.IsInside(this.startPosition))
            {
                this.startNode = null;
            }
        }
        if (this.startNode == null)
        {
            int polygonIndex = this.navigationMesh.Pick(positionOnPolygon);
            if (polygonIndex != -1)
            {
                this.startNode = this.nodeStorage[polygonIndex];
            }
        }
        if (this.startNode != null)
        {
            Polygon polygon = this.navigationMesh.Polygons[this.startNode.polygon];
            float distanceToPoint = polygon.Plane.GetDistanceToPoint(this.startPosition);
            positionOnPolygon = polygon.Plane.normal * -distanceToPoint;
            positionOnPolygon += this.startPosition;
            positionOnPolygon = this.navigationMesh.transform.TransformPoint(positionOnPolygon);
        }
        return this.startNode != null;
    }

    /// <summary>
    /// Bumping updateIndex first makes GetNode reset the end node; the open list is seeded with
    /// that node alone, costed by the Manhattan estimate to the start.
    /// </summary>
    private void StartSearch()
    {
        this.updateIndex += 1u;
        this.openList.Clear();
        this.currentNode = null;
        this.connectionIndex = -1;
        PathFinder.Node node = this.GetNode(this.endNode.polygon);
        node.position = this.endPosition;
        node.distanceFromStart = 0f;
        node.estimatedDistanceToGoal = this.EstimateDistance(node.position, this.startPosition);
        node.nodeCost = 0f;
        node.UpdateTotal();
        this.InsertIntoOpenList(node);
    }

    /// <summary>
    /// isSearching stays true while frames are yielded, which IsBusy and DebugTestMove read.
    /// </summary>
    private IEnumerator IncompleteFunnelSearch()
    {
        this.StartSearch();
        this.isSearching = true;
        while (this.UpdateIncompleteFunnelSearch())
        {
            yield return null;
        }
        this.isSearching = false;
        yield break;
    }

    /// <summary>
    /// Does one step per call and returns true while more work remains. With no current node it
    /// pops the cheapest open node and closes it; reaching the start node builds the path and
    /// stops. It then scans connections from connectionIndex + 1, stopping after the first one
    /// opened or compared, so one neighbour is handled per frame. An empty open list ends the
    /// search with no path.
    /// </summary>
    private bool UpdateIncompleteFunnelSearch()
    {
        bool result = true;
        if (this.openList.Count > 0)
        {
            PathFinder.Node node = null;
            if (this.currentNode == null)
            {
                node = this.PopFromOpenList();
                if (node == null)
                {
                    result = false;
                }
                else
                {
                    this.currentNode = node;
                    this.AddToClosed(node);
                    // The start node is the goal of this backward search.
                    if (object.ReferenceEquals(node, this.startNode))
                    {
                        this.CreateFinalPath(node);
                        result = false;
                    }
                }
            }
            else
            {
                node = this.currentNode;
            }
            if (result)
            {
                Polygon polygon = this.navigationMesh.Polygons[node.polygon];
                // The pre-increment resumes after the connection handled last frame; -1 makes the
                // first try index 0.
                while (++this.connectionIndex < polygon.Connection.Length)
                {
                    if (polygon.Connection[this.connectionIndex] == null)
                    {
                        continue;
                    }
                    
                    if (this.TestPolygonConnection(node, this.connectionIndex))
                    {
                        break;
                    }                    
                }
                // All connections are done, so the node is released and the next call pops a new
                // one.
                if (this.connectionIndex >= polygon.Connection.Length)
                {
                    this.connectionIndex = -1;
                    this.currentNode = null;
                }
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// node is the start node, whose parent chain leads back to the end node. When start and end
    /// share a polygon, parent is null and the corridor gets no segments before Finish.
    /// </summary>
    private void CreateFinalPath(PathFinder.Node node)
    {
        this.RecalculateCorridor(node.parent, node.parentEdge);
        if (this.OnPathCreated != null)
        {
            this.OnPathCreated(this.navigationMesh.transform, this.polygonCorridor.Path);
        }
    }

    /// <summary>
    /// Inserts before the first node with a lower totalCost, keeping descending order: costs
    /// [5,3,1] plus a new 3 give [5,3,3new,1], so among equal costs the newest pops first.
    /// </summary>
    private void InsertIntoOpenList(PathFinder.Node node)
    {
        node.listType = PathFinder.ListType.OPEN;
        for (int i = 0; i < this.openList.Count; i++)
        {
            if (this.openList[i].totalCost < node.totalCost)
            {
                this.openList.Insert(i, node);
                return;
            }
        }
        this.openList.Add(node);
    }

    /// <summary>
    /// Needed after a cost drops, since the list order is not kept in place.
    /// </summary>
    private void UpdateOpenList(PathFinder.Node node)
    {
        this.openList.Remove(node);
        this.InsertIntoOpenList(node);
    }

    /// <summary>
    /// Takes the last element, the lowest totalCost; the caller checks Count first, as an empty
    /// list would throw.
    /// </summary>
    private PathFinder.Node PopFromOpenList()
    {
        int index = this.openList.Count - 1;
        PathFinder.Node result = this.openList[index];
        this.openList.RemoveAt(index);
        return result;
    }

    private void AddToClosed(PathFinder.Node node)
    {
        node.listType = PathFinder.ListType.CLOSED;
    }

    private PathFinder.Node GetNode(Polygon polygon)
    {
        // IndexOf is a linear search through Polygons.
        return this.GetNode(this.navigationMesh.Polygons.IndexOf(polygon));
    }

    /// <summary>
    /// Resets every search field the first time a node is touched in a search, detected by
    /// comparing generations.
    /// </summary>
    private PathFinder.Node GetNode(int polygon)
    {
        PathFinder.Node node = this.nodeStorage[polygon];
        if (node.updateIndex != this.updateIndex)
        {
            node.parent = null;
            node.parentEdge = -1;
            node.updateIndex = this.updateIndex;
            node.totalCost = 0f;
            node.distanceFromStart = 0f;
            node.estimatedDistanceToGoal = 0f;
            node.nodeCost = 0f;
            node.listType = PathFinder.ListType.UNASSIGNED;
        }
        return node;
    }

    /// <summary>
    /// Manhattan distance: from (0,0,0) to (3,-4,1) it is 3 + 4 + 1 = 8.
    /// </summary>
    private float EstimateDistance(Vector3 source, Vector3 target)
    {
        Vector3 difference = target - source;
        return Mathf.Abs(difference.x) + Mathf.Abs(difference.y) + Mathf.Abs(difference.z);
    }

    /// <summary>
    /// Returns false only for a closed neighbour, so the caller keeps scanning; otherwise the
    /// neighbour is opened or compared, and true ends this frame's work.
    /// </summary>
    private bool TestPolygonConnection(PathFinder.Node node, int connection)
    {
        Polygon polygon = this.navigationMesh.Polygons[node.polygon];
        Polygon neighbour = polygon.Connection[connection];
        PathFinder.Node neighbourNode = this.GetNode(neighbour);
        if (neighbourNode.listType == PathFinder.ListType.CLOSED)
        {
            return false;
        }
        // The neighbour is placed at the point on the shared edge nearest the current node, when
        // this route opens it or is shorter.
        Vector3 position;
        this.GetNearestPointToEdge(out position, node.position, polygon, polygon.Edges[connection]);

        // The value from the corridor through this edge and node's chain is used as the
        // neighbour's cost from the start; it also replaces the corridor drawn by OnDrawGizmos.
        float distance = this.RecalculateCorridor(node, connection);

        // if not opened, or the new path is shorter
        if (neighbourNode.listType != PathFinder.ListType.OPEN)
        {
            neighbourNode.parent = node;
            neighbourNode.parentEdge = connection;
            neighbourNode.position = position;
            neighbourNode.distanceFromStart = distance;
            neighbourNode.estimatedDistanceToGoal = this.EstimateDistance(neighbourNode.position, this.startPosition);
            neighbourNode.UpdateTotal();
            this.InsertIntoOpenList(neighbourNode);
        }
        else if (distance < neighbourNode.distanceFromStart)
        {
            neighbourNode.parent = node;
            neighbourNode.parentEdge = connection;
            neighbourNode.position = position;
            neighbourNode.distanceFromStart = distance;
            neighbourNode.estimatedDistanceToGoal = this.EstimateDistance(neighbourNode.position, this.startPosition);
            neighbourNode.UpdateTotal();
            this.UpdateOpenList(neighbourNode);
        }
        return true;
    }

    private void GetNearestPointToEdge(out Vector3 result, Vector3 pos, Polygon polygon, Edge edge)
    {
        Vector3 a;
        Vector3 b;
        // Reads the edge's two end points for polygon, passing an offset of 0.
        edge.GetPoints(polygon, out a, out b, 0f);        
        PolyTools.PointToLineSegment(out result, pos, a, b);
    }

    /// <summary>
    /// Rebuilds the corridor from scratch: it starts at startPosition and adds, for each node from
    /// parent up to the end node, that node's polygon with the edge at edgeIndex; Finish closes it
    /// at endPosition and returns its measure.
    /// </summary>
    private float RecalculateCorridor(PathFinder.Node parent, int connection)
    {
        this.polygonCorridor.Init(this.startPosition);
        PathFinder.Node node = parent;
        int edgeIndex = connection;
        while (node != null)
        {
            Polygon polygon = this.navigationMesh.Polygons[node.polygon];
            this.polygonCorridor.AddSegment(polygon, polygon.Edges[edgeIndex]);
            edgeIndex = node.parentEdge;
            node = node.parent;
        }
        Polygon startPolygon = this.navigationMesh.Polygons[this.startNode.polygon];
        Polygon endPolygon = this.navigationMesh.Polygons[this.endNode.polygon];
        return this.polygonCorridor.Finish(this.endPosition, this.edgeOffset, startPolygon, endPolygon);
    }
}
