using UnityEngine;

/// <summary>
/// The body sits between the front and rear axle movers, which the movement hooks move along the
/// track.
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
		// A loaded distance is replayed as one move from the current distance.
		if (distance > 0.0f)
		{
			OnMove(distance - Distance);
		}
	}
	
	protected override void SetEnabled(bool enabled)
	{
		// Each enable puts both axles back where they first stood on the track.
		if (enabled && null != track)
		{
			front.Initialize(track);
			rear.Initialize(track);
		}
	}
	
	protected override bool OnMove(float deltaMove)
	{
		bool frontMoved = front.Move(deltaMove);
		return rear.Move(deltaMove) && frontMoved;
	}

	protected override void OnInvalidateTrack()
	{
		front.Reset();
		rear.Reset();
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
