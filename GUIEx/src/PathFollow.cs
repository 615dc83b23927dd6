/*
 * Supplies Car with a vector toward the next point of a path, moving on to the following point as
 * the car gets near each one. The path starts as the car's own position, so the first Evaluate
 * normally reaches its end at once. With debugDriveAround set, a random path from the
 * StreetNetwork follows a pause of 2 to 12 seconds; otherwise no target is given.
 */
using UnityEngine;

public class PathFollow : CarBehaviour
{
	public float targetThreshold = 10f;
	public float pathAlignmentTime = 2.5f;
	public bool debugDriveAround = false;

	private StreetNetwork streetNetwork;
	private Vector3[] path;
	private int currentPathIndex;
	private float checkDistance;
	private float debugDriveTimer;

	protected override void DrawGizmos()
	{
		Gizmos.color = Color.magenta;
		if (null == Car)
		{
			ToolFunctions.DrawCircle(transform.position, targetThreshold);
		}
		else
		{
			ToolFunctions.DrawCircle(Car.Position, checkDistance);

			Gizmos.color = Color.blue;
			for (int i = 0; i < path.Length - 1; i++)
			{
				Gizmos.DrawLine(path[i] + Vector3.up, path[i+1] + Vector3.up);
			}
		}
	}

	public override void Initialize(Car car)
	{
		base.Initialize(car);

		path = new Vector3[1];
		path[0] = Car.Position;
		currentPathIndex = 0;

		streetNetwork = (StreetNetwork)FindObjectOfType(typeof(StreetNetwork));
		if (null == streetNetwork)
			enabled = false;
	}

	public override bool Evaluate(out Vector3 targetDirection)
	{
		checkDistance = targetThreshold;
		float sqrMagnitude = 0f;
		targetDirection = Vector3.zero;

		if (debugDriveTimer > 0f)
		{
			debugDriveTimer -= Time.deltaTime;
			return false;
		}

		if (currentPathIndex >= 0 && currentPathIndex < path.Length)
		{
			targetDirection = path[currentPathIndex] - Car.Position;
			sqrMagnitude = targetDirection.sqrMagnitude;

			if (currentPathIndex > 0)
			{
				Vector3 trackSegment = path[currentPathIndex] - path[currentPathIndex-1];
				Vector3 trackSegmentDir = trackSegment.normalized;
				// Looks ahead pathAlignmentTime seconds; when the car faces along the segment and
				// the predicted position projects inside it, the target becomes that projected
				// point, pulling the car back onto the line.
				Vector3 predictedPos = Car.Position + Car.Velocity * pathAlignmentTime;
				Vector3 vecToPredictedPos = predictedPos - path[currentPathIndex-1];

				float forwardComponent = Vector3.Dot(trackSegmentDir, Car.Forward);
				if (forwardComponent > 0f)
				{
					float dirLength = Vector3.Dot(trackSegmentDir, vecToPredictedPos);
					if (dirLength > 0f && dirLength < trackSegment.magnitude)
						targetDirection = path[currentPathIndex-1] + trackSegmentDir * dirLength - Car.Position;
				}
			}
		}

		if (sqrMagnitude > 0f)
		{
			float velSqrMag;
			velSqrMag = Car.Velocity.sqrMagnitude;
			// The reach radius grows with speed: threshold 10, speed 10 and a waypoint 20 away
			// give 10 * (1 + 0.5 * 100/400) = 11.25.
			checkDistance *= 1f + 0.5f * velSqrMag / sqrMagnitude;
		}

		// Reach is judged by distance to the waypoint, even when the target was moved to the
		// projected point.
		if (sqrMagnitude < checkDistance*checkDistance)
		{
			if (++currentPathIndex == path.Length)
			{
				if (debugDriveAround)
				{
					path = streetNetwork.FindRandomPath(Car.Position);
					currentPathIndex = 0;

					debugDriveTimer = Random.value * 10f + 2f;
				}
			}
		}

		return sqrMagnitude > 0f;
	}
}
