/// <summary>
/// CraneControl.cs
/// 
/// Controls the effect of input on the crane vehicle:
/// - Manages the update of the joints on Update
/// - Detects connect and update the frame
/// </summary>
using UnityEngine;

public class CraneControl : VehicleControl
{
	public Vehicle.ComponentControl cabinMove;
	public Vehicle.ComponentControl craneMove;
	public Vehicle.ComponentControl hookMove;

	private ContainerHook containerHook = null;

	protected override void OnAwake()
	{
		controls = new Vehicle.ComponentControl[]
		{
			cabinMove,
			craneMove,
			hookMove
		};

		containerHook = GetComponentInChildren<ContainerHook>();
		hookReference = containerHook;
	}

	protected override void OnUpdate()
	{
		// Forward/back moves the cabin, sideways input moves the crane, and up/down moves the
		// hook.
		cabinMove.Update(FwdBack, Time.deltaTime);
		craneMove.Update(Movement.x, Time.deltaTime);
		hookMove.Update(UpDown, Time.deltaTime);

		// One press picks up when empty and releases when holding. A ContainerHook child is
		// required.
		if (Connect)
		{
			containerHook.ToggleConnection();
		}
	}

	protected override void OnFixedUpdate()
	{
	}
}
