using UnityEngine;

/// <summary>
/// Hydraulic component connection.
/// </summary>
public class HydraulicConnection : MonoBehaviour
{
	/// <summary>
	/// The visual of the hydraulic.
	/// </summary>
	public Transform visual;
	
	/// <summary>
	/// The target the hydraulic shall connect to.
	/// </summary>
	public Transform target;
	
	/// <summary>
	/// The direction vector in local space.
	/// </summary>
	private Vector3 direction;
	
	/// <summary>
	/// The current direction in local space.
	/// </summary>
	private Vector3 currentDirection;
	
	private void Awake()
	{
		if(null == target)
		{
			// Without a target, the component disables itself and Update never runs.
			enabled = false;
			return;
		}
		
		// The rest direction to the target, captured once. The visual rotates by the change from
		// it.
		direction = transform.InverseTransformPoint(target.position);
		direction.Normalize();
	}
	
	private void Update()
	{
		currentDirection = transform.InverseTransformPoint(target.position);
		currentDirection.Normalize();
		
		// Overwrites the visual's local rotation, so its authored rest rotation is lost.
		visual.localRotation = Quaternion.FromToRotation(direction, currentDirection);
	}
	
	private void OnDrawGizmosSelected()
	{
	}
}
