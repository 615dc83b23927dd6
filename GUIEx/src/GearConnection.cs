using UnityEngine;

/// <summary>
/// Gear connection for amadeo and tangier vehicles.
/// </summary>
public class GearConnection : MonoBehaviour
{
	/// <summary>
	/// The gear stick axis around we rotate.
	/// </summary>
	public int axis;
	
	/// <summary>
	/// The angle switching the gear between forward, reverse and neutral.
	/// </summary>
	public float switchAngle = 30f;
	
	/// <summary>
	/// The shifting direction provided externally.
	/// 
	/// </summary>
	/// <value>
	/// The direction.
	/// -1 = reverse, 0=neutral, 1=forward.
	/// </value>
	public int Direction 
	{
		// Only this component reads the direction; others can only set it.
		private get; set;
	}
	
	/// <summary>
	/// Instance bound transform references   (caching to prevent lookups)
	/// </summary>
	private Transform myTransform;
	private Quaternion initRotation;
	
	private void Start()
	{
		// Resets to neutral, overwriting any Direction set before Start.
		Direction = 0;
		
		myTransform = GetComponent<Transform>();
		initRotation = myTransform.localRotation;
	}
	
	
	private void Update()
	{
		// Form vector of angular rotation.
		Vector3 targetEuler = Vector3.zero;
		// axis must be 0..2, because the Vector3 indexer throws otherwise. E.g. Direction -1 with
		// switchAngle 30 gives -30°.
		targetEuler[axis] = Direction*switchAngle;
		
		// Form rotation offset.
		Quaternion rotOffset = initRotation*Quaternion.Euler(targetEuler);
		
		// The tilt is applied in the stick's own initial frame.
		myTransform.localRotation = rotOffset;
	}
}
