/*
 * Builds an undirected graph from the Node children and plans routes between EndPoint children
 * with GameTools.AStar. Awake numbers the nodes by hierarchy order, makes every listed connection
 * two-way and stores neighbor lists by index for the interface methods. FindRandomPath links the
 * end point nearest a position to a random other one and returns points shifted sideways from node
 * centers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StreetNetwork : MonoBehaviour, GameTools.AStar.Interface 
{
	Node[] nodes;
	EndPoint[] endPoints;

	Dictionary<Node, List<Node>> nodeConnections;
	Dictionary<int, List<int>> nodeIndexConnections;

	GameTools.AStar aStar;

	Node startNode;
	Node endNode;

	#region Interface

	IList<int> GameTools.AStar.Interface.FindNeighbors(int current)
	{
		List<int> neighbors;
		if (!nodeIndexConnections.TryGetValue(current, out neighbors))
		{
			return null;
		}
		return neighbors;
	}

	float GameTools.AStar.Interface.EstimateCost(int source, int target)
	{
		Node sourceNode = nodes[source];
		Node targetNode = nodes[target];
		
		// The cost and the estimate are both the straight-line distance between node positions.
		return Vector3.Distance(sourceNode.Position, targetNode.Position);
	}

	float GameTools.AStar.Interface.CalculateCost(int source, int target)
	{
		Node sourceNode = nodes[source];
		Node targetNode = nodes[target];
		
		return Vector3.Distance(sourceNode.Position, targetNode.Position);
	}

	bool GameTools.AStar.Interface.ReachedTarget(int current)
	{
		// FindPath sets endNode before the search, and this check relies on it.
		return endNode.Index == current;
	}

	#endregion

	private void Awake()
	{
		nodes = GetComponentsInChildren<Node>();
		endPoints = GetComponentsInChildren<EndPoint>();

		nodeConnections = new Dictionary<Node, List<Node>>();
		for (int i = 0; i < nodes.Length; ++i)
		{
			Node node = nodes[i];
			node.Index = i;

			List<Node> connections;
			// A node may already have a list from appearing in an earlier node's connections; that
			// list is reused.
			if (!nodeConnections.TryGetValue(node, out connections))
			{
				connections = new List<Node>();
				nodeConnections.Add(node, connections);
			}

			for (int j = 0; j < node.connections.Length; ++j)
			{	
				Node connection = node.connections[j];

				List<Node> otherConnections;
				if (!nodeConnections.TryGetValue(connection, out otherConnections))
				{
					otherConnections = new List<Node>();
					nodeConnections.Add(connection, otherConnections);
				}

				// Both directions are added and duplicates skipped, so a link listed on both nodes
				// is stored once each way.
				if (!connections.Contains(connection))
				{
					connections.Add(connection);
				}

				if (!otherConnections.Contains(node))
				{
					otherConnections.Add(node);
				}
			}
		}

		nodeIndexConnections = new Dictionary<int, List<int>>();
		foreach (KeyValuePair<Node, List<Node>> connection in nodeConnections)
		{
			List<int> indices = new List<int>(connection.Value.Count);

			for (int i = 0; i < connection.Value.Count; ++i)
			{
				indices.Add(connection.Value[i].Index);
			}

			nodeIndexConnections.Add(connection.Key.Index, indices);
		}

		aStar = new GameTools.AStar(nodes.Length);
	}

	private Vector3[] FindPath(Node start, Node end)
	{
		startNode = start;
		endNode = end;
		List<int> path = aStar.Search(startNode.Index, endNode.Index, this);
		if (null == path || path.Count == 0)
		{
			return null;
		}
		// After reversing, index 0 is treated as the start node.
		path.Reverse();

		Vector3[] controlPoints = new Vector3[path.Count];
		Vector3 prevBinormal = Vector3.zero;
			
		for (int i = 0; i < path.Count - 1; ++i)
		{
			Vector3 currentPos = nodes[path[i]].Position;
			Vector3 nextPos = nodes[path[i + 1]].Position;
		

			Vector3 direction = Vector3.Normalize(nextPos - currentPos);
			// Cross(up, direction) is the horizontal unit vector to the right of travel.
			Vector3 binormal = Vector3.Cross(Vector3.up, direction).normalized;	
			// Adding the previous segment's side vector gives the corner bisector, so a 90° turn
			// places the point diagonally. The point sits 0.25 × width from the node, so width 8
			// gives 2 units. The first node has no previous vector and uses its own side.
			controlPoints[i] = binormal + prevBinormal;
			controlPoints[i].Normalize();
			
			controlPoints[i] *= 0.25f * nodes[path[i]].width;
			controlPoints[i] += currentPos;
			
			prevBinormal = binormal;
		}
			
		// The last node reuses the final segment's side vector, while a one-node path keeps its
		// node's center.
		controlPoints[path.Count - 1] = nodes[path[path.Count - 1]].Position + prevBinormal * 0.25f * nodes[path[path.Count - 1]].width;

		return controlPoints;
	}


	public Vector3[] FindRandomPath(Vector3 currentPosition)
	{
		if (endPoints.Length <= 1)
		{
			return new Vector3[]{currentPosition};	
		}

		EndPoint startEndPoint = FindNearestEndPoint(currentPosition);		
		EndPoint endEndPoint = startEndPoint;
		// Redraws until a different end point comes up; at least two exist here.
		while (object.ReferenceEquals(startEndPoint, endEndPoint))
		{
			endEndPoint = endPoints[Random.Range(0, endPoints.Length)];
		}

		Vector3[] foundPath = FindPath(startEndPoint.connection, endEndPoint.connection);
		if (null == foundPath)
		{
			return new Vector3[]{currentPosition};
		}

		// Wraps the node points with the exact end point positions at both ends.
		Vector3[] path = new Vector3[foundPath.Length + 2];			
		path[0] = startEndPoint.Position;
		foundPath.CopyTo(path, 1);
		path[path.Length - 1] = endEndPoint.Position;

		return path;
	}

	private EndPoint FindNearestEndPoint(Vector3 position)
	{
		EndPoint nearestEndPoint = null;
		float nearestToTargetSqDistance = float.MaxValue;
		for (int i = 0; i < endPoints.Length; ++i)
		{
			Vector3 toTarget = endPoints[i].Position - position;	
			float toTargetSqMag = toTarget.sqrMagnitude;
			// The comparison is strict, so the first of equally near end points wins.
			if (toTargetSqMag < nearestToTargetSqDistance)
			{
				nearestToTargetSqDistance = toTargetSqMag;					
				nearestEndPoint = endPoints[i];
			}
		}

		return nearestEndPoint;
	}
	
}
