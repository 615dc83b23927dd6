using UnityEngine;

/// <summary>
/// Stick connection for simulating a floor lever.
/// </summary>
public class StickConnection : MonoBehaviour
{
	/// <summary>
	/// The max rotation in degrees.
	/// </summary>
	public float maxRotation= 20f;
	
	// Cached references and initial states.
	private Transform myTransform;
	private Quaternion initRotation;
	private Vector3 direction;
	private Vector3 relativePosition;
	
	private void Start()
	{
		myTransform = GetComponent<Transform>();
		initRotation = myTransform.localRotation;
		relativePosition = Vector3.zero;
	}
	
	/// <summary>
	/// Sets the direction on a given axis.
	/// If axis = -1 no op.
	/// </summary>
	/// <param name='dir'>
	/// The direction (can be relative..).
	/// </param>
	/// <param name='axis'>
	/// Axis: 0=x,1=y,2=z.
	/// </param>
	public void SetDirection(float dir, int axis)
	{
		// Any axis other than -1 must be 0..2, or the indexer throws.
		if(axis != -1)
		{
			// Calls within a frame add up and are cleared at the end of Update, so input must be
			// resent every frame.
			direction[axis] += dir;
		}
	}
	
	/// <summary>
	/// direction acts as a rate: the relative position moves by it per second and is clamped to ±1
	/// per axis. E.g. 0.5 * maxRotation 20 = 10°.
	/// </summary>
	private void Update()
	{
		// Compute absolute position.
		relativePosition += direction*Time.deltaTime;
		
		// Limit to -1..1.
		for(int i=0;i<3;i++)
		{
			relativePosition[i] = Mathf.Clamp(relativePosition[i],-1f,1f);
		}
		
		// Normalize our rotations (around x and z axis).
		Vector3 endRotation = relativePosition;
		endRotation.x *= maxRotation;
		endRotation.y *= maxRotation;
		endRotation.z *= maxRotation;
		
		Quaternion rotOffset = Quaternion.Euler(endRotation);		
		myTransform.localRotation = initRotation*rotOffset;
		
		// Ease rotation out (relative position) if no movement occured.
		for(int i=0;i<3;i++)
		{
			if(Mathf.Abs(direction[i])<float.Epsilon)
			{
				// Axes without input this frame ease back toward zero.
				relativePosition[i] = Mathf.SmoothStep(relativePosition[i],0f, 5f*Time.deltaTime);
			}
		}
		
		// Clearing here makes input from a missed frame count as none.
		direction = Vector3.zero;
	}
}
