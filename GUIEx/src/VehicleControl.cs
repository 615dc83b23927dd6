using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract vehicle control class.
/// </summary>
public abstract class VehicleControl : MonoBehaviour, GUIEx.IRolloutElement, IViewTarget
{
	/// <summary>
	/// The vehicle description.
	/// </summary>
	public GUIEx.VehicleDescription description;
	
	/// <summary>
	/// The vehicle portrait seen in rollout.
	/// </summary>
	public Texture2D portrait;
	
	/// <summary>
	/// The vehicle cost.
	/// </summary>
	public int cost;
	
	/// <summary>
	/// Daily cost. This is the amount of money deducted in the evening for the rent.
	/// </summary>
	public int dailyCost = 100;
	
	// Conversion factor between game units and meters (0.25m per game unit).
	private const float GAME_UNIT_TO_MS = 1.0f/4.0f;	
	
	// Conversion factor from m/s to km/h.
	private const float MS_TO_KMH = 3600f/1000f;
	
	// Conversion factor from game units to km/h.
	private const float GAME_UNIT_TO_KMH = GAME_UNIT_TO_MS*MS_TO_KMH;
	
	/// <summary>
	/// The driver prefab. The driver is only instantiated if one is assigned here.
	/// </summary>
	public Driver driverPrefab;
	
	/// <summary>
	/// The driver prefix. This string is used to determine which driver animations are played.
	/// E.g. if prefix is "Driver" and a steering animation is played then the animation "Driver_S" is used.
	/// </summary>
	public string driverPrefix;
	
	/// <summary>
	/// The size of the driver.
	/// </summary>
	public float driverScale = 1.0f;
	
	/// <summary>
	/// The parent transform under which the driver is instantiated.
	/// If none is specified it is parented under the VehicleControl transform itself.
	/// </summary>
	public Transform driverParent;
	
	/// <summary>
	/// If the driver shall play steering animations.
	/// </summary>
	public bool driverUseSteeringAnims;
	
	/// <summary>
	/// The sound played when the vehicle collides with the environment at a fast speed.
	/// </summary>
	public AudioClip damageSound;
	
	/// <summary>
	/// The current acceleration.
	/// </summary>
	private Vector2 movement = Vector2.zero;
	
	/// <summary>
	/// The brake value.
	/// </summary>
	private bool brake;

	/// <summary>
	/// The up down value for the reacher arm.
	/// </summary>
	private float upDown;

	/// <summary>
	/// The left right value for the reacher arm.
	/// </summary>
	private float leftRight;
	
	/// <summary>
	/// The fwd back value for the saddle carrier.
	/// </summary>
	private float fwdBack;
	
	/// <summary>
	/// The modify key.
	/// </summary>
	private bool modify;
	
	/// <summary>
	/// The connect key.
	/// </summary>
	private bool connect;
	
	/// <summary>
	/// If a VControl has control over this vehicle.
	/// </summary>
	private bool isControlled;
	
	/// <summary>
	/// If this vehicle can be resetted.
	/// </summary>
	public bool canBeResetted;

	/// <summary>
	/// Instance wide transform reference (no lookup need).
	/// </summary>
	private Transform myTransform;
	
	/// <summary>
	/// Instance wide rigid body reference (no lookup need).
	/// </summary>
	public Rigidbody customRigidBody;
	/// <summary>
	/// Set in Awake, and customRigidBody wins over the child search.
	/// </summary>
	private Rigidbody myRigidBody;
	
	/// <summary>
	/// The FPS camera transform.
	/// </summary>
	private Transform fpsCamera;

	/// <summary>
	/// The TPS camera transform.
	/// </summary>
	private Transform tpsCamera;

	/// <summary>
	/// The FPS target marker.
	/// </summary>
	private Transform fpsTarget;
	
	/// <summary>
	/// The detail camera for this vehicle, if any.
	/// </summary>
	private DetailCamera detailCamera;
	
	/// <summary>
	/// The light controls.
	/// </summary>
	private LightControl[] lightControls;
	
	/// <summary>
	/// The component controls. To be filled by derived classes.
	/// </summary>
	protected Vehicle.ComponentControl[] controls;
	
	/// <summary>
	/// The hook reference. To be filled by derived classes.
	/// </summary>
	protected IHook hookReference;
	
	/// <summary>
	/// The driver instance.
	/// </summary>
	private Driver driver;

	/// <summary>
	/// Cached location list.
	/// </summary>
	private static Location[] locationList;
	
	/// <summary>
	/// The current location.
	/// </summary>
	protected Location location;
	
	#region Abstract Methods
	/// <summary>
	/// OnAwake runs last in Awake, after cameras, lights and the driver are set up. The other two
	/// run first in Update and FixedUpdate.
	/// </summary>
	protected abstract void OnAwake();
	protected abstract void OnUpdate();
	protected abstract void OnFixedUpdate();
	#endregion
	
	#region Explicit Interface Implementations
	Vector2 GUIEx.IRolloutElement.CalcSize()
	{
		return description.CalcSize (); 
	}
	
	void GUIEx.IRolloutElement.Draw(bool enabled, GUIEx.IGameInterface gameInterface, float width, float height)
	{
		description.Draw(enabled, gameInterface, width, height);
	}
	
	bool GUIEx.IRolloutElement.IsValid
	{
		get { return true; }
	}
	
	bool GUIEx.IRolloutElement.IsDirty
	{
		get { return description.IsDirty; }
	}
	
	Transform IViewTarget.Transform
	{
		get { return fpsTarget; }
	}
	
	string IViewTarget.Name
	{
		get { return description.Name; }
	}

	/// <summary>
	/// A vehicle is a valid view target only while it is controlled.
	/// </summary>
	bool IViewTarget.IsValid
	{
		get { return IsControlled; }
	}
	#endregion
	
	/// <summary>
	/// Vehicle layer.
	/// </summary>
	private static int layer = -1;
	public static int Layer 
	{
		get {
			// -1 means the layer has not been looked up yet. If no "Vehicle" layer exists,
			// NameToLayer keeps returning -1 and the lookup repeats on every read.
			if(layer==-1)
			{
				layer = LayerMask.NameToLayer("Vehicle");
			}
			return layer;
		}
	}
	
	/// <summary>
	/// A bit mask with only the vehicle layer set.
	/// </summary>
	public static int MaskLayer 
	{
		get { return (1<<Layer); }
	}
	
	/// <summary>
	/// x is steering and y is acceleration, each clamped to -1..1 by the setters.
	/// </summary>
	protected Vector2 Movement
	{
		get { return movement; }
	}
	
	protected bool Brake
	{
		get { return brake; }
	}
	
	protected float UpDown
	{
		get { return upDown; }
	}
	
	protected float LeftRight
	{
		get { return leftRight; }
	}
	
	protected float FwdBack
	{
		get { return fwdBack; }
	}
	
	public bool Modify
	{
		get { return modify; }
	}
	
	protected bool Connect
	{
		get { 
			// Reading consumes the flag: only the first reader after SetConnect(true) sees true.
			bool c = connect;
			connect = false;
			return c; 
		}
	}
	
	public bool IsControlled
	{
		get { return isControlled; }
	}
	
	public Vector3 Position
	{
		get { return myTransform.position; }
	}

	public Quaternion Rotation
	{
		get { return myTransform.rotation; }
	}
	
	protected Vector3 Velocity
	{
		get { return myRigidBody!=null ? myRigidBody.velocity : Vector3.zero; }
	}
	
	public float Speed
	{
		// Signed speed along the vehicle's forward axis: negative when reversing, and sideways
		// drift is ignored.
		get { return Vector3.Dot (myTransform.forward, Velocity); }
	}
	
	public float KMH
	{
		// E.g. Speed 10 units/s * 0.25 = 2.5 m/s, * 3.6 = 9 km/h.
		get { return Speed*GAME_UNIT_TO_KMH; }
	}
	
	public Transform FPSCamera
	{
		get { return fpsCamera; }
	}

	public Transform TPSCamera
	{
		get { return tpsCamera; }
	}
	
	public DetailCamera DetailCamera
	{
		get { return detailCamera; }
	}
	
	public Driver Driver
	{
		get { return driver; }
	}
	
	/// <summary>
	/// Resets the location list. This needs to be called when locations are enabed/disabled,
	/// otherwise vehicles will not see those as part of location list.
	/// </summary>
	public static void InvalidateLocationList()
	{
		locationList = null;
	}
	
	public Location Location
	{
		get { return location; }
	}
	
	private void Awake()
	{
		// Initialize location list if not done before.
		if(locationList==null)
		{
			// Filled once for all vehicles with the locations active at that moment. Later changes
			// need InvalidateLocationList.
			locationList = (Location[])FindObjectsOfType(typeof(Location));
		}

		myTransform = GetComponent<Transform>();
		
		// Find rigid body or assign custom one.
		myRigidBody = customRigidBody;
		if(null==myRigidBody)
		{
			myRigidBody = GetComponentInChildren<Rigidbody>();
		}
		
		// Set center of mass.
		Transform com = ToolFunctions.FindChild(myTransform, "CoM");
		if(com!=null && myRigidBody!=null)
		{
			// The "CoM" marker's position is converted into the rigid body's local space.
			myRigidBody.centerOfMass = myRigidBody.transform.InverseTransformPoint (com.position);
		}
		
		// Find camera and target markers.
		fpsCamera = ToolFunctions.FindChild(transform, "FPS_Camera");
		fpsTarget = ToolFunctions.FindChild(transform, "FPS_Target");
		tpsCamera = ToolFunctions.FindChild(transform, "TPS_Camera");
		// Without a third-person camera marker, the FPS camera is used for both views.
		if(null==tpsCamera)
		{
			tpsCamera = fpsCamera;
		}

		detailCamera = GetComponentInChildren<DetailCamera>();
		if(detailCamera!=null)
		{
			// The detail camera stays off until the vehicle becomes controlled.
			detailCamera.gameObject.SetActive(false);			
		}
		
		lightControls = GetComponentsInChildren<LightControl>();
		
		// description must be assigned in the inspector, since it is dereferenced here
		// unconditionally.
		description.Vehicle = this;

		// Create a driver instance.
		if(driverPrefab != null && null == driver)
		{
			driver = (Driver)Instantiate(driverPrefab);
			
			// If a parent has been specified use that, otherwise use this vehicle as parent.
			if(driverParent!=null)
			{
				driver.transform.parent = driverParent;
			}
			else
			{
				driver.transform.parent = transform;
			}
			driver.transform.localPosition = Vector3.zero;
			driver.transform.localRotation = Quaternion.identity;
			// The scale is relative to the chosen parent.
			driver.transform.localScale = Vector3.one * driverScale;
			driver.animPrefix = driverPrefix;
		}
		
		// Runs last so derived classes can rely on everything set up above.
		OnAwake();		
	}
	
	/// <summary>
	/// Holds the enabled vehicles. vehicles is an array copy of it, nulled whenever the list
	/// changes and rebuilt lazily by List.
	/// </summary>
	private static List<VehicleControl> vehicleList = new List<VehicleControl>();
	
	private static VehicleControl[] vehicles;
	
	private void OnEnable()
	{
		// Attach instance to placement target list.
		if(ViewTargetList.Instance!=null && fpsTarget!=null)
		{
			ViewTargetList.Instance.Add(this);
		}
		
		// The Contains check keeps a vehicle from being listed twice.
		if(!vehicleList.Contains(this))
		{
			vehicleList.Add(this);
			vehicles = null;
		}
	}
	
	private void OnDisable()
	{
		if(vehicleList.Remove(this))
		{
			vehicles = null;
		}

		// Remove instance from placement target list.
		if(ViewTargetList.Instance!=null && fpsTarget!=null)
		{
			ViewTargetList.Instance.Remove(this);
		}
	}
	
	/// <summary>
	/// Set the vehicle controlled by a VControl.
	/// </summary>
	/// <param name='isControlled'>
	/// If the vehicle is controlled.
	/// </param>
	public virtual void SetControlled(bool isControlled)
	{
		// Repeating the current state does nothing, so components are not reset twice.
		if(this.isControlled == isControlled)
		{
			return;
		}
		this.isControlled = isControlled;
		// If the vehicle isn't controlled anymore turn off lights and reset all controls.
		if(!this.isControlled)
		{
			for(int i=0;i<lightControls.Length;i++)
			{
				lightControls[i].lightOn = false;
			}
			
			// Relies on controls having been filled by the derived OnAwake.
			for(int i=0;i<controls.Length;i++)
			{
				controls[i].Reset();
			}
			
			// Disable detail camera.
			if(detailCamera!=null)
			{
				detailCamera.gameObject.SetActive(false);
			}
		}
		else
		{
			// Enable detail camera.
			if(detailCamera!=null)
			{
				detailCamera.gameObject.SetActive(true);
			}
		}
	}

	private void Update()
	{
		OnUpdate();
		
		// Check if lights signal has been pressed.
		if(lightControls.Length>0 && IsControlled && Input.GetButtonUp("Lights"))
		{
			// GetButtonUp fires once per release. Each light flips its own state, so lights that
			// differ keep differing.
			for(int i=0;i<lightControls.Length;i++)
			{
				lightControls[i].lightOn = !lightControls[i].lightOn;
			}
		}
	}
	
	private void FixedUpdate()
	{
		OnFixedUpdate();
		
		// Unlike the other loops, this one tolerates a null controls array.
		for(int i=0;controls!=null && i<controls.Length;i++)
		{
			controls[i].FixedUpdate(Time.fixedDeltaTime);
		}
		
		// Remove location if vehicle is outside.
		if(location!=null && !location.IsInsideArea(myTransform.position))
		{
			// The current location is kept while inside its area. A new one is searched only after
			// leaving it.
			location = null;
		}
		
		// Find location if location is not set.
		if(null==location)
		{
			// Rebuilt here after InvalidateLocationList.
			if(locationList==null)
			{
				locationList = (Location[])FindObjectsOfType(typeof(Location));
			}
			for(int i=0;i<locationList.Length;i++)
			{
				Location loc = locationList[i];
				// The first location in list order wins where areas overlap.
				if( loc.IsInsideArea(myTransform.position))
				{
					location = loc;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the vehicle steering.
	/// </summary>
	/// <param name='dir'>
	/// Direction -1..1.
	/// </param>
	public void SetSteering(float dir)
	{
		movement.x = Mathf.Clamp(dir, -1f, 1f);
	}
	
	/// <summary>
	/// Sets the vehicle acceleration.
	/// </summary>
	/// <param name='dir'>
	/// Direction -1..1.
	/// </param>
	public void SetAcceleration(float dir)
	{
		movement.y = Mathf.Clamp(dir, -1f, 1f);
	}
	
	/// <summary>
	/// Set the vehicle brake.
	/// </summary>
	/// <param name='active'>
	/// If active.
	/// </param>
	public void SetBrake(bool active)
	{
		brake = active;
	}
	
	/// <summary>
	/// Sets the up down.
	/// </summary>
	/// <param name='dir'>
	/// Direction -1..1.
	/// </param>
	public void SetUpDown(float dir)
	{
		upDown = Mathf.Clamp(dir, -1f, 1f);
	}
	
	/// <summary>
	/// Sets the left right.
	/// </summary>
	/// <param name='dir'>
	/// Direction -1..1.
	/// </param>
	public void SetLeftRight(float dir)
	{
		leftRight = Mathf.Clamp(dir, -1f, 1f);
	}
	
	/// <summary>
	/// Sets the fwd back.
	/// </summary>
	/// <param name='dir'>
	/// Direction -1..1.
	/// </param>
	public void SetFwdBack(float dir)
	{
		fwdBack = Mathf.Clamp(dir, -1f, 1f);
	}
	
	/// <summary>
	/// Sets the modify.
	/// </summary>
	/// <param name='active'>
	/// If active.
	/// </param>
	public void SetModify(bool active)
	{
		modify = active;
	}
	
	/// <summary>
	/// Sets the connect.
	/// </summary>
	/// <param name='active'>
	/// If active.
	/// </param>
	public void SetConnect(bool active)
	{
		connect = active;
	}
	
	public virtual void Reset(Vector3 position, Quaternion rotation)
	{
		// Clears every input, including a pending connect, before moving the vehicle.
		movement = Vector2.zero;
		brake = false;
		upDown = 0.0f;
		leftRight = 0.0f;
		fwdBack = 0.0f;
		modify = false;
		connect = false;
		
		for(int i=0;i<controls.Length;i++)
		{
			controls[i].Reset();
		}
		
		// Only the transform is moved; rigidbody velocity is not touched here.
		myTransform.position = position;
		myTransform.rotation = rotation;
	}
	
	/// <summary>
	/// Notifies the vehicle that the container has been removed.
	/// (Was searching for better solution but apparently no callback exists).
	/// </summary>
	/// <param name="container">
	/// The container being removed.
	/// </param>
	public void OnContainerRemove(ContainerObject container)
	{
		if(hookReference != null)
		{
			hookReference.OnContainerDestroy(container);
		}
	}
	
	private static System.Type wheelColliderType;
	
	private void OnCollisionEnter(Collision collision)
	{
		if(!IsControlled)
		{
			return;
		}
		
		if(wheelColliderType == null)
		{
			wheelColliderType = typeof(WheelCollider);
		}
		
		// Avg hit point of all contacts.
		Vector3 hitPoint = Vector3.zero;
		
		// Scan if all of our contacts are wheels, if so, no collision check.
		bool isWheelCollisionOnly = true;
		// thisCollider is our side of each contact. The impact counts unless every one of our
		// contacts is a WheelCollider.
		for(int i=0;i<collision.contacts.Length;i++)
		{
			hitPoint += collision.contacts[i].point;
			
			System.Type thisType = collision.contacts[i].thisCollider.GetType();
			if(!thisType.Equals (wheelColliderType))
			{
				isWheelCollisionOnly = false;
			}
		}
		
		// A collision with zero contacts also returns here, so the averaging below never divides
		// by zero.
		if(isWheelCollisionOnly)
		{
			return;
		}
		
		// Compute avg hit point.
		hitPoint /= (float)collision.contacts.Length;
		
		// We are only interested in horizontal velocity.
		Vector3 checkVelocity = new Vector3(collision.relativeVelocity.x,0f,collision.relativeVelocity.z);
		// Compares squared speeds, so the config value is a squared speed: e.g. 5 units/s needs
		// 25.
		if(checkVelocity.sqrMagnitude >= GameConfig.Instance.vehicleCollisionVelocitySq)
		{
			Tutorial.OnVehicleImpact();
			
			// While a crash clip is playing, further impacts make no sound rather than stacking.
			if(damageSound!=null && !crashSoundActive)
			{
				StartCoroutine(PlayCrashSound(hitPoint));
			}
		}
	}
	
	private bool crashSoundActive = false;
	
	/// <summary>
	/// Play the crash sound.
	/// </summary>
	/// <returns>
	/// The crash sound coroutine.
	/// </returns>
	/// <param name='position'>
	/// At impact position.
	/// </param>
	private IEnumerator PlayCrashSound(Vector3 position)
	{
		// Stays set for the full clip length.
		crashSoundActive = true;
		float clipLength = damageSound.length;
		// Volume comes from the "VolumeFX" preference, defaulting to 1.
		AudioSource.PlayClipAtPoint(damageSound, position, PlayerPrefs.GetFloat("VolumeFX",1));
		yield return new WaitForSeconds(clipLength);
		crashSoundActive = false;
	}
	
	/// <summary>
	/// Gets a cached list of all created vehicle controls.
	/// </summary>
	/// <value>
	/// The list.
	/// </value>
	public static VehicleControl[] List
	{
		get {
			if(vehicles==null)
			{
				// The same array is returned until a vehicle is enabled or disabled, so callers
				// share it.
				vehicles = vehicleList.ToArray();
			}
			return vehicles;
		}
	}
	
	/// <summary>
	/// Show all components for debugging in rollout.
	/// </summary>
	protected void ShowComponents()
	{
		GUILayout.BeginVertical(GUI.skin.box);
		for(int i=0;i<controls.Length;i++)
		{
			// Disabled components are left out of the debug display.
			if(!controls[i].enabled)
			{
				continue;
			}
			
			GUILayout.Box(controls[i].ToString());
		}
		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// Fills the component data from specified save game data set.
	/// </summary>
	/// <param name="data">
	/// Save game data array.
	/// </param>
	public void Load(SaveGameData.SVehicleComponent[] data)
	{
		for(int i=0;i<controls.Length;i++)
		{
			// data needs at least controls.Length entries, in the order GetVehicleComponents wrote
			// them.
			controls[i].OnGameLoaded(ref data[i]);
		}
	}
	
	/// <summary>
	/// Gets the vehicle component states.
	/// </summary>
	/// <returns>
	/// Save game data array.
	/// </returns>
	public SaveGameData.SVehicleComponent[] GetVehicleComponents()
	{
		// One entry per control, in controls order.
		SaveGameData.SVehicleComponent[] data = new SaveGameData.SVehicleComponent[controls.Length];
		for(int i=0;i<controls.Length;i++)
		{
			controls[i].OnGameSave(ref data[i]);
		}
		return data;
	}
	
	/// <summary>
	/// Actual debug UI display. May be overritten if default display is not sufficient.
	/// </summary>
	protected virtual void ShowDebugUI()
	{
		ShowComponents ();
	}
}
