using UnityEngine;

/// <summary>
/// The body sits between the front and rear axle movers. The base-class movement hooks do nothing
/// here.
/// </summary>
public class RailWaggon : SegmentMover
{
	public RailMover front;
	public RailMover rear;
	
	public override float Distance
	{
		// The front axle's distance is what gets saved with the game.
		get { return front.TrackDistance; }
	}

	protected override void OnAwake() 
	{

	}

	protected override void OnStart(float distance)
	{

	}
	
	protected override void SetEnabled(bool enabled)
	{
		
	}
	
	protected override bool OnMove(float deltaMove)
	{
		return true;
	}

	protected override void OnInvalidateTrack()
	{

	}
	
	protected override void OnUpdateTransform()
	{
		if (null == track)
		{
			return;
		}

		UpdateWaggonPosition();
	}

	public void UpdateWaggonPosition()
	{
		// Midpoint of the two axles.
		Vector3 position = (front.Position + rear.Position) * 0.5f;
		transform.position = position;
		
		Vector3 direction = (front.Position - rear.Position);
		if (direction.sqrMagnitude < float.Epsilon)
		{
			Debug.LogWarning("Direction vector too small " + direction.sqrMagnitude, this);
		}
		transform.forward = direction;
	}

}
