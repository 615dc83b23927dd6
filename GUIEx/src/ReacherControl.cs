using UnityEngine;

/// <summary>
/// Reacher special control.
/// </summary>
public class ReacherControl : WheelVehicleControl
{
	/// <summary>
	/// The rotator component.
	/// </summary>
	public Vehicle.ComponentControl rotator;

	/// <summary>
	/// The extractor component.
	/// </summary>
	public Vehicle.ComponentControl extractor;

	/// <summary>
	/// The hand component.
	/// </summary>
	public Vehicle.ComponentControl hand;

	/// <summary>
	/// The side component.
	/// </summary>
	public Vehicle.ComponentControl side;

	// Cached reference to the container hook.
	private ContainerHook containerHook;	

	protected override void OnAwake()
	{
		base.OnAwake();
		
		// The order of this array is the save-game order: Load and GetVehicleComponents match
		// entries by index, so reordering breaks existing saves.
		controls = new Vehicle.ComponentControl[] { rotator, extractor, hand, side};
		
		// Find the container hook child.
		containerHook = GetComponentInChildren<ContainerHook>();
		hookReference = containerHook;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// Modify switches which pair of components the two arm axes drive. The idle pair still
		// gets a zero input each frame.
		if(!Modify)
		{
			rotator.Update(UpDown, Time.deltaTime);
			hand.Update(LeftRight, Time.deltaTime);
			extractor.Update(0.0f, Time.deltaTime);
			side.Update(0.0f, Time.deltaTime);
		}
		else
		{
			extractor.Update(UpDown, Time.deltaTime);
			side.Update(LeftRight, Time.deltaTime);
			rotator.Update(0.0f, Time.deltaTime);
			hand.Update(0.0f, Time.deltaTime);
		}
		
		if(Connect)
		{
			// Reading Connect clears it, so each SetConnect(true) toggles the hook once.
			containerHook.ToggleConnection();
		}
	}
}
