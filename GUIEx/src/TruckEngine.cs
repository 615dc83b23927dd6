/*
 * Moves a single body along its SegmentTrack as a SegmentMover, keeping its own distance, hint and
 * pose. Each move saves the previous distance and hint so Reset can restore them after a failed
 * query. It flips the drawn facing whenever the track heading jumps by more than 90° in one step.
 * The heading, facing flag and first-query flag are saved with the game.
 */
using UnityEngine;

public class TruckEngine : SegmentMover
{
	private int prevTrackHint;
	private float prevTrackDistance;
	private int trackHint;
	private float trackDistance;
	public override float Distance
	{
		get { return trackDistance; }
	}

	private Transform _transform;
	
	private Transform myTransform
	{
		get 
		{
			if (null == _transform)
			{
				_transform = GetComponent<Transform>();
			}
			return _transform;
		}
	}
	
	private Vector3 position;
	private float heading;
	private float speed;
	private bool firstQuery;
	private bool reverse;

	protected override void OnAwake()
	{
		prevTrackHint = -1;
		prevTrackDistance = 0.0f;
		
		trackHint = -1;
		trackDistance = 0.0f;
	}

	protected override void SetEnabled(bool enabled)
	{
		if (enabled)
		{
			// Enabling restarts at distance 0 with hint 0 and clears the reverse state.
			prevTrackHint = 0;
			prevTrackDistance = 0.0f;
			firstQuery = true;
			reverse = false;
			Reset();
		}
	}

	protected override void OnStart(float distance)
	{
		if (distance > 0.0f)
		{
			float deltaMove = distance - Distance;
			OnMove(deltaMove);
		}
	}
	
	protected override void OnInvalidateTrack()
	{
		Reset();
	}

	protected override bool OnMove(float deltaMove)
	{
		prevTrackHint = trackHint;
		prevTrackDistance = trackDistance;
		
		// The distance advances by the move scaled by the speed returned from the last query.
		trackDistance += deltaMove * speed;

		bool move = true;
		
		Vector3 locPosition;
		float locHeading;
		float locSpeed;
		// A failed query leaves the pose untouched; SegmentMover then calls OnInvalidateTrack,
		// which restores prev.
		if (!track.QueryPosition(ref trackDistance, ref trackHint, out locPosition, out locHeading, out locSpeed))
		{			
			move = false;
		}
		else
		{		
			position = locPosition;
			
			if (!firstQuery)
			{
				// A heading change over 90° in one step toggles reverse, and the 180° added in
				// OnUpdateTransform keeps the body facing as before. The first move after enabling
				// has no prior heading to compare.
				float deltaAngle = Mathf.DeltaAngle(heading, locHeading);
				if (Mathf.Abs(deltaAngle) > 90)
				{
					reverse = !reverse;
				}
			}
			firstQuery = false;
			
			heading = locHeading;
			speed = locSpeed;
		}
		
		return move;
	}

	protected override void OnUpdateTransform()
	{
		float rotation = reverse ? heading + 180.0f : heading;
		Quaternion quaternion = Quaternion.Euler(0, rotation, 0);

		if (null != rigidbody)
		{	
			rigidbody.MovePosition(position);
			rigidbody.MoveRotation(quaternion);
		}
		else
		{			
			myTransform.position = position;
			myTransform.rotation = quaternion;
		}	
	}

	private void Reset()
	{		
		trackHint = prevTrackHint;
		trackDistance = prevTrackDistance;
		speed = 1.0f;

		if (null != track)
		{
			track.QueryPosition(ref trackDistance, ref trackHint, out position, out heading, out speed);
		}
	}

	public override void SetToDistance(float distance)
	{
		float deltaMove = distance - trackDistance;
		OnMove(deltaMove);
	}

	public override void OnGameLoaded(ref SaveGameData.STransport data)
	{
		base.OnGameLoaded(ref data);

		heading = data.heading;
		firstQuery = data.firstQuery;
		reverse = data.reverse;
	}

	public override void OnGameSave(ref SaveGameData.STransport data)
	{
		base.OnGameSave(ref data);

		data.heading = heading;
		data.firstQuery = firstQuery;
		data.reverse = reverse;
	}

}
