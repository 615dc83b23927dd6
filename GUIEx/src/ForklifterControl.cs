/*
 * Forklift control that adds fork joints to the wheel vehicle controls. Normally UpDown drives
 * both lift joints while the tilt gets zero input. With Modify held, UpDown drives the tilt
 * instead and the lifts get zero, so they ease to a stop and hold.
 */
using UnityEngine;

public class ForklifterControl : WheelVehicleControl
{
	public Vehicle.ComponentControl forkLift, forkLift2, forkTilt;

	public float ForkPosition
	{
		get
		{
			// Averages the two lifts' 0-1 values and clamps the result, e.g. 0.9 and 1.2 give 1.0.
			return Mathf.Clamp01(0.5f * (forkLift.JointValue + forkLift2.JointValue));
		}
	}

	protected override void OnAwake()
	{
		base.OnAwake();

		controls = new Vehicle.ComponentControl[] {forkLift, forkLift2, forkTilt};
		hookReference = GetComponentInChildren<ContainerFork>();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		if (!Modify)
		{
			forkLift.Update(UpDown, Time.deltaTime);
			forkLift2.Update(UpDown, Time.deltaTime);
			forkTilt.Update(0f, Time.deltaTime);
		}
		else
		{
			forkLift.Update(0f, Time.deltaTime);
			forkLift2.Update(0f, Time.deltaTime);
			forkTilt.Update(UpDown, Time.deltaTime);
		}
	}
}
