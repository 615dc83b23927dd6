using UnityEngine;

/// <summary>
/// Saddle carrier special control. 
/// </summary>
public class SaddleCarrierControl : WheelVehicleControl
{
	/// <summary>
	/// The hook up down.
	/// </summary>
	public Vehicle.ComponentControl hookUpDown;
	
	/// <summary>
	/// The hook left right.
	/// </summary>
	public Vehicle.ComponentControl hookLeftRight;
	
	/// <summary>
	/// The control stick.
	/// </summary>
	public StickConnection controlStick;

	// Cached reference to the container hook.
	private ContainerHook containerHook;	
	
	protected override void OnAwake()
	{
		base.OnAwake();
		
		// The order of this array is the save-game order: Load and GetVehicleComponents match
		// entries by index.
		controls = new Vehicle.ComponentControl[] { hookUpDown,hookLeftRight};
		
		// Find the container hook child.
		containerHook = GetComponentInChildren<ContainerHook>();
		hookReference = containerHook;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// Update hook up and down.		
		hookUpDown.Update(UpDown, Time.deltaTime);		
		// Update hook left right.
		hookLeftRight.Update(LeftRight, Time.deltaTime);
		
		// Update control stick.
		if(controlStick!=null)
		{
			// Axis 0 follows torque and axis 2 follows steering. These inputs add up until the
			// stick's own Update clears them.
			controlStick.SetDirection(RelativeTorque,0);
			controlStick.SetDirection(RelativeSteer,2);
		}
		
		// On connect toggle.
		if(Connect)
		{
			// Reading Connect clears it, so one press toggles the hook once.
			containerHook.ToggleConnection();
		}
	}
}
