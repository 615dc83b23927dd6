using UnityEngine;

/// <summary>
/// A crossing or bend of the street network. Links listed on either node are driven both ways.
/// </summary>
public class Node : MonoBehaviour
{
	public Node[] connections = new Node[0];
	/// <summary>
	/// Street width here; traffic keeps a quarter of it to the right of the node.
	/// </summary>
	public float width = 8f;

	/// <summary>
	/// Index in the street network's node list, set by the network.
	/// </summary>
	public int Index { get; set; }

	public Vector3 Position
	{
		get { return transform.position; }
	}
}
