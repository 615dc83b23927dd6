using UnityEngine;

/// <summary>
/// Where traffic enters or leaves the street network, linked to the node it drives to.
/// </summary>
public class EndPoint : MonoBehaviour
{
	public Node connection;

	public Vector3 Position
	{
		get { return transform.position; }
	}
}
