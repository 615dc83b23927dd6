/*
 * Fork connector for forklifts, driven by trigger events and Update. The first container and the
 * first rack StackHolder entering its triggers are remembered. Each frame Update checks whether
 * the container lines up with a free slot and refreshes the indicator. If the container has a
 * departure holder, that holder replaces the rack in reach. When the container leaves the trigger
 * while in range, it is connected to the rack as a drop. When the rack leaves while a container is
 * carried, the container is disconnected as a pickup.
 */
using UnityEngine;

public class ContainerFork : ContainerConnector
{
	private StackHolder stackHolder = null;
	private GameObject stackHolderObject = null;
	
	private bool inRange = false;

	// Update is called once per frame
	private void Update()
	{
		StackHolder effectiveStackHolder = stackHolder;
		if ((container != null) && (container.ContainerInstance != null) && (container.ContainerInstance.DepartureAt != null))
		{
			effectiveStackHolder = container.ContainerInstance.DepartureAt;
		}

		if ((effectiveStackHolder != null) && (container != null))
		{
			UpdateRangeCheck(effectiveStackHolder);
		}
		else
		{
			inRange = false;
		}

		UpdateIndicator(effectiveStackHolder, inRange);

		// A container still attached to a holder is released once it has moved away from it.
		if ((container != null) && (container.StackHolder != null))
		{
			if (container.IsAwayFromStackHolder())
			{
				container.Connect(null);
			}
		}
	}

	/// <summary>
	/// Offset xyz is the free slot position in the container's local space; w is the yaw difference
	/// folded into [-90, 90], so a container turned 180° still fits, e.g. 170° becomes -10°.
	/// </summary>
	private void UpdateRangeCheck(StackHolder sh)
	{
		inRange = false;

		Vector3 worldPosition = container.Position;
		int stackX, stackY, stackZ;
		if (sh.GetFreeStackPosition(worldPosition, out stackX, out stackY, out stackZ))
		{
			Quaternion worldRotation;
			sh.GetWorldTransform(stackX, stackY, stackZ, out worldPosition, out worldRotation);

			Vector4 offset = container.transform.InverseTransformPoint(worldPosition);

			offset.w = Mathf.DeltaAngle(container.transform.eulerAngles.y, sh.transform.eulerAngles.y);
			if (offset.w > 90f)
			{
				offset.w -= 180f;
			}
			else if (offset.w < -90f)
			{
				offset.w += 180f;
			}

			inRange = Container.RangeCheck(offset);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (Container.Layer == other.gameObject.layer)
		{
			// Only one container is held; others entering are ignored until it exits.
			if (null == container)
			{
				container = other.GetComponent<ContainerObject>();
				if (container != null)
				{
					container.Hook = this;
				}
			}
		}
		else
		if (StackHolder.Layer == other.gameObject.layer)
		{
			if (null == stackHolder)
			{
				RackTrigger rt = other.GetComponent<RackTrigger>();
				if ((rt != null) && (rt.stackHolder != null))
				{
					stackHolder = rt.stackHolder;
					stackHolderObject = other.gameObject;
				}
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (Container.Layer == other.gameObject.layer)
		{
			if (container != null && object.ReferenceEquals(container.gameObject, other.gameObject))
			{
				if (stackHolder != null) 
				{
					// Uses the inRange computed by the last Update.
					if (inRange)
					{
						container.Connect(stackHolder);
						if (container.ContainerInstance != null)
						{
							Tutorial.OnTrigger(TutorialTrigger.ContainerDrop, container.ContainerInstance.Container);
						}
					}
				}

				// The hook is cleared on exit whether or not the container was dropped.
				container.Hook = null;
				container = null;
			}
		}
		else
		if (StackHolder.Layer == other.gameObject.layer)
		{
			if ((stackHolderObject != null) && object.ReferenceEquals(stackHolderObject, other.gameObject))
			{
				if (container != null)
				{
					container.Connect(null);
					if (container.ContainerInstance != null)
					{
						Tutorial.OnTrigger(TutorialTrigger.ContainerPickup, container.ContainerInstance.Container);
					}
				}
				stackHolder = null;
                stackHolderObject = null;
			}
		}
	}

	protected override void OnContainerDestroyed()
	{
		// The base class clears the container right after this.
		inRange = false;
	}
}
