using UnityEngine;

/// <summary>
/// Wheel based vehicle control typically used for tangier, amadeo and reacher.
/// </summary>
public abstract class WheelVehicleControl : VehicleControl
{
	
	/// <summary>
	/// The time it takes to reach 0 torque once no gas is pedaled anymore.
	/// </summary>
	public float torqueZeroTime = 0.5f;
	
	/// <summary>
	/// The estimated top speed in m/s.
	/// </summary>
	public float estimatedTopSpeed = 1f;
	
	/// <summary>
	/// The wheels providing acceleration.
	/// </summary>
	public WheelCollider[] motorizedWheels;

	/// <summary>
	/// The wheels providing steering.
	/// </summary>
	public WheelCollider[] steeringWheels;
	
	/// <summary>
	/// The steering scales per steering wheel.
	/// Can be used to implement ackermann steering.
	/// </summary>
	public float[] steeringScale;
	
	/// <summary>
	/// The gas pedal.
	/// </summary>
	public PedalConnection gasPedal;
	
	/// <summary>
	/// The max torque. For the reacher this is the hydraulic system force.
	/// </summary>
	public float maxTorque;

	/// <summary>
	/// The torque change per second.
	/// </summary>
	public float torqueChange;
	
	/// <summary>
	/// The current torque.
	/// </summary>
	private float torque;
	
	/// <summary>
	/// The brake pedal.
	/// </summary>
	public PedalConnection brakePedal;
	
	/// <summary>
	/// The brake value.
	/// </summary>
	private float brakeValue;

	/// <summary>
	/// The brake torque.
	/// Torque conversion from brage value and brake scale.
	/// </summary>
	private float brakeTorque;
	
	/// <summary>
	/// The brake force multiplier.
	/// This is required as brakeTorque = maxTorque * brakeValue * brakeForceMultiplier;
	/// Originally designed to be 1 so brakeTorque would be maxTorque * brakeValue.
	/// Can be tweaked on a per vehicle basis.
	/// </summary>
	public float brakeForceMultiplier = 1f;
	
	/// <summary>
	/// The brake speed.
	/// </summary>
	public float brakeSpeed = 0.6f;
	
	/// <summary>
	/// The gear.
	/// </summary>
	public GearConnection gear;

	/// <summary>
	/// The steering wheel.
	/// </summary>
	public SteeringWheel steeringWheel;
	
	/// <summary>
	/// The max steer.
	/// </summary>
	public float maxSteer;
	
	/// <summary>
	/// The steer.
	/// </summary>
	private float steer;
	
	/// <summary>
	/// Steer recenter time from full left -> center.
	/// </summary>
	public float steerRecenterTime = 0.7f;
	
	/// <summary>
	/// Relative torque -1..1.
	/// 
	/// </summary>
	/// <value>
	/// The relative torque.
	/// </value>
	protected float RelativeTorque
	{
		// maxTorque must be non-zero. Torque is clamped to ±maxTorque, so this stays in -1..1.
		get { return torque/maxTorque; }
	}
	
	/// <summary>
	/// The relative speed of the vehicle, based on estimatedTopSpeed.
	/// Value may exceed the -1..1 range.
	/// </summary>
	/// <value>
	/// The relative speed.
	/// </value>
	public float RelativeSpeed
	{
		// E.g. Speed 6 with estimatedTopSpeed 4 gives 1.5.
		get { return Speed/estimatedTopSpeed; }
	}
	
	/// <summary>
	/// Gets the relative steer -1..1.
	/// </summary>
	/// <value>
	/// The relative steer.
	/// </value>
	public float RelativeSteer
	{
		// maxSteer must be non-zero. Steer is clamped to ±maxSteer, so this stays in -1..1.
		get { return steer/maxSteer; }
	}

	/// <summary>
	/// The wheel connections. Wheel connections lookup their physical wheel counterparts
	/// in the defined list.
	/// </summary>
	private WheelConnection[] wheels;
	
	/// <summary>
	/// If the vehicle is on street.
	/// This is used to signal the player if he is off street.
	/// </summary>
	private bool isOnStreet;
	
	/// <summary>
	/// The left street time.
	/// </summary>
	private float leftStreetTime;
	
	/// <summary>
	/// The street warning delay.
	/// This is needed in cases where vehicle is going off street etc (destroys ride).
	/// </summary>
	private float warningDelay;
	
	/// <summary>
	/// If the warning has been issued.
	/// </summary>
	private bool warningIssued;
	
	/// <summary>
	/// The ground layer.
	/// </summary>
	private static int groundLayer = -1;

	/// <summary>
	/// Invoked when vehicle is awaken.
	/// </summary>
	protected override void OnAwake()
	{
		torque = 0f;
		steer = 0f;
		brakeValue = 0f;
		
		// A missing or wrong-length scale array is replaced by all 1s, so configured values are
		// dropped, not padded.
		if(steeringScale==null || steeringScale.Length!=steeringWheels.Length)
		{
			steeringScale = new float[steeringWheels.Length];
			for(int i=0;i<steeringScale.Length;i++)
			{
				steeringScale[i] = 1f;
			}
		}
		
		if(groundLayer==-1)
		{
			// Static and looked up once for all wheel vehicles.
			groundLayer = LayerMask.NameToLayer("Ground");
		}
		
		wheels = GetComponentsInChildren<WheelConnection>();
		// Starts on street so no warning fires at spawn.
		isOnStreet = true;
	}
	
	protected override void OnUpdate() 
	{
		if(!IsControlled)
		{
			// An uncontrolled vehicle holds full brake with zero torque and steer. FixedUpdate
			// still pushes these values to the wheels.
			steer = 0f;
			torque = 0f;
			brakeValue = 1f;
			return;
		}
		
		HandleMotor();
		HandleSteering();
		
		if(steeringWheel!=null)
		{
			steeringWheel.RelativeRotation = RelativeSteer;
		}
		
		if(gasPedal!=null)
		{
			// Shows the magnitude, so reverse throttle presses the pedal too.
			gasPedal.RelativeValue = Mathf.Abs(RelativeTorque);
		}
		
		if(brakePedal!=null)
		{
			brakePedal.RelativeValue = brakeValue;
		}
		
		if(gear!=null)
		{
			// The gear follows the sign of torque, so it stays in reverse while any reverse torque
			// remains.
			if(torque>0)
			{
				gear.Direction = 1;
			}
			else if(torque<0)
			{
				gear.Direction = -1;
			}
			else
			{
				gear.Direction = 0;
			}
		}
		
		// If off street logic is delayed we update the delay and don't do proper work with the warning.
		if(warningDelay>0f)
		{
			// During the delay, leftStreetTime is neither advanced nor reset.
			warningDelay -= Time.deltaTime;
		}
		else if(!isOnStreet)
		{
			leftStreetTime += Time.deltaTime;
			
			// If you were on the street and left it for more than the specified time signal it to the player.
			if(leftStreetTime>=GameConfig.Instance.offStreetPenaltyTime && !warningIssued)
			{
				// warningIssued limits the warning to one per off-street stretch.
				warningIssued = true;

				Tutorial.OnLeftStreet();
				
				Notifications.Message.CreateWarning(LocaMgr.GetLocaText("Message.LeftStreet"));				
			}
		}
		else
		{
			// If warning has been issued and we are back on street we start the delay again.
			// This is to protect against short bumps and jumps on the road, so they won't destroy the ride.
			if(warningIssued)
			{
				// After returning to the street, warnings are suppressed for offStreetSafeTime.
				warningDelay = GameConfig.Instance.offStreetSafeTime;
				warningIssued = false;
			}
			leftStreetTime = 0f;
		}
	}

	/// <summary>
	/// Actual physics handling.
	/// </summary>
	protected override void OnFixedUpdate()
	{
		UpdateWheelPhysics();
	}

	public override void Reset (Vector3 position, Quaternion rotation)
	{
		base.Reset (position, rotation);
		torque = 0f;
		steer = 0f;
		// Pushes zero steer and torque to the wheels now instead of waiting for the next
		// FixedUpdate. brakeValue is kept.
		UpdateWheelPhysics();
	}
	
	/// <summary>
	/// Handles the motor updates.
	/// </summary>
	private void HandleMotor()
	{
		// Motor torque.
		float motor = Movement.y*torqueChange*Time.deltaTime;
		
		// With no throttle, torque decays exponentially with time constant torqueZeroTime. E.g.
		// torque 100, T 0.5, dt 0.02 gives a step of -4; torque is about 37% after T, not zero.
		if(motor==0f)
		{
			motor = (-torque/torqueZeroTime)*Time.deltaTime;
		}
		
		float newTorque = torque + motor;		
		
		newTorque = Mathf.Clamp(newTorque, -maxTorque, maxTorque);
		
		
		// The threshold is in game units/s, i.e. 0.05 m/s.
		bool isAlmostZeroSpeed = Mathf.Abs(Speed)<0.2f;
		bool isZeroMotor = Mathf.Abs(Movement.y)<0.01f;
		
		// Brake value (3 cases).
		// 1. Player wants to reverse the currently driven direction by steering in the other
		//	  direction -> Increase brake value emphasizing reverse speed.
		if(Movement.y!=0f && Mathf.Sign(Movement.y)!=Mathf.Sign(Speed) && !isAlmostZeroSpeed)
		{
			// Opposing input while moving fills the brake at 10x input per second: full reverse
			// input brakes fully in 0.1 s.
			brakeValue += Mathf.Abs(Movement.y*10.0f)*Time.deltaTime;
		}
		// 2. Player self brakes by not providing any motor torque.
		else if(isZeroMotor && !Brake && isAlmostZeroSpeed)
		{
			// At a standstill with no throttle, the brake fills in 1 s.
			brakeValue += Time.deltaTime;
		}
		// 3a. Player presses brake down -> Increase brake value.
		else if(Brake)
		{
			brakeValue += brakeSpeed*Time.deltaTime;
		}
		// 3b. Player released brake -> Decrease brake value.
		else
		{
			// Release is 5x faster than pressing: with brakeSpeed 0.6, a full brake clears in
			// about 0.33 s.
			brakeValue -= 5.0f*brakeSpeed*Time.deltaTime;
		}
		
		brakeValue = Mathf.Clamp01(brakeValue);
		
		if(newTorque != torque)
		{
			torque = newTorque;
		}
	}
	
	/// <summary>
	/// Handles the steering updates.
	/// </summary>
	private void HandleSteering()
	{
		// Inverted sign: positive input gives a negative steer angle.
		float delta = -Movement.x;
		if(delta==0f)
		{
			// Recenter steering wheel once action has stopped and velocity is low or zero.
			// We don't want to confuse the player by centering steering once steering wheel
			// is released but moving too fast.
			if(Velocity.sqrMagnitude > 0.001f)
			{
				// Exponential return toward center with time constant steerRecenterTime.
				delta = (-steer/steerRecenterTime)*Time.deltaTime;
			}
		}
		float newSteer = steer + delta;
		newSteer = Mathf.Clamp(newSteer, -maxSteer, maxSteer);
		
		if(newSteer != steer)
		{
			steer = newSteer;
		}
	}
	
	/// <summary>
	/// Updates the wheel physics.
	/// </summary>
	private void UpdateWheelPhysics()
	{
		// Update steering using steering scale.
		for(int i=0;i<steeringWheels.Length;i++)
		{
			// steeringScale is indexed in parallel with steeringWheels; OnAwake guarantees equal
			// lengths.
			steeringWheels[i].steerAngle = steer*steeringScale[i];
		}
		
		// E.g. brakeValue 0.5, maxTorque 200 and multiplier 1 give 100.
		brakeTorque = brakeValue;
		brakeTorque *= maxTorque*brakeForceMultiplier;

		// Update wheels.
		for(int i=0;i<motorizedWheels.Length;i++)
		{
			// Only motorized wheels receive motor and brake torque.
			motorizedWheels[i].motorTorque = torque;
			motorizedWheels[i].brakeTorque = brakeTorque;
		}
		
		// Iterate all wheels and count grounded (on ground layer) ones.
		int wheelsOnGround = 0;
		for(int i=0;i<wheels.Length;i++)
		{
			if(wheels[i].IsOnGround(groundLayer))
			{
				wheelsOnGround++;
			}
		}
		
		// If on average more than half of the wheels are off the street notify the player.
		if(wheelsOnGround>wheels.Length/2)
		{
			isOnStreet = false;
		}
		else
		{
			isOnStreet = true;
		}
	}
}
