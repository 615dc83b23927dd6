using UnityEngine;

/// <summary>
/// Model connection which connect to a reference transform to determine
/// both position and rotation of the connected transform.
/// Used for scale buckets where the buckets does not need an update.
/// </summary>
public class ModelConnection : MonoBehaviour
{
	/// <summary>
	/// The reference transform.
	/// </summary>
	public Transform reference;
	
	/// <summary>
	/// The transform that gets positioned.
	/// </summary>
	private Transform myTransform;
	
	/// <summary>
	/// The position offset.
	/// </summary>
	private Vector3 positionOffset;
	
	/// <summary>
	/// The rotation offset.
	/// </summary>
	private Quaternion rotationOffset;
	
	private void Awake()
	{
		myTransform = GetComponent<Transform>();
		
		// This offset is in world space, so the model follows the reference's position but does
		// not orbit with its rotation.
		positionOffset = myTransform.position - reference.position;
		// The rotation offset is relative to the reference, so rotation does follow. reference
		// must be set before Awake.
		rotationOffset = Quaternion.Inverse(reference.rotation)*myTransform.rotation;
	}
	
	/// <summary>
	/// LateUpdate follows the reference after its Update has moved it this frame.
	/// </summary>
	private void LateUpdate()
	{
		myTransform.position = reference.position + positionOffset;
		myTransform.rotation = reference.rotation*rotationOffset;
	}
}
