using UnityEngine;

/// <summary>
/// Wheel base transform attaching to a wheel collider to apply
/// physics and update the graphical mesh.
/// </summary>
public class WheelConnection : MonoBehaviour
{
	/// <summary>
	/// The wheel collider reference.
	/// </summary>
	public WheelCollider wheel;
	
	/// <summary>
	/// If the steering angle is not applied to the wheel mesh.
	/// </summary>
	public bool disableSteering;
	
	/// <summary>
	/// If the wheel mesh does not rotate with the wheel rpm.
	/// </summary>
	public bool disableMotor;
	
	// Constant conversion factor from rpm to angular speed in deg/s, e.g. 360deg/s = 60rpm.
	private const float RPM_TO_ANGULARSPEED = 6f;
	
	// Cached transform references and intial states.
	private Transform myTransform;
	private Vector3 initOffset;
	private float initHeading;
	private Transform wheelTransform;
	private float rotation;
	
	// The ground hit layer (set via raycast everytime update occurs).
	private int groundHitLayer = -1;
	
	/// <summary>
	/// Name of the hit layer.
	/// </summary>
	/// <value>
	/// The name of the hit layer.
	/// </value>
	public string HitLayerName
	{
		get { return groundHitLayer!=-1 ? LayerMask.LayerToName(groundHitLayer) : "UNDEF"; }
	}
	
	/// <summary>
	/// The wheel raycast layers mask.
	/// </summary>
	private static int _wheelRaycastLayer = -1;
	
	private void Awake()
	{
		if(_wheelRaycastLayer==-1)
		{
			// A shared mask of the Default, Ground and Street layers, built once.
			_wheelRaycastLayer = (1<<LayerMask.NameToLayer("Default"))|
								 (1<<LayerMask.NameToLayer("Ground"))|
								 (1<<LayerMask.NameToLayer("Street"));
		}
	}

	private void Start()
	{
		if(null == wheel)
		{
			// Without a collider, the component disables itself and Update never runs.
			enabled = false;
		}
		else
		{
			myTransform = GetComponent<Transform>();
			initHeading = myTransform.localEulerAngles.y;
			rotation = 0f;
			
			wheelTransform = wheel.GetComponent<Transform>();
			
			// The mesh's offset from the collider, stored in the mesh's local space and reapplied
			// after each orientation update.
			initOffset = myTransform.position - wheelTransform.position;
			initOffset = myTransform.InverseTransformDirection(initOffset);			
		}
	}
	
	private void Update()
	{
		UpdateWheelMesh();
	}
	
	/// <summary>
	/// Places and orients the mesh from the collider every frame and records the hit layer that
	/// IsOnGround reads.
	/// </summary>
	private void UpdateWheelMesh()
	{
		bool hit;
		Vector3 pos = wheelTransform.position;
		RaycastHit newHit;
		// Casts down the collider's up axis over suspension plus radius, the wheel's full reach.
		hit = Physics.Raycast(pos, -wheelTransform.up, out newHit, wheel.suspensionDistance+wheel.radius, _wheelRaycastLayer);
		if(hit)
		{
			pos = newHit.point;
			groundHitLayer = newHit.collider.gameObject.layer;
		}
		else
		{
			// -1 means nothing was hit, which HitLayerName reports as "UNDEF".
			groundHitLayer = -1;
		}
		
		if(hit)
		{
			// Places the wheel center one radius above the contact point.
			pos += wheelTransform.up*wheel.radius;
		}
		else
		{
			// With no ground, the mesh hangs at full suspension extension.
			pos = wheelTransform.position - wheelTransform.up*wheel.suspensionDistance;
		}
		
		// Apply motor torque.
		if(!disableMotor)
		{
			// E.g. 60 rpm * 6 = 360°/s. WrapHeading keeps the angle bounded.
			rotation += wheel.rpm*RPM_TO_ANGULARSPEED*Time.deltaTime;
			rotation = ToolFunctions.WrapHeading(rotation);
		}
		
		// Disable steering if required.
		float heading = initHeading;
		if(!disableSteering)
		{
			// Spin is about local x and steering about y; any initial local x or z tilt is
			// discarded.
			heading += wheel.steerAngle;
		}
		
		// Update orientation.
		myTransform.localRotation = Quaternion.Euler(rotation,heading,0f);
		
		// Update position.		
		pos += myTransform.TransformDirection(initOffset);
		myTransform.position = pos;
	}
	
	/// <summary>
	/// Determines whether this instance is on ground the specified groundLayer.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is on ground the specified groundLayer; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='groundLayer'>
	/// If the wheel is on ground the specified groundLayer.
	/// </param>
	public bool IsOnGround(int groundLayer)
	{
		// Reflects the raycast from this component's last Update, not the physics step.
		return groundHitLayer == groundLayer;
	}
}
