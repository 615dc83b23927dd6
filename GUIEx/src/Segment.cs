/*
 * Describes one straight or curved piece of track by its start transform, a length and the degrees
 * it turns. It derives the end point, arc center and midpoint from those values. SegmentTrack
 * reads them to chain pieces into a path, and the editor draws them and uses SnapToTarget to place
 * pieces end to end. Every derived point reads the current transform.
 */
using UnityEngine;

public abstract class Segment : MonoBehaviour
{
	/// <summary>
	/// A piece turning less than this many degrees either way is drawn and measured as straight.
	/// </summary>
	public const float ANGLE_EPSILON = 0.1f;

	public float length;
	public float angle = 0.0f;
	/// <summary>
	/// Speed factor that SegmentTrack blends between consecutive pieces.
	/// </summary>
	public float speed = 1.0f;

	/// <summary>
	/// Radius of the end-point spheres drawn for a selected piece; zero or less hides them.
	/// </summary>
	public static float showEndPoints = 1.0f;

	private void OnDrawGizmos()
	{
		DrawGizmos(false);
	}

	private void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}

	private void DrawGizmos(bool selected)
	{
		if (Application.isPlaying)
		{
			return;
		}

		if (Mathf.Abs(angle) < ANGLE_EPSILON)
		{
			DrawStraight();
		}
		else
		{		
			DrawCurve(selected);
		}

		if (selected && showEndPoints > 0.0f)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(transform.position, showEndPoints);
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(CalcEndPosition(), showEndPoints);
		}
	}

	private void DrawStraight()
	{
		Vector3 startPos = transform.position;
		Vector3 endPos = startPos + transform.forward * length;

		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(startPos, endPos);	
	}

	private void DrawCurve(bool selected)
	{
		float radius = length * 180.0f / Mathf.Abs(angle * Mathf.PI);
		Vector3 arcCenter = CalculateArcCenter();

		float startAngle;
		if (angle < 0.0f)
		{
			// Bearing from the arc center to the start point. For a positive angle the center lies
			// to the right of the heading, so the start is at heading − 90°.
			startAngle = transform.eulerAngles.y + 90.0f;
		}
		else
		{
			startAngle = transform.eulerAngles.y - 90.0f;
		}

		if (selected)
		{
			Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 0.25f);
			Gizmos.DrawSphere(arcCenter, 1.0f);		
			Gizmos.DrawLine(arcCenter, transform.position);
			Gizmos.DrawLine(arcCenter, CalcEndPosition());
		}

		Gizmos.color = Color.yellow;		
		ToolFunctions.DrawArc(arcCenter, radius, startAngle, angle);
	}

	public Vector3 Center
	{
		get { return (transform.position + CalcEndPosition()) * 0.5f; }
	}

	public void SetCenter(Vector3 center)
	{
		Vector3 endPosition = CalcEndPosition();
		Vector3 distVector = (endPosition - transform.position) * 0.5f;
		transform.position = center - distVector;
	}

	public Vector3 CalcEndPosition()
	{
		Vector3 endPosition;
		if (Mathf.Abs(angle) > ANGLE_EPSILON)
		{
			Vector3 arcCenter = CalculateArcCenter();
			endPosition = transform.position - arcCenter;
			// The end is the start rotated about the arc center by the turn angle.
			endPosition = Quaternion.Euler(0, angle, 0) * endPosition;
			endPosition = endPosition + arcCenter;
		}
		else
		{
			endPosition = transform.position + transform.rotation * (Vector3.forward * length);
		}

		return endPosition;
	}

	public Vector3 CalculateArcCenter()
	{
		Vector3 arcCenter = transform.position;
		// The radius comes from the arc length as r = length·180/(|angle|·π), so length 31.4
		// turning 90° gives r ≈ 20. The center goes to the right of the start for a positive angle
		// and to the left otherwise.
		float radius = length * 180.0f / Mathf.Abs(angle * Mathf.PI);
		if (angle > 0)
		{
			arcCenter += transform.rotation * (Vector3.right * radius);
		}
		else
		{
			arcCenter += transform.rotation * (Vector3.left * radius);
		}

		return arcCenter;
	}

	private Vector3 CalcStartPosition(Vector3 endPos)
	{
		Vector3 startPos;

		// Works backwards from a wanted end point using the current rotation, so callers must set
		// the rotation first.
		if (Mathf.Abs(angle) > ANGLE_EPSILON)
		{		
			Vector3 distVector = CalcEndPosition() - transform.position;
			startPos = endPos - distVector;
		}
		else
		{			
			startPos = endPos - transform.rotation * (Vector3.forward * length);
		}

		return startPos;
	}

	public float GetMinSqDistance(Vector3 position, out bool start)
	{
		Vector3 startPos = transform.position;
		Vector3 endPos = CalcEndPosition();

		float sqDistStart = Vector3.SqrMagnitude(startPos - position);
		float sqDistEnd = Vector3.SqrMagnitude(endPos - position);

		// A tie goes to the end point.
		if (sqDistStart < sqDistEnd)
		{
			start = true;
			return sqDistStart;
		}

		start = false;
		return sqDistEnd;
	}

	public float GetMinSqDistance(Segment other, out bool thisStart, out bool otherStart)
	{
		Vector3 ts = transform.position;
		Vector3 te = CalcEndPosition();

		Vector3 os = other.transform.position;
		Vector3 oe = other.CalcEndPosition();

		float sds = Vector3.SqrMagnitude(ts - os);
		float sdsoe = Vector3.SqrMagnitude(ts - oe);

		float sde = Vector3.SqrMagnitude(te - os);
		float sdeoe = Vector3.SqrMagnitude(te - oe);

		// The comparisons are strict, so if the smallest distance is shared, the last branch (end
		// to end) answers.
		if (sds < sdsoe && sds < sde && sds < sdeoe)
		{
			thisStart = true;
			otherStart = true;
			return sds;
		}
		else if (sdsoe < sds && sdsoe < sde && sdsoe < sdeoe)
		{
			thisStart = true;
			otherStart = false;
			return sdsoe;
		}
		else if (sde < sds && sde < sdsoe && sde < sdeoe)
		{
			thisStart = false;
			otherStart = true;
			return sde;
		}
		else
		{
			thisStart = false;
			otherStart = false;
			return sdeoe;
		}
	}

	public void SnapToTarget(Segment target, bool align)
	{
		bool thisStart;
		bool otherStart;
		GetMinSqDistance(target, out thisStart, out otherStart);

		Vector3 position = target.transform.position;		
		float heading = target.transform.eulerAngles.y;

		// heading becomes the direction leaving the target at its touching end: the target's end
		// heading after its turn, or its start heading reversed.
		if (!otherStart)
		{
			position =  target.CalcEndPosition();			
			heading += target.angle;
		}
		else
		{
			heading += 180.0f;
		}
		heading = ToolFunctions.WrapHeading(heading);

		if (!thisStart)
		{
			// When this piece joins by its end, its start heading is chosen so that start + angle
			// points back along the outgoing heading. The rotation is set before CalcStartPosition
			// because that call reads it.
			heading = ToolFunctions.WrapHeading(heading - angle + 180.0f);
			
			if (align)
			{
				transform.rotation = Quaternion.Euler(0, heading, 0);
			}
			
			transform.position = CalcStartPosition(position);
		}
		else
		{
			transform.position = position;
			
			if (align)
			{
				transform.rotation = Quaternion.Euler(0, heading, 0);
			}
		}
	}


}
