using UnityEngine;

/// <summary>
/// Pedal connection to a floor lever.
/// </summary>
public class PedalConnection : MonoBehaviour
{
	/// <summary>
	/// The axis around which the connection rotates.
	/// </summary>
	public int axis;
	
	/// <summary>
	/// Rotation range from 0 to max value.
	/// </summary>
	public float Range = -0.5f;

	/// <summary>
	/// If this pedal is a rotating pedal.
	/// Otherwise a translating pedal.
	/// </summary>
	public bool rotate;

	/// <summary>
	/// Value 0..1.
	/// </summary>
	/// <value>
	/// The relative value.
	/// </value>
	public float RelativeValue 
	{
		private get; set;
	}
	
	// Cached and restored local rotation.
	private Transform myTransform;
	private Vector3 initPosition;
	private Quaternion initRotation;
	
	private void Start()
	{
		// Resets to 0, overwriting any value set before Start.
		RelativeValue = 0.0f;
		myTransform = GetComponent<Transform>();
		initPosition = myTransform.localPosition;
		initRotation = myTransform.localRotation;
	}
	
	private void Update()
	{
		Vector3 dir;
		switch(axis)
		{
		// Any axis other than 1 or 2 falls back to x.
		default:
		case 0:
			dir = Vector3.right;
			break;
		case 1:
			dir = Vector3.up;
			break;
		case 2:
			dir = Vector3.forward;
			break;
		}
		
		if(!rotate)
		{
			// Slides along the axis in the current local orientation. E.g. value 1 with Range -0.5
			// moves 0.5 units along the negative axis.
			dir = myTransform.localRotation*dir;
			dir *= RelativeValue*Range;
			dir += initPosition;
			myTransform.localPosition = dir;
		}
		else
		{
			// Range is in degrees here. Multiplying before initRotation applies the tilt about the
			// parent-space axis.
			Quaternion rotOffset = Quaternion.AngleAxis(RelativeValue*Range, dir);
			rotOffset *= initRotation;
			myTransform.localRotation = rotOffset;
		}
	}
}
