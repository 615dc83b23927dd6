/*
 * Drives a physics car toward the sum of the target vectors returned by its CarBehaviour
 * components. Awake caches the wheels, geometry and behaviours, and Start gives each behaviour
 * this car. Update turns the summed vector into ramped steering, throttle and brake, and
 * FixedUpdate writes them to the wheel colliders. A pair found by PredictNearestApproachTime,
 * ComputeNearestApproach and WillCollide is stored with SetPotentialCollision until a behaviour
 * reads and clears it.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
	/// <summary>
	/// -1 means not looked up yet, so NameToLayer runs on first access.
	/// </summary>
	private static int layer = -1;
	public static int Layer { get {
		if (layer == -1)
			layer = LayerMask.NameToLayer("NPC");
		return layer;
	} }

	public WheelCollider[] steeringWheels;
	public WheelCollider[] motorWheels;

	public float steerChange = 15f;
	public float steeringAngle = 35f;

	public float torqueChange = 1f;
	public float motorTorque = 5f;
	public float brakeTorque = 5f;

	private Transform myTransform;
	private Rigidbody myRigidBody;
	private WheelCollider[] wheels;
	private Vector3 obbCenter;
	private Vector3 obbSize;
	private float trackLength;
	private float wheelBase;

	private LightControl lightControl;

	private float throttle;
	private float steering;
	private float brake;
	/// <summary>
	/// Brake requested through SetBrake, summed until FixedUpdate applies and clears it, so
	/// IsBraking holds only within one physics step.
	/// </summary>
	private float externalBrake;

	private CarBehaviour[] behaviours;
	private Vector3 toTarget;
	private Car potentialCollision;
	private float potentialCollisionTime;

	public Vector3 Position { get { return myTransform.position; } }
	public Vector3 Velocity { get { return myRigidBody.velocity; } }
	public Vector3 Forward { get { return myTransform.forward; } }
	public Vector3 Right { get { return myTransform.right; } }
	public Quaternion Rotation { get { return myTransform.rotation; } }
	public Vector3 OBBCenter { get { return obbCenter; } }
	public Vector3 OBBSize { get { return obbSize; } }
	public bool IsBraking { get { return externalBrake > 0f; } }

	#region MonoBehaviour

	private void Awake()
	{
		myTransform = GetComponent<Transform>();
		myRigidBody = GetComponent<Rigidbody>();

		Transform com = transform.FindChild("CoM");
		if (com != null)
			myRigidBody.centerOfMass = com.localPosition;

		// Steering wheels come first in the array; indexes 0 and 1 of both arrays are read below,
		// so each array needs at least two wheels.
		wheels = new WheelCollider[steeringWheels.Length + motorWheels.Length];
		steeringWheels.CopyTo(wheels, 0);
		motorWheels.CopyTo(wheels, steeringWheels.Length);
		trackLength = Vector3.Distance(steeringWheels[0].transform.position, steeringWheels[1].transform.position);
		Vector3 steeringAxle = 0.5f * (steeringWheels[0].transform.position + steeringWheels[1].transform.position);
		Vector3 motorAxle = 0.5f * (motorWheels[0].transform.position + motorWheels[1].transform.position);
		wheelBase = Vector3.Distance(steeringAxle, motorAxle);

		lightControl = GetComponentInChildren<LightControl>();
		if (lightControl != null)
			lightControl.LightOff = true;

		throttle = 0f;
		steering = 0f;
		brake = 0f;

		// Without a BoxCollider obbSize stays zero, and WillCollide then reports a collision
		// without any box test.
		if (collider != null && collider is BoxCollider)
		{
			BoxCollider boxCollider = (BoxCollider)collider;
			obbCenter = boxCollider.center;
			obbSize = boxCollider.size;
		}

		behaviours = GetComponents<CarBehaviour>();
	}

	private void Start()
	{
		for (int i = 0; i < behaviours.Length; i++)
			behaviours[i].Initialize(this);
	}

	private void Update()
	{
		if (lightControl != null)
		{
			float sqrSpeed = myRigidBody.velocity.sqrMagnitude;
			if (sqrSpeed > float.Epsilon)
				lightControl.LightOff = false;
			else
				lightControl.LightOff = true;
		}

		// Vectors are summed, so each behaviour weighs by the length it returns, and that length
		// also sets the throttle below.
		toTarget = Vector3.zero;
		Vector3 t;
		for (int i = 0; i < behaviours.Length; i++)
		{
			if (behaviours[i].Evaluate(out t))
				toTarget += t;
		}

		float relativeAngle = 0f;
		float distanceToTargetSq = toTarget.sqrMagnitude;

		if (distanceToTargetSq > 0f)
		{
			Vector3 directionToTarget = toTarget.normalized;
			relativeAngle = Vector3.Angle(myTransform.forward, directionToTarget);
			Vector3 n = Vector3.Cross(myTransform.forward, directionToTarget);
			// Vector3.Angle is unsigned; a negative y in the cross product means the target lies
			// to the left, so the angle is negated.
			if (n.y < 0f)
				relativeAngle = -relativeAngle;
		}

		// A target 17.5 degrees to the right with steeringAngle 35 gives 0.5, and anything beyond
		// 35 degrees clamps to ±1; steering then moves toward it at 1 per second.
		float targetSteer = Mathf.Clamp(relativeAngle / steeringAngle, -1f, 1f);

		if (steering < targetSteer)
		{
			steering += Time.deltaTime;
			steering = Mathf.Min(steering, targetSteer);
		}
		else if (steering > targetSteer)
		{
			steering -= Time.deltaTime;
			steering = Mathf.Max(steering, targetSteer);
		}

		float targetThrottle = 0f;
		if (distanceToTargetSq > 0f)
		{
			targetThrottle = 1f;
			// Throttle drops as speed nears the distance: speed 5 with the target 10 away gives 1
			// - 25/100 = 0.75.
			float sqrSpeed = Velocity.sqrMagnitude;
			if (distanceToTargetSq > 0f)
				targetThrottle -= Mathf.Clamp01(sqrSpeed/distanceToTargetSq);
		}

		// While throttle rises the brake is released; while it falls the brake grows by the same
		// step, up to 1.
		if (throttle < targetThrottle)
		{
			throttle += Time.deltaTime;
			throttle = Mathf.Min(throttle, 1f);
			brake = 0f;
		}
		else if (throttle > targetThrottle)
		{
			throttle -= Time.deltaTime;
			throttle = Mathf.Max(throttle, 0f);
			brake += Time.deltaTime;
		}
		brake = Mathf.Clamp(brake, 0f, 1f);
	}

	public void SetBrake(float brake)
	{
		externalBrake += brake;
		throttle = 0f;
	}

	private void FixedUpdate()
	{
		float angle = steering * steeringAngle;
		// Clearing externalBrake right after use makes each SetBrake request last one physics
		// step.
		float brakeTrq = (externalBrake + brake) * brakeTorque;
		externalBrake = 0f;

		for (int i = 0; i < steeringWheels.Length; i++)
		{
			steeringWheels[i].steerAngle = angle;
			steeringWheels[i].brakeTorque = brakeTrq;
		}

		float motorTrq = throttle * motorTorque;

		for (int i = 0; i < motorWheels.Length; i++)
		{
			motorWheels[i].motorTorque = motorTrq;
			motorWheels[i].brakeTorque = brakeTrq;
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.magenta;
		if (myTransform != null)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawRay(myTransform.position, toTarget);

			float angle = steering * steeringAngle;
			if (Mathf.Abs(angle) > 5f)
			{
				// With angle 30, wheelBase 2.5 and trackLength 1.5, r = 0.75 + 2.5/0.5 = 5.75;
				// angles of 5 degrees or less are skipped, where the radius grows without bound as
				// the sine nears zero.
				float r = 0.5f*trackLength + wheelBase / Mathf.Sin(Mathf.Abs(angle) * Mathf.Deg2Rad);
				Vector3 o;
				if (angle > 0f)
					o = myTransform.right;
				else
					o = -myTransform.right;
				o = o * r + myTransform.position;

				Gizmos.color = Color.magenta;
				Gizmos.DrawLine(o, myTransform.position);
				Gizmos.DrawSphere(o, 1f);
			}
		}
	}

	#endregion

	#region Collision Detection

	public float PredictNearestApproachTime(Car other)
	{
		Vector3 otherToMe = other.Velocity - Velocity;
		float otherSpeed = otherToMe.magnitude;
		if (otherSpeed == 0f)
			return 0f;
		Vector3 otherPath = otherToMe.normalized;
		Vector3 otherToMeObs = Position - other.Position;
		float dotOP = Vector3.Dot(otherPath, otherToMeObs);
		return dotOP / otherSpeed;
	}

	public float ComputeNearestApproach(Car other, float time)
	{
		Vector3 movementMe = Velocity * time;
		Vector3 movementOther = other.Velocity * time;
		Vector3 positionMe = Position + movementMe;
		Vector3 positionOther = other.Position + movementOther;
		return Vector3.Distance(positionMe, positionOther);
	}

	public bool WillCollide(Car other, float time)
	{
		if (obbSize != Vector3.zero)
		{
			Vector3 positionMe = Position + Velocity * time;
			positionMe += Rotation * obbCenter;
			Vector3 positionOther = other.Position + other.Velocity * time;
			positionOther += other.Rotation * other.obbCenter;
			if (false == ToolFunctions.OBBIntersect(
				positionMe, Rotation, obbSize,
				positionOther, other.Rotation, other.obbSize))
				return false;
		}
		return true;
	}

	#endregion

	public void SetPotentialCollision(Car other, float time)
	{
		potentialCollision = other;
		potentialCollisionTime = time;
	}

	/// <summary>
	/// Reads and clears the stored pair, so each detection is handed out once; a newer
	/// SetPotentialCollision before polling replaces the older one.
	/// </summary>
	public bool PollPotentialCollision(out Car other, out float time)
	{
		other = potentialCollision;
		time = potentialCollisionTime;

		potentialCollision = null;
		potentialCollisionTime = 0f;

		return other != null;
	}
}
