using UnityEngine;

/// <summary>
/// Steering wheel connection.
/// </summary>
public class SteeringWheel : MonoBehaviour
{
	/// <summary>
	/// The max rotation in degrees.
	/// </summary>
	public float maxRotation= 720f;
	
	/// <summary>
	/// The relative rotation -1..1.
	/// </summary>
	/// <value>
	/// The relative rotation.
	/// </value>
	public float RelativeRotation 
	{
		private get; set;
	}
	
	private Quaternion initRotation;
	private Transform myTransform;
	
	private void Start()
	{
		RelativeRotation = 0;		
		myTransform = GetComponent<Transform>();
		initRotation = myTransform.localRotation;
	}
	
	private void Update()
	{
		// Compute rotation with non-linear exponential ease in and out.
		float rot = 1f - Mathf.Exp(-Mathf.Abs(RelativeRotation));
		rot *= Mathf.Sign (RelativeRotation);
		Quaternion rotOffset = initRotation*Quaternion.Euler(0f, rot*maxRotation, 0f);
		myTransform.localRotation = rotOffset;
	}
}
