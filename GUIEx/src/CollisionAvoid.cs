/*
 * Steers a car sideways when the Car holds a pending predicted collision whose predicted positions
 * come close, and brakes it when coming up behind. Evaluate polls and clears that collision, sorts
 * the pair as oncoming, same direction or crossing, and returns a sideways vector that grows as
 * the predicted gap shrinks. The last polled car and time remain in fields for the gizmo.
 */
using UnityEngine;

public class CollisionAvoid : CarBehaviour
{
	public float avoidRadius = 2f;

	private Car other;
	private float time;

	public override void Initialize(Car car)
	{
		base.Initialize(car);
	}

	public override bool Evaluate(out Vector3 targetDirection)
	{
		if (false == Car.PollPotentialCollision(out other, out time))
			return base.Evaluate(out targetDirection);

		Vector3 myPredictedPosition = Car.Position + Car.Velocity * time;
		Vector3 otherPredictedPosition = other.Position + other.Velocity * time;
		Vector3 deltaPos = otherPredictedPosition - myPredictedPosition;
		float deltaMagnitudeSq = deltaPos.sqrMagnitude;
		// Squared diameter: avoidRadius 2 gives 16, so avoidance starts when the predicted
		// positions are within 4 units.
		float threshold = 4f * avoidRadius * avoidRadius;

		if (deltaMagnitudeSq > threshold)
		{
			targetDirection = Vector3.zero;
			return false;
		}

		float directionRel = Vector3.Dot(Car.Forward, other.Forward);
		// About cos 45 degrees, splitting headings into oncoming, same direction and crossing.
		float angleBrake = 0.707f;
		float offsetSeparation = 0f;
		bool behind = false;

		if (directionRel < -angleBrake) // oncoming
		{
			Vector3 toTargetPos = otherPredictedPosition - Car.Position;
			offsetSeparation = Vector3.Dot(toTargetPos, Car.Right);
		}
		else if (directionRel > angleBrake) // coming up behind
		{
			Vector3 toTargetPos = other.Position - Car.Position;
			offsetSeparation = Vector3.Dot(toTargetPos, Car.Right);
			float forwardDist = Vector3.Dot(toTargetPos, Car.Forward);
			// Brakes only when the other car is further ahead than it is to the side.
			if (forwardDist > offsetSeparation)
				behind = true;
		}
		else // cross traffic
		{
			// In crossing traffic the faster car keeps its course and only the slower one swerves.
			if (other.Velocity.sqrMagnitude > Car.Velocity.sqrMagnitude)
			{
				targetDirection = Vector3.zero;
				return false;
			}
			offsetSeparation = Vector3.Dot(Car.Right, other.Velocity);
		}

		if (offsetSeparation > 0f)
			targetDirection = -Car.Right;
		else
			targetDirection = Car.Right;
		// Strength is the threshold over the squared gap: a gap of 2 with threshold 16 gives a
		// vector of length 4.
		targetDirection *= threshold / deltaMagnitudeSq;

		if (behind)
		{
			// Squared gap 4 with threshold 16 gives intensity 0.75.
			float intensity = 1f - deltaMagnitudeSq / threshold;
			Car.SetBrake(intensity);
		}

		return true;
	}

	protected override void DrawGizmos()
	{
		if (other != null)
		{
			Gizmos.color = Color.red;
			Vector3 myPredictedPosition = Car.Position + Car.Velocity * time;
			Vector3 otherPredictedPosition = other.Position + other.Velocity * time;

			// draw predicted velocity lines
			Gizmos.matrix = Matrix4x4.identity;
			Gizmos.DrawLine(Car.Position, myPredictedPosition);
			// Box centre and size are local, so the gizmo matrix places them at the predicted
			// pose; it is reset to identity afterwards so later gizmos are not transformed.
			Gizmos.matrix = Matrix4x4.TRS(myPredictedPosition, Car.Rotation, Vector3.one);
			Gizmos.DrawWireCube(Car.OBBCenter, Car.OBBSize);

			Gizmos.matrix = Matrix4x4.identity;
			Gizmos.DrawLine(other.Position, otherPredictedPosition);
			Gizmos.matrix = Matrix4x4.TRS(otherPredictedPosition, other.Rotation, Vector3.one);
			Gizmos.DrawWireCube(other.OBBCenter, other.OBBSize);

			Gizmos.matrix = Matrix4x4.identity;
		}
	}
}
