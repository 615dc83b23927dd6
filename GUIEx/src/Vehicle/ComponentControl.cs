using UnityEngine;

namespace Vehicle
{
	/// <summary>
	/// Drives one ConfigurableJoint along its single limited axis with ramped velocity. When input
	/// stops it switches to a position drive to hold still.
	/// </summary>
	[System.Serializable]
	public class ComponentControl
	{
		//
		// Public variables for modifying during runtime
		//
		public bool enabled = true;
		//
		// Public constants for serialization and the inspector editor
		//
		public ConfigurableJoint joint = null;			// The joint object that is directly manipulated
		public StickConnection stick = null;			// Optional graphical stick showing the user input
		public int stickAxis;							// Transform axis the stick timeline is connected to
		public bool invertStick; 						// Default or inverted showing of user input
		//
		// Public variables for the dummy scripts
		//
		public float acceleration = 1.0f;				// Intensity in accelerating of the joint
		public float velocity = 5.0f;					// Upper limit on x, z velocity
		public float zeroDuration = 0.7f;				// Zeroing the current velocity in given time
		public bool stopAtLimit = true;					// Used for doors on crane to snap at end
		/// <summary>
		/// Shrinks both limits: 0.01 turns ±2 into ±1.98.
		/// </summary>
		public float limitThreshold = 0.01f;			// Modify the limits for bone animation scaling
		//
		// Internal variables
		//
		private int axis = -1;							// Control axis for input value and to apply to
		private bool isLinear = false;					// Depending on joint movement
		private float change = 0.0f;					// Add velocity over time
		private bool isZeroing = false;					// Stop on input zero (door)
		/// <summary>
		/// Lower and upper bounds on the active axis; relativeValue is 0 and 1 at these.
		/// </summary>
		private float[] limit = null;					// Hard limits defined by rigid body
		private Quaternion initRotation;				// Additional rotation around primary joint axis
		private Quaternion jointRotation;				// Reorient secondary and tertiary axis

		private Vector3 jointValue;						// Position/rotation read from the joint for the cycle
		private float relativeValue = 0f;				// 0-1 percent depending on the axis limits

		private float currAcceleration;					// Acceleration in effect for the current input
		private float currVelocity;						// Velocity limit in effect for the current input
		//
		// Holding the joint to correct future drift in joint position/rotation
		//
		private bool holdingJoint = false;
		private JointDrive drive;

		//
		// Public Methods
		//

		public float JointValue
		{
			get
			{
				return relativeValue;
			}
		}

		public override string ToString()
		{
			if (null == joint)
			{
				return "<No Joint>";
			}

			// Valid only after Initialize has set axis and with a connectedBody present.
			Vector3 localVelocity = joint.transform.InverseTransformDirection(joint.connectedBody.velocity);
			localVelocity = jointRotation * localVelocity;

			Vector3 targetVelocity = isLinear ? joint.targetVelocity : joint.targetAngularVelocity;
			return string.Format("{0}: JV={1:f3} RV={2:f3} C={3:f3} LV={4:f3} TV={5:f3}", joint.name, jointValue, relativeValue, change, localVelocity[axis], targetVelocity[axis]);
		}
		//
		// Called on Update
		//
		public void Update(float dir, float timestep)
		{
			UpdateJointMotor(dir, timestep);
		}

		private ComponentSound sound = null;

		private void UpdateJointMotor(float dir, float timestep)
		{
			if (null == joint)
			{
				return;
			}

			// Lazy initialization in case this object is being enabled in runtime
			if (-1 == axis)
			{
				Initialize();
			}

			// If this is a placed object, disable the direct input handling
			if (!enabled)
			{
				return;
			}

			// Turbo scaling is reapplied every frame, so releasing the button restores the base
			// values.
			currAcceleration = acceleration;
			currVelocity = velocity;

			// Input is != 0 therefore process UI movement
			if (dir != 0.0f)
			{
				// 0-user ended, or the input reversed: the old direction's rate is dropped
				if (isZeroing || change * dir < 0.0f)
				{
					change = 0.0f;
					isZeroing = false;
				}

				// change is the rate added to target velocity per second. Holding input grows it
				// by acceleration per second, so velocity ramps ever faster up to the clamp.
				if (Input.GetButton("Turbo"))
				{
					float scale = GameConfig.Instance.accelerationButtonScale;
					currAcceleration = acceleration * scale;
					currVelocity = velocity * scale;
				}

				//----------------------
				// Use acceleration to determine change over 1 second
				change += currAcceleration * dir * timestep;

				if (null != stick)
				{
					float stickDir = invertStick ? dir : -dir;
					stick.SetDirection(stickDir, stickAxis);
				}

				// Back to a velocity drive so the target velocity moves the joint.
				SetJointHold(false);
			}
			else
			{
				// Set up zeroing or ignore if it's zeroed already
				isZeroing = true;

				if (isLinear)
				{
					// Rate that would bring velocity to zero in zeroDuration: target 3 with 0.7
					// gives -4.29 per second. It is recomputed each frame from the shrinking
					// velocity.
					change = -joint.targetVelocity[axis];
				}
				else
				{
					change = -joint.targetAngularVelocity[axis];
				}

				if (change != 0.0f)
				{
					change /= zeroDuration;

					// Limits for reaching "close enough" to zero
					float aThresh = isLinear ? 0.1f : 0.01f;
					// Below the threshold the velocity is forced to 0 and the joint is held. At
					// zeroDuration 0.7 the linear cutoff is a velocity of 0.07.
					if (Mathf.Abs(change) < aThresh)
					{
						change = 0.0f;

						// Assign change to motor
						Vector3 tgtVelocity = isLinear ? joint.targetVelocity : joint.targetAngularVelocity;
						tgtVelocity[axis] = 0.0f;
						if (isLinear)
						{
							joint.targetVelocity = tgtVelocity;
						}
						else
						{
							joint.targetAngularVelocity = tgtVelocity;
						}

						// Enable joint drive to hold 0 precisely
						SetJointHold(true);
					}
				}
			}

			// Latest update on the joint value
			UpdateJointValue();
		}

		private void SetJointHold(bool enable)
		{
			// Drives are reassigned only when the hold state actually changes.
			if (holdingJoint == enable)
			{
				return;
			}

			//------------------------------------------------
			// Change drive target to force to hold position
			if (enable)
			{
				Vector3 currTgt = Vector3.zero;
				// Only the active axis gets a target; the others stay zero.
				currTgt[axis] = jointValue[axis];

				// drive is a JointDrive struct copied in Initialize. Changing its mode has no
				// effect until it is assigned back below.
				drive.mode = JointDriveMode.Position;
				if (isLinear)
				{
					joint.targetPosition = currTgt;
				}
				else
				{
					joint.targetRotation = Quaternion.Euler(currTgt);
				}
			}
			else
			{
				drive.mode = JointDriveMode.Velocity;
			}
			//---
			// Enable adjusted drive mode
			switch (axis)
			{
			case 0:
				if (isLinear)
				{
					joint.xDrive = drive;
				}
				else
				{
					joint.angularXDrive = drive;
				}
				break;

			// Angular Y and Z share angularYZDrive.
			case 1:
				if (isLinear)
				{
					joint.yDrive = drive;
				}
				else
				{
					joint.angularYZDrive = drive;
				}
				break;

			case 2:
				if (isLinear)
				{
					joint.zDrive = drive;
				}
				else
				{
					joint.angularYZDrive = drive;
				}
				break;
			}

			holdingJoint = enable;
		}

		//
		// Called on Disable
		//
		public void Reset()
		{
			// Zeroes target velocity at once without a ramp and leaves the hold state unchanged.
			change = 0.0f;

			// Disable sound on disable
			if (null != sound)
			{
				sound.SetActive(false);
			}

			// Zero stick on disable
			if (null != stick)
			{
				stick.SetDirection(0f, stickAxis);
			}

			// Zero the target directly without applying change velocity
			if (isLinear)
			{
				joint.targetVelocity = Vector3.zero;
			}
			else
			{
				joint.targetAngularVelocity = Vector3.zero;
			}
		}
		//
		// Called on FixedUpdate without being checked
		//
		public void FixedUpdate(float timestep)
		{
			if (-1 == axis || !enabled)
			{
				// Accessing this before it's initialized, e.g. by "Blank" prefab which registers for fast updates
				return;
			}

			bool wasLimitHit = false;

			//-------------------
			// Check for stopping against limits
			if (stopAtLimit)
			{
				// Angular velocity is compared with its sign flipped against the direction of
				// relativeValue.
				float limitVelocity = isLinear ? joint.targetVelocity[axis] : -joint.targetAngularVelocity[axis];

				// Only motion further past a limit is stopped; moving back inside is still
				// allowed.
				if ((relativeValue < 0.0f  && limitVelocity < 0.0f) ||
					(relativeValue > 1.0f && limitVelocity > 0.0f))
				{
					// Clear velocity if limit reached
					if (isLinear)
					{
						joint.targetVelocity = Vector3.zero;
					}
					else
					{
						joint.targetAngularVelocity = Vector3.zero;
					}

					wasLimitHit = true;
				}
			}

			if (change != 0.0f)
			{
				//-------------------------------
				// Move the velocity along the axis
				Vector3 tgtVelocity = isLinear ? joint.targetVelocity : joint.targetAngularVelocity;
				//---
				// Apply change
				float newVelocity = tgtVelocity[axis] + change * timestep;
				// Clamped to ±currVelocity, which turbo enlarges.
				tgtVelocity[axis] = Mathf.Clamp(newVelocity, -currVelocity, currVelocity);

				if (isLinear)
				{
					joint.targetVelocity = tgtVelocity;
				}
				else
				{
					joint.targetAngularVelocity = tgtVelocity;
				}
			}

			//------------------------------
			// Update audio on/off
			if (null != sound)
			{
				// Sound plays only while input is ramping the joint and no limit stopped it.
				if (0.0f != change && !isZeroing && !wasLimitHit)
				{
					sound.SetActive(true);
				}
				else
				{
					sound.SetActive(false);
				}
			}
		}
		//
		// Calculates the transform on the axis from the current position
		//
		private void UpdateJointValue()
		{
			Transform myTransform = joint.transform;
			Transform otherTransform = joint.connectedBody.transform;

			if (isLinear)
			{
				// Determine the transformed anchor position on the connected body
				jointValue = otherTransform.transform.TransformPoint(joint.connectedAnchor);
				jointValue = myTransform.InverseTransformPoint(jointValue);

				// Get the offset (anchor) on the main joint
				jointValue -= joint.anchor;

				// Transform around to make along our axis
				jointValue = jointRotation * jointValue;
			}
			else
			{
				// Relative rotation times the inverse of the relative rotation at Initialize, so
				// the value measures from that pose.
				Quaternion qAngular = Quaternion.Inverse(myTransform.rotation) * otherTransform.rotation;
				qAngular *= initRotation;

				// Read from current transformation on the axis
				jointValue = qAngular.eulerAngles;

				// Readjust to (-180,180)
				jointValue.x = ToolFunctions.WrapHeading(jointValue.x);
				jointValue.y = ToolFunctions.WrapHeading(jointValue.y);
				jointValue.z = ToolFunctions.WrapHeading(jointValue.z);
			}

			// Map current joint value to relative 0-1 on the axis
			relativeValue = jointValue[axis] - limit[0];
			relativeValue /= limit[1] - limit[0];
		}

		private void Initialize()
		{
			Initialize(true);
		}

		private void Initialize(bool holdJoint)
		{
			//------------------------------
			// Detect the operating axis
			if (ConfigurableJointMotion.Limited == joint.xMotion)
			{
				axis = 0;
				isLinear = true;
				limit = new float[]{-joint.linearLimit.limit, joint.linearLimit.limit};
				drive = joint.xDrive;
			}
			else
			if (ConfigurableJointMotion.Limited == joint.yMotion)
			{
				axis = 1;
				isLinear = true;
				limit = new float[]{-joint.linearLimit.limit, joint.linearLimit.limit};
				drive = joint.yDrive;
			}
			else
			if (ConfigurableJointMotion.Limited == joint.zMotion)
			{
				axis = 2;
				isLinear = true;
				limit = new float[]{-joint.linearLimit.limit, joint.linearLimit.limit};
				drive = joint.zDrive;
			}
			else
			if (ConfigurableJointMotion.Limited == joint.angularXMotion)
			{
				axis = 0;
				isLinear = false;
				limit = new float[]{joint.lowAngularXLimit.limit, joint.highAngularXLimit.limit};
				drive = joint.angularXDrive;
			}
			else
			if (ConfigurableJointMotion.Limited == joint.angularYMotion)
			{
				axis = 1;
				isLinear = false;
				limit = new float[]{-joint.angularYLimit.limit, joint.angularYLimit.limit};
				drive = joint.angularYZDrive;
			}
			else
			if (ConfigurableJointMotion.Limited == joint.angularZMotion)
			{
				axis = 2;
				isLinear = false;
				limit = new float[]{-joint.angularZLimit.limit, joint.angularZLimit.limit};
				drive = joint.angularYZDrive;
			}

			if (-1 == axis)
			{
				Debug.LogWarning("Could not determine axis for " + joint + "!");
				// Without an axis there is nothing to drive: the control is turned off.
				enabled = false;
				return;
			}

			//-------------------------------------------------
			// Alter limits to what Unity animation system and bone stretch scale supports
			limit[0] *= 1.0f - limitThreshold;
			limit[1] *= 1.0f - limitThreshold;

			//----------------------------------------
			// Create rotation matrix around axis
			Vector3[] axisVectors = new Vector3[3];
			// Basis from axis, secondary axis and their cross product. Its inverse maps
			// joint-local vectors so component 0 lies along joint.axis.
			axisVectors[0] = joint.axis.normalized;
			axisVectors[1] = joint.secondaryAxis.normalized;
			axisVectors[2] = Vector3.Cross(axisVectors[0], axisVectors[1]).normalized;

			Matrix4x4 axisRotation = Matrix4x4.identity;
			axisRotation.SetColumn(0, axisVectors[0]);
			axisRotation.SetColumn(1, axisVectors[1]);
			axisRotation.SetColumn(2, axisVectors[2]);
			jointRotation = ToolFunctions.QuaternionFromMatrix(axisRotation);

			// World transform so that some X axis becomes unit X
			jointRotation = Quaternion.Inverse(jointRotation);

			// Additional rotation correction
			initRotation = Quaternion.Inverse(joint.transform.rotation) * joint.connectedBody.transform.rotation;
			initRotation = Quaternion.Inverse(initRotation);

			//---------------------------
			// Check for sound
			sound = joint.GetComponent<ComponentSound>();

			//------------------------------------------------------------
			// Reset center so that joint transforms are not adjusted on the motor (i.e. both local zero transforms are coincident)
			joint.rigidbody.centerOfMass = Vector3.zero;
			// Both centers of mass are zeroed so the local zero points of the two bodies coincide.
			joint.connectedBody.centerOfMass = Vector3.zero;
			//-----------------------------------------
			// Read the position in the correct format
			if (holdJoint)
			{
				UpdateJointValue();
				SetJointHold(true);
			}
		}

		public void OnGameLoaded(ref SaveGameData.SVehicleComponent data)
		{
			// Get to know the joint type after destroy and we need the position for UpdateJointValue and reset
			Initialize(false);

			joint.transform.localPosition = data.position.Vector3;
			joint.transform.localRotation = data.rotation.Quaternion;

			joint.connectedBody.transform.localPosition = data.otherPosition.Vector3;
			joint.connectedBody.transform.localRotation = data.otherRotation.Quaternion;

			// Without an axis there is no value to read or hold.
			if (-1 == axis)
			{
				return;
			}

			UpdateJointValue();
			SetJointHold(true);
		}

		public void OnGameSave(ref SaveGameData.SVehicleComponent data)
		{
			// Stores the same four local transforms that OnGameLoaded restores.
			data.position.Vector3 = joint.transform.localPosition;
			data.rotation.Quaternion = joint.transform.localRotation;

			data.otherPosition.Vector3 = joint.connectedBody.transform.localPosition;
			data.otherRotation.Quaternion = joint.connectedBody.transform.localRotation;
		}
	}
}
