using UnityEngine;

/// <summary>
/// The player at the wheel. SetVehicle takes control of a vehicle and releases the one before; while
/// driving, the input axes and buttons are fed to the vehicle every frame, the main camera rides on
/// the vehicle's camera marker (turned to the view target list's focus), and DrawGUI draws the
/// driving HUD with the scene's VehicleUIs and the vehicle's VehicleHelp.
/// </summary>
public class PlayerController : MonoBehaviour
{
	private VehicleControl vehicle;
	private VehicleHelp help;
	private VehicleUI[] vehicleUIs;
	private bool firstPerson;
	private bool leaveVehicle;
	private bool noParking;

	private GUIContent contentLeave;
	private GUIContent contentNoParking;

	public bool IsControllingVehicle
	{
		get { return vehicle != null; }
	}

	/// <summary>
	/// True once the player clicked the leave button, until the next SetVehicle.
	/// </summary>
	public bool LeaveVehicle
	{
		get { return leaveVehicle; }
	}

	/// <summary>
	/// Set while a vehicle stands in a no parking area and blocks the day change.
	/// </summary>
	public bool NoParking
	{
		set { noParking = value; }
	}

	private VehicleUI[] VehicleUIs
	{
		get
		{
			if (null == vehicleUIs)
				vehicleUIs = (VehicleUI[])FindObjectsOfType(typeof(VehicleUI));
			return vehicleUIs;
		}
	}

	/// <summary>
	/// Releases the controlled vehicle, with its input cleared, and takes control of the given one
	/// (none for null). Returns the vehicle released.
	/// </summary>
	public VehicleControl SetVehicle(VehicleControl vehicle)
	{
		VehicleControl previous = this.vehicle;
		leaveVehicle = false;
		if (previous == vehicle)
			return previous;

		if (previous != null)
		{
			FeedInput(previous, false);
			previous.SetControlled(false);
		}

		this.vehicle = vehicle;
		help = null;
		if (vehicle != null)
		{
			vehicle.SetControlled(true);
			help = vehicle.GetComponent<VehicleHelp>();
		}

		foreach (VehicleUI ui in VehicleUIs)
		{
			ui.SetVehicle(vehicle);
		}
		return previous;
	}

	private void Update()
	{
		if (null == vehicle)
			return;

		FeedInput(vehicle, true);
		// Switches the camera between the vehicle's third person and first person markers.
		if (Input.GetButtonUp("View"))
			firstPerson = !firstPerson;
	}

	private void LateUpdate()
	{
		if (null == vehicle || null == Camera.main)
			return;

		Transform marker = firstPerson ? vehicle.FPSCamera : vehicle.TPSCamera;
		if (marker != null)
		{
			Transform view = Camera.main.transform;
			view.position = marker.position;
			view.rotation = marker.rotation;

			// A target chosen through the view target list turns the view to it.
			IViewTarget focus = ViewTargetList.Instance != null ? ViewTargetList.Instance.Focus : null;
			if (focus != null && focus.Transform != null)
				view.LookAt(focus.Transform.position, Vector3.up);
		}
	}

	/// <summary>
	/// Passes the player's input to the vehicle, or zero input when the player lets go of it.
	/// </summary>
	private void FeedInput(VehicleControl target, bool useInput)
	{
		target.SetSteering(useInput ? Input.GetAxis("Horizontal") : 0f);
		target.SetAcceleration(useInput ? Input.GetAxis("Vertical") : 0f);
		target.SetBrake(useInput && Input.GetButton("Brake"));
		target.SetUpDown(useInput ? Input.GetAxis("UpDown") : 0f);
		target.SetLeftRight(useInput ? Input.GetAxis("LeftRight") : 0f);
		target.SetFwdBack(useInput ? Input.GetAxis("FwdBack") : 0f);
		target.SetModify(useInput && Input.GetButton("Modify"));
		// The vehicle consumes a connect when it reads it, so only a release sets one.
		if (!useInput || Input.GetButtonUp("Connect"))
			target.SetConnect(useInput);
	}

	/// <summary>
	/// The driving HUD: portrait at the lower left with the vehicle UIs beside it, the help screen,
	/// a leave button at the upper left and the no parking warning at the top.
	/// </summary>
	public void DrawGUI()
	{
		if (null == vehicle)
			return;

		float x = 0f;
		float y = Screen.height;
		if (vehicle.portrait != null)
		{
			Rect rectPortrait = new Rect(0f, Screen.height - vehicle.portrait.height, vehicle.portrait.width, vehicle.portrait.height);
			GUI.DrawTexture(rectPortrait, vehicle.portrait);
			x = rectPortrait.xMax;
			y = rectPortrait.y;
		}

		foreach (VehicleUI ui in VehicleUIs)
		{
			ui.DrawGUI(x, y);
		}

		if (help != null)
			help.DrawHelpScreen();

		if (null == contentLeave)
		{
			contentLeave = new GUIContent(LocaMgr.GetLocaText("HUD.LeaveVehicle"));
			contentNoParking = new GUIContent(LocaMgr.GetLocaText("DayState.NoParkingZone"));
		}

		Vector2 size = GUI.skin.button.CalcSize(contentLeave);
		if (GUI.Button(new Rect(0f, 0f, size.x, size.y), contentLeave))
		{
			UISound.Play("Click");
			leaveVehicle = true;
		}

		if (noParking)
		{
			size = GUI.skin.box.CalcSize(contentNoParking);
			GUI.Box(new Rect(0.5f * (Screen.width - size.x), 0f, size.x, size.y), contentNoParking);
		}
	}
}
