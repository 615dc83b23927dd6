/*
 * Sets the segment mover's speed each frame for a vehicle in the Transport cycle. When arriving,
 * it keeps full speed until the braking distance, currentSpeed × brakeDuration, covers the rest of
 * the way. It then slows in proportion to the remaining distance and snaps to the stop point. When
 * departing, it accelerates from rest, stops at zero while objects are in the trigger, and ends at
 * the track end. Returning false tells Transport that the current phase is over.
 */
using UnityEngine;

public class StreetTransport : Transport
{
	// editor settings
	public float speed = 50.0f;
	public float brakeDuration = 5.0f;
	/// <summary>
	/// -1 means no wait segment: the vehicle then waits at the end of its track.
	/// </summary>
	public int waitAtSegment = -1;
	
	private bool isArriving;
	private float currentSpeed;
	private float targetSpeed;
	private float waitDistance = -1.0f;
	
	protected override void OnAwake ()
	{
		base.OnAwake ();
	}
	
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
		
		
		if (!isArriving  && AreObjectsInTrigger)
		{
			targetSpeed =  0.0f;
		}
		else
		{
			targetSpeed = speed;
		}
		
		if (isArriving)
		{
			if (waitDistance < 0.0f)
			{
				// Worked out once and cached: the distance given by FindDistance for
				// waitAtSegment, or the track length. The -1 sentinel is never reset, so later
				// arrivals reuse the same point.
				waitDistance = waitAtSegment != -1 ? segmentMover.track.FindDistance(waitAtSegment) : segmentMover.track.Length;
				Debug.Log("Wait at: " + waitDistance);
			}
			
			float distanceTarget = waitDistance - segmentMover.Distance;
			// The end of the track itself is never reached: the mover stops at its last valid point.
			if (distanceTarget <= 0.0f || segmentMover.ReachedEndOfTrack)
			{
				currentSpeed = 0.0f;
				if (!segmentMover.ReachedEndOfTrack)
				{
					// Snaps exactly onto the stop point if this frame's step went past it.
					segmentMover.SetToDistance(waitDistance);
				}
				result = false;
			}
			else
			{
				float distanceBrake = currentSpeed * brakeDuration;
				
				if (distanceTarget <= distanceBrake)
				{
					// With speed 50 and brakeDuration 5, braking starts 250 units out. At 125
					// units the speed is 50×(0.01+0.99×0.5) ≈ 25.3. The 0.01 term keeps it moving
					// at 0.5 even at the very end.
					currentSpeed = speed * (0.01f + 0.99f * distanceTarget / distanceBrake);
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
				// Gains speed/brakeDuration per second, so it reaches full speed from rest in
				// brakeDuration seconds (5 s by default).
				currentSpeed += acceleration * Time.deltaTime/brakeDuration;
			}
		}
		
		// The upper clamp also drops the speed straight to 0 once targetSpeed becomes 0 because of
		// objects in the trigger.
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
