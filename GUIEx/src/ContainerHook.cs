/*
 * Crane hook connector. Trace keeps or finds the StackHolder under the hook. While nothing is
 * attached, Trace also raycasts down for a container, setting containerBody and inRange.
 * ToggleConnection either releases the attached container onto the traced holder and destroys the
 * FixedJoint, or snaps an in-range container to the hook. When snapping, it parents the container
 * and joins it with a FixedJoint on referencedBody, using break limits from GameConfig. A joint
 * break or container destruction clears this state. Update only draws the indicator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ContainerHook : ContainerConnector
{
	public Rigidbody referencedBody;
	public bool ignoreRotation = false;
	public AudioSource connectSound = null;
	public Container containerType = null;

	public float raycastOffset = 15f;
	public float rotationOffset = 90f;

	private VehicleControl vehicle = null;
	private Transform myTransform = null;

	private FixedJoint joint = null;
	private StackHolder stackHolder = null;

	private Rigidbody containerBody = null;

	private bool inRange = false;

	private void Awake()
	{
		myTransform = GetComponent<Transform>();
		vehicle = ToolFunctions.GetComponentInParent<VehicleControl>(myTransform);
	}

	private void Update()
	{
		bool aInRange = inRange;
		StackHolder aStackHolder = stackHolder;

		if ((container != null) && (container.ContainerInstance != null) && (container.ContainerInstance.DepartureAt != null))
		{
			aStackHolder = container.ContainerInstance.DepartureAt;
			// When the container's departure holder differs from the traced one, the indicator
			// shows out of range.
			if (!object.ReferenceEquals(aStackHolder, stackHolder))
			{
				aInRange = false;
			}
		}

		UpdateIndicator(aStackHolder, aInRange);
	}

	public void ToggleConnection()
	{
		if (joint != null)
		{
			if (container != null)
			{
				// Unparented first so the released container no longer moves with the hook.
				container.transform.parent = null;
				// Uses whichever holder Trace last found; that is null when none was traced.
				container.Connect(stackHolder);

				// The type is read before the container reference is cleared, for the tutorial
				// trigger below.
				Container cType = null;
				if (container.ContainerInstance != null)
				{
					cType = container.ContainerInstance.Container;
				}

				container.Hook = null;
				container = null;

				if (connectSound != null)
				{
					connectSound.Play();
				}

				if (cType != null)
				{
					Tutorial.OnTrigger(TutorialTrigger.ContainerDrop, cType);
				}
			}

			// The joint is destroyed even when no container was attached.
			Destroy(joint);
			joint = null;
		}
		else
		if ((containerBody != null) && inRange)
		{
			// Snaps to the hook with yaw reduced by rotationOffset, e.g. hook yaw 30 and offset 90
			// give container yaw -60.
			containerBody.transform.position = myTransform.position;
			Vector3 aRot = myTransform.eulerAngles;
			aRot.y -= rotationOffset;
			containerBody.transform.eulerAngles = aRot;

			containerBody.transform.parent = myTransform;

			joint = referencedBody.gameObject.AddComponent<FixedJoint>();
			joint.connectedBody = containerBody;

			GameConfig c = GameConfig.Instance;
			joint.breakForce = c.containerHookBreakForce;
			joint.breakTorque = c.containerHookBreakTorque;

			container = containerBody.GetComponentInChildren<ContainerObject>();
			if (container != null)
			{
				// Detaches the container from the holder it stood on.
				container.Connect(null);
				container.Hook = this;
				if (connectSound != null)
				{
					connectSound.Play();
				}
				if (container.ContainerInstance != null)
				{
					Tutorial.OnTrigger(TutorialTrigger.ContainerPickup, container.ContainerInstance.Container);
				}
			}
		}
	}

	/// <summary>
	/// While nothing is attached, this returns true whenever the raycast hits the container layer,
	/// even out of range or of the wrong type. While attached, it returns whether a holder is
	/// traced. The container trace overwrites the holder's offset and name.
	/// </summary>
	public bool Trace(out Vector4 offset, out string name)
	{
		offset = Vector4.zero;
		name = string.Empty;
		inRange = false;

		TraceStackHolder(ref offset, ref name);
		
		if (null == joint)
		{
			if (TraceContainer(ref offset, ref name))
			{
				return true;
			}
			return false;
		}

		return (stackHolder != null);
	}

	/// <summary>
	/// The current holder is kept while its own Trace succeeds. Otherwise the first holder of the
	/// vehicle's location that traces is taken. In both cases, w is the yaw difference plus
	/// rotationOffset.
	/// </summary>
	private void TraceStackHolder(ref Vector4 offset, ref string name)
	{
		if (stackHolder != null)
		{
			if (!stackHolder.Trace(myTransform.position, out offset, out name))
			{
				stackHolder = null;
			}
			else
			{
				offset = GetLocalOffset(offset);
				offset.w = Mathf.DeltaAngle(stackHolder.Transform.eulerAngles.y, myTransform.eulerAngles.y) + rotationOffset;
			}
		}

		if ((null == stackHolder) && (vehicle != null) && (vehicle.Location != null))
		{
			IList<StackHolder> stackHolders = vehicle.Location.StackHolder;
			for (int i = 0; i < stackHolders.Count; i++)
			{
				if (stackHolders[i].Trace(myTransform.position, out offset, out name))
				{
					stackHolder = stackHolders[i];
					offset = GetLocalOffset(offset);
					offset.w = Mathf.DeltaAngle(stackHolder.Transform.eulerAngles.y, myTransform.eulerAngles.y) + rotationOffset;
					break;
				}
			}
		}

		if (!ignoreRotation)
		{
			if (offset.w < -90f)
			{
				offset.w += 180f;
			}
			else
			if (offset.w > 90f)
			{
				offset.w -= 180f;
			}
		}
		else
		{
			offset.w = 0f;
		}

		if ((stackHolder != null) && Container.RangeCheck(offset))
		{
			inRange = true;
		}
	}

	/// <summary>
	/// Returns true whenever the ray hits the container layer, even when no usable container is
	/// found.
	/// </summary>
	private bool TraceContainer(ref Vector4 offset, ref string name)
	{
		// Only the container's own range counts for a pickup, not the stack slot traced before.
		containerBody = null;
		inRange = false;

		Vector3 raycastPosition = myTransform.position; 
		// The ray starts raycastOffset units above the hook along its up axis and is cast straight
		// down without a distance limit.
		raycastPosition += myTransform.up * raycastOffset;
		Ray ray = new Ray(raycastPosition, Vector3.down);
		RaycastHit hitInfo;

		if (!Physics.Raycast(ray, out hitInfo, float.MaxValue, Container.MaskLayer))
		{
			return false;
		}
		
		offset = GetLocalOffset(hitInfo.transform.position);

		if (!ignoreRotation)
		{
			offset.w = Mathf.DeltaAngle(hitInfo.transform.eulerAngles.y, myTransform.eulerAngles.y) + rotationOffset;
			if (offset.w > 90f)
			{
				offset.w -= 180f;
			}
			else
			if (offset.w < -90f)
			{
				offset.w += 180f;
			}
		}
		else
		{
			offset.w = 0f;
		}

		containerBody = hitInfo.rigidbody;
		if (containerBody != null)
		{
			ContainerObject containerObject = containerBody.GetComponentInChildren<ContainerObject>();
			if (containerObject != null)
			{
				if (containerObject.ContainerInstance != null)
				{
					// Containers with an instance count only when their type is the same object as
					// containerType. Containers without one count too, named by their game object.
					if (object.ReferenceEquals(containerObject.ContainerInstance.Container, containerType))
					{
						name = containerObject.ContainerInstance.GetDetails();
					}
					else
					{
						containerObject = null;
					}
				}
				else
				{
					name = containerObject.name;
				}
			}
			if (null == containerObject)
			{
				containerBody = null;
			}
		}

		if ((containerBody != null) && Container.RangeCheck(offset))
		{
			inRange = true;
		}

		return true;
	}

	/// <summary>
	/// Gives the hook-to-position vector in the vehicle's local axes, e.g. a point 3 m along the
	/// vehicle's forward becomes (0, 0, 3).
	/// </summary>
	private Vector3 GetLocalOffset(Vector3 position)
	{
		position -= myTransform.position;
		position = vehicle.transform.InverseTransformDirection(position);

		return position;
	}

	/// <summary>
	/// Unity removes the joint itself after calling this, so only the reference is dropped.
	/// </summary>
	private void OnJointBreak(float breakForce)
	{
		if (container != null)
		{
			Notifications.Container.CreateBreak(container);

			container.transform.parent = null;
			container.Connect(null);
			container.Hook = null;
			container = null;
		}
		joint = null;

		Debug.Log("JointBreak: " + breakForce);
	}

	protected override void OnContainerDestroyed()
	{
		if (joint != null)
		{
			Destroy(joint);
			joint = null;
		}

		// Forgets the traced holder and container body, and clears inRange, so the next Trace
		// starts from nothing.
		stackHolder = null;
		containerBody = null;
		inRange = false;
	}
}
