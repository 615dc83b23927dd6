using System.Collections.Generic;

namespace GameTools
{
	/// <summary>
	/// A* search over nodes numbered 0 to numNodes - 1. The graph gives neighbours, costs and the goal
	/// test through Interface. One instance serves every search of its graph.
	/// </summary>
	public class AStar
	{
		public interface Interface
		{
			/// <summary>
			/// Null when the node has no neighbours.
			/// </summary>
			IList<int> FindNeighbors(int current);
			/// <summary>
			/// Estimated cost from source to the goal; never more than the real cost.
			/// </summary>
			float EstimateCost(int source, int target);
			/// <summary>
			/// Cost of the step between two neighbours.
			/// </summary>
			float CalculateCost(int source, int target);
			bool ReachedTarget(int current);
		}

		readonly float[] costFromStart;
		readonly float[] estimatedTotal;
		readonly int[] previous;
		readonly bool[] closed;
		readonly List<int> open = new List<int>();

		public AStar(int numNodes)
		{
			costFromStart = new float[numNodes];
			estimatedTotal = new float[numNodes];
			previous = new int[numNodes];
			closed = new bool[numNodes];
		}

		/// <summary>
		/// The cheapest path as node indices from the goal back to start, both included; null when
		/// no node reached by the search passes ReachedTarget.
		/// </summary>
		public List<int> Search(int start, int target, Interface graph)
		{
			for (int i = 0; i < costFromStart.Length; ++i)
			{
				costFromStart[i] = float.MaxValue;
				previous[i] = -1;
				closed[i] = false;
			}
			open.Clear();

			costFromStart[start] = 0f;
			estimatedTotal[start] = graph.EstimateCost(start, target);
			open.Add(start);

			while (open.Count > 0)
			{
				// The open node with the lowest estimated total is expanded next.
				int best = 0;
				for (int i = 1; i < open.Count; ++i)
				{
					if (estimatedTotal[open[i]] < estimatedTotal[open[best]])
						best = i;
				}
				int current = open[best];
				open.RemoveAt(best);

				if (graph.ReachedTarget(current))
				{
					List<int> path = new List<int>();
					for (int node = current; node != -1; node = previous[node])
						path.Add(node);
					return path;
				}

				closed[current] = true;
				IList<int> neighbors = graph.FindNeighbors(current);
				if (neighbors == null)
					continue;

				for (int i = 0; i < neighbors.Count; ++i)
				{
					int next = neighbors[i];
					if (closed[next])
						continue;

					float cost = costFromStart[current] + graph.CalculateCost(current, next);
					if (cost < costFromStart[next])
					{
						costFromStart[next] = cost;
						estimatedTotal[next] = cost + graph.EstimateCost(next, target);
						previous[next] = current;
						if (!open.Contains(next))
							open.Add(next);
					}
				}
			}
			return null;
		}
	}
}
