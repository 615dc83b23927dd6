/*
 * Sets the segment mover's speed each frame for a train in the Transport cycle. The arriving stop
 * point is the fixed waitDistance along the track. Objects in the trigger bring it to a halt in
 * both phases. When departing, it accelerates from rest and finishes at the track end. Returning
 * false ends the phase.
 */
using UnityEngine;

public class TrainTransport : Transport
{
	// editor settings
	public float speed = 50.0f;
	public float brakeDuration = 5.0f;
	public float waitDistance = 1000.0f;
	
	private bool isArriving;
	private float currentSpeed;
	private float targetSpeed;
	
	protected override void BeginMovement (float delay, bool isArriving)
	{
		this.isArriving = isArriving;
		
		if (this.isArriving)
		{
			currentSpeed = speed;
			targetSpeed = speed;
		}
		else
		{
			currentSpeed = 0.0f;
			targetSpeed = speed;
		}
		base.BeginMovement (delay, isArriving);
	}
	
	protected override void StopMovement (bool isArriving)
	{
		base.StopMovement (isArriving);
	}
	
	protected override bool HandleMovement ()
	{
		bool result = true;

		if (AreObjectsInTrigger)
		{
			targetSpeed =  0.0f;
		}
		else
		{
			targetSpeed = speed;
		}
		
		if (isArriving)
		{
			float distanceTarget = waitDistance - segmentMover.Distance;
			if (distanceTarget <= 0.0f)
			{
				currentSpeed = 0.0f;
				result = false;
			}
			else
			{
				// Braking distance comes from the target speed, so it is 0 while halted for the
				// trigger, and the branch below then takes over.
				float distanceBrake = targetSpeed * brakeDuration;
				
				if (distanceTarget <= distanceBrake)
				{
					// With speed 50 and brakeDuration 5 (250 units): at 125 units the speed is
					// 50×0.65 = 32.5. At 240 units, 1.11×50 is clamped to 50. The 0.15 term leaves
					// 7.5 at the stop point.
					currentSpeed = targetSpeed * (0.15f + distanceTarget / distanceBrake);
				}
				else if (currentSpeed < targetSpeed)
				{
					// After a halt for objects in the trigger it gains speed again as a departure does.
					currentSpeed += speed * Time.deltaTime/brakeDuration;
				}
			}
		}
		else
		{
			if (segmentMover.ReachedEndOfTrack)
			{
				currentSpeed = 0.0f;
				result = false;
			}
			else if (currentSpeed < targetSpeed)
			{
				float acceleration = speed;
				currentSpeed += acceleration * Time.deltaTime/brakeDuration;
			}
		}
		
		// The clamp to targetSpeed makes a trigger halt immediate and caps the braking formula at
		// full speed.
		currentSpeed = Mathf.Clamp(currentSpeed, 0.0f, targetSpeed);

		segmentMover.Speed = currentSpeed;
		
		return result;
	}

	public override void OnGameLoaded(ref SaveGameData.STransport data)
	{
		base.OnGameLoaded(ref data);
	}
	
	public override void OnGameSave(ref SaveGameData.STransport data)
	{
		base.OnGameSave (ref data);
	}
}
