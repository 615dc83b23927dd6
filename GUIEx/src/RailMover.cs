/*
 * Moves one axle point along a SegmentTrack and turns its wheels by the distance travelled.
 * Initialize binds the track and the starting distance. Move advances the distance and stores the
 * queried pose, keeping the prior step so Reset can roll a failed move back. Update copies the
 * stored pose to the rigidbody or transform and to the wheels.
 */
using UnityEngine;

public class RailMover : MonoBehaviour
{
	public Transform[] wheels;
	public float wheelRadius;

	private Transform _transform; 
	private Vector3 position;
	private float heading;
	private float speedMultiplier;

	private SegmentTrack railTrack;
	
	private int initTrackHint;
	private float initTrackDistance;
	private int prevTrackHint;
	private float prevTrackDistance;	
	private int trackHint;
	private float trackDistance;
	
	private float wheelFactor;
	private float wheelRotation;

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
	
	public Vector3 Position
	{
		get { return position; }
	}
	
	public float TrackDistance
	{
		get { return trackDistance; }
	}

	public void Initialize(SegmentTrack railTrack)
	{
		if (null == this.railTrack)
		{
			this.railTrack = railTrack;
			// Only the first call binds a track and measures the start, so later calls ignore
			// their argument and reuse that start.
			initTrackDistance = this.railTrack.FindDistance(myTransform.position, out initTrackHint);
		}

		prevTrackHint = initTrackHint;
		prevTrackDistance = initTrackDistance;		
		Reset();

		wheelRotation = 0.0f;
		if (wheelRadius > 0.0f)
		{
			// Degrees of wheel turn per unit travelled, 180/(π·r). With r = 0.5 that is about
			// 114.6°, roughly a third of a turn per unit.
			wheelFactor = 180.0f / (Mathf.PI * wheelRadius);
		}
	}

	public bool Move(float distance)
	{
		prevTrackHint = trackHint;
		prevTrackDistance = trackDistance;
		
		trackDistance += distance * speedMultiplier;

		Vector3 locPosition;
		float locHeading;
		float locSpeed;
		// On failure the pose keeps its last good values, while the distance and hint keep what
		// the query wrote into them; Reset restores both from prev.
		if (!railTrack.QueryPosition(ref trackDistance, ref trackHint, out locPosition, out locHeading, out locSpeed))
		{
			return false;
		}

		position = locPosition;
		heading = locHeading;
		speedMultiplier = locSpeed;

		float wheelAngle = distance * wheelFactor;
		wheelRotation = ToolFunctions.WrapHeading(wheelRotation + wheelAngle);
		
		return true;
	}
	
	public void Reset()
	{		
		trackHint = prevTrackHint;
		trackDistance = prevTrackDistance;
		speedMultiplier = 1.0f;

		if (null != railTrack)
		{
			railTrack.QueryPosition(ref trackDistance, ref trackHint, out position, out heading, out speedMultiplier);
		}
	}
	
	private void Update()
	{
		if (null == railTrack)
		{
			return;
		}

		Quaternion rotation = Quaternion.Euler(0, heading, 0);

		if (null != rigidbody)
		{		
			rigidbody.MovePosition(position);
			rigidbody.MoveRotation(rotation);
		}
		else
		{
			myTransform.position = position;
			myTransform.rotation = rotation;
		}	

		if (null != wheels)
		{
			Quaternion wheelRotation = Quaternion.Euler(this.wheelRotation, 0, 0);
			for (int i = 0; i < wheels.Length; ++i)
			{
				wheels[i].localRotation = wheelRotation;
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (null != wheels)
		{
			// back up the current gizmo matrix
			Matrix4x4 gizmoMatrix = Gizmos.matrix;

			for (int i = 0; i < wheels.Length; ++i)
			{
				// Each circle sits at its wheel's position with a fixed 90° Z tilt that ignores
				// the wheel's own rotation.
				Gizmos.matrix = Matrix4x4.TRS(wheels[i].position, Quaternion.Euler(0, 0, 90), Vector3.one);
				ToolFunctions.DrawCircle(Vector3.zero, wheelRadius);
			}

			// restore the gizmo matrix
			Gizmos.matrix = gizmoMatrix;
		}
	}
}
