using UnityEngine;

/// <summary>
/// The scene object of a container, added to the instantiated prefab by its ContainerInstance. It
/// sits in a stack holder slot, or is carried by a hook or fork, and Connect puts it into a slot or
/// takes it out. The prefab's pivot is the floor centre, like the slot positions.
/// </summary>
public class ContainerObject : MonoBehaviour, IViewTarget
{
	public delegate void ContainerDestroyCallback(ContainerObject container);

	const float HIGHLIGHT_DURATION = 3f;
	const float HIGHLIGHT_BLINK = 0.25f;

	private Logic.ContainerInstance containerInstance;
	private StackHolder stackHolder;
	/// <summary>
	/// The holder the container sat in last, where Reset puts it back.
	/// </summary>
	private StackHolder lastStackHolder;
	/// <summary>
	/// The transform the container was parented to in its slot.
	/// </summary>
	private Transform slotParent;
	private IHook hook;
	private float highlightTimer;
	private bool highlightOn;

	public Logic.ContainerInstance ContainerInstance
	{
		get { return containerInstance; }
	}

	/// <summary>
	/// The holder whose slot the container sits in, null while it is not stacked.
	/// </summary>
	public StackHolder StackHolder
	{
		get { return stackHolder; }
	}

	public Vector3 Position
	{
		get { return transform.position; }
	}

	/// <summary>
	/// The hook or fork carrying the container, null when none does.
	/// </summary>
	public IHook Hook
	{
		set { hook = value; }
	}

	/// <summary>
	/// A lost container, neither stacked nor carried, can go back to a free slot of the holder it
	/// came from.
	/// </summary>
	public bool CanReset
	{
		get
		{
			return containerInstance != null && stackHolder == null && (hook as Object) == null &&
				lastStackHolder != null && lastStackHolder.IsActive && lastStackHolder.HasSpace;
		}
	}

	public bool CanReorient
	{
		get { return stackHolder != null; }
	}

	Transform IViewTarget.Transform
	{
		get { return transform; }
	}

	string IViewTarget.Name
	{
		get { return containerInstance != null ? containerInstance.ContainerName + " " + containerInstance.GetDetails() : name; }
	}

	bool IViewTarget.IsValid
	{
		get { return this != null && gameObject.activeSelf; }
	}

	public void Initialize(Logic.ContainerInstance instance)
	{
		containerInstance = instance;
	}

	/// <summary>
	/// Called by the ContainerInstance when its slot changes. A holder snaps the container into the
	/// slot at localPosition, below parent if given (a custom slot), else below the holder. A null
	/// holder leaves the container where it is, and unparents it only from its old slot.
	/// </summary>
	public void SetPosition(StackHolder stackHolder, Vector3 localPosition, Transform parent)
	{
		this.stackHolder = stackHolder;
		if (null == stackHolder)
		{
			if (slotParent != null && transform.parent == slotParent)
			{
				transform.parent = null;
			}
			slotParent = null;
			return;
		}

		lastStackHolder = stackHolder;
		slotParent = parent != null ? parent : stackHolder.transform;
		transform.parent = slotParent;
		transform.localPosition = localPosition;
		transform.localRotation = Quaternion.identity;
		StopMotion();
	}

	/// <summary>
	/// Takes the container off its holder, then, for a target, puts it into the free slot under it
	/// if it is aligned with that slot within the container tolerances. A locked holder keeps its
	/// container.
	/// </summary>
	public void Connect(StackHolder target)
	{
		if (null == containerInstance)
			return;

		if (stackHolder != null && !stackHolder.Remove(containerInstance))
			return;

		if (null == target || !target.IsActive)
			return;

		int x, y, z;
		if (target.GetFreeStackPosition(Position, out x, out y, out z) && Container.RangeCheck(GetSlotOffset(target, x, y, z)))
		{
			target.Put(containerInstance, x, y, z);
		}
	}

	/// <summary>
	/// True when the container has moved out of its slot beyond the tolerances.
	/// </summary>
	public bool IsAwayFromStackHolder()
	{
		int x, y, z;
		if (null == stackHolder || !stackHolder.Find(containerInstance, out x, out y, out z))
			return false;

		return !Container.RangeCheck(GetSlotOffset(stackHolder, x, y, z));
	}

	public void Reset()
	{
		if (!CanReset)
			return;

		int x, y, z;
		if (lastStackHolder.FindEmpty(out x, out y, out z))
		{
			lastStackHolder.Put(containerInstance, x, y, z);
		}
	}

	public void Reorient()
	{
		if (containerInstance.ReorientOnStackHolder())
		{
			StopMotion();
		}
	}

	/// <summary>
	/// Plays the sound of the prefab's AudioSource where the container is; it outlasts the container.
	/// </summary>
	public void PlayHitFX()
	{
		AudioSource source = audio;
		if (source != null && source.clip != null)
		{
			AudioSource.PlayClipAtPoint(source.clip, Position, PlayerPrefs.GetFloat("VolumeFX", 1f));
		}
	}

	/// <summary>
	/// Lets the container blink for a few seconds so the player finds it.
	/// </summary>
	public void EnableHighlight()
	{
		highlightTimer = HIGHLIGHT_DURATION;
	}

	private void Update()
	{
		if (highlightTimer <= 0f)
			return;

		highlightTimer -= Time.deltaTime;
		bool on = highlightTimer > 0f && Mathf.FloorToInt(highlightTimer / HIGHLIGHT_BLINK) % 2 == 0;
		if (on != highlightOn)
		{
			highlightOn = on;
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				r.material.SetColor("_Color", on ? Color.yellow : Color.white);
			}
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (containerInstance != null && containerInstance.OnImpact(collision.relativeVelocity.magnitude) > 0f)
		{
			Notifications.Container.CreateDamage(this);
		}
	}

	private void OnDestroy()
	{
		if (ViewTargetList.Instance != null)
		{
			ViewTargetList.Instance.Remove(this);
		}

		// The carrier lets go of a container that disappears.
		IHook carrier = hook;
		hook = null;
		if ((carrier as Object) != null)
		{
			carrier.OnContainerDestroy(this);
		}
	}

	/// <summary>
	/// xyz is the slot's position in the container's space, w the yaw from the container to the slot
	/// (Container.RangeCheck lets a container turned round fit as well).
	/// </summary>
	private Vector4 GetSlotOffset(StackHolder holder, int x, int y, int z)
	{
		Vector3 slotPosition;
		Quaternion slotRotation;
		holder.GetWorldTransform(x, y, z, out slotPosition, out slotRotation);

		Vector4 offset = transform.InverseTransformPoint(slotPosition);
		offset.w = Mathf.DeltaAngle(transform.eulerAngles.y, slotRotation.eulerAngles.y);
		return offset;
	}

	private void StopMotion()
	{
		Rigidbody body = rigidbody;
		if (body != null)
		{
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
	}
}
