/*
 * Chains the child Segment pieces into one ordered path measured by distance and reports where a
 * mover stands at a given distance. Awake builds an array of line and arc pieces, each holding its
 * start distance along the path. QueryPosition finds the piece covering a distance, gets its
 * position and heading, and blends speed toward the next piece. Callers keep a hint index between
 * queries to narrow the search, and a closed loop wraps distances past its length.
 */
using UnityEngine;
using System.Collections.Generic;

public class SegmentTrack : MonoBehaviour
{
	/// <summary>
	/// Squared distance under which two ends count as joined.
	/// </summary>
	private const float SEGMENT_EPSILON = 0.001f;

	private Track[] track;
	private float trackLength;
	public float Length
	{
		get { return trackLength; }
	}

	private bool closedTrack;
	
	private void Awake()
	{
		CreateTrack();
		if (null == track)
		{
			// With no child piece the track stays null and the component disables itself.
			enabled = false;
		}
	}

	private void OnDrawGizmos()
	{
		if (null == track)
		{
			return;
		}

		Gizmos.color = Color.white;

		for (int i = 0; i < track.Length; ++i)
		{		
			Gizmos.DrawSphere(track[i].Position, 1.0f);
		}

		for (int i = 0; i < track.Length; ++i)
		{			
			track[i].DrawGizmos();
		}
	}

	private void CreateTrack()
	{
		List<Segment> segments = new List<Segment>(GetComponentsInChildren<Segment>());

		bool trafoStart = true;
		Segment firstSegment = null;
		float minSqDistance = float.MaxValue;

		for (int i = 0; i < segments.Count; ++i)
		{
			bool start;
			// The chain starts at the piece end nearest the track object's own position.
			float sqDistance = segments[i].GetMinSqDistance(transform.position, out start);
            if (sqDistance < minSqDistance)
            {
				firstSegment = segments[i];
				trafoStart = start;
				minSqDistance = sqDistance;
            }
		}

		if (null == firstSegment)
		{
			return;
		}

		segments.Remove(firstSegment);
		List<Track> sortedTrack = new List<Track>();

		trackLength = 0.0f;
		// Each piece records the total length before it. Lengths 10, 20 and 5 give start distances
		// 0, 10 and 30 and a track length of 35.
		Track trafoTrack = CreateTrack(firstSegment, trafoStart, trackLength);
		sortedTrack.Add(trafoTrack);
		trackLength += firstSegment.length;

		Segment currentSegment = firstSegment;
		bool currentStart = trafoStart;
		while (segments.Count > 0)
		{
			bool segmentFound = false;
			for (int i = 0; i < segments.Count; ++i)
			{
				bool start;
				bool otherStart;
				// otherStart says which end of the candidate touches, so the piece is traversed
				// from that end.
				minSqDistance = currentSegment.GetMinSqDistance(segments[i], out start, out otherStart);
				// The first unused piece with any end touching the current one is appended; pieces
				// never reached are left out of the track.
				if (minSqDistance < SEGMENT_EPSILON)
				{
					trafoTrack = CreateTrack(segments[i], otherStart, trackLength);
					sortedTrack.Add(trafoTrack);
					trackLength += segments[i].length;

					currentSegment = segments[i];
					currentStart = otherStart;
					segments.RemoveAt(i);

					segmentFound = true;
					break;
				}
			}

			if (!segmentFound)
			{
				break;
			}
		}

		// The track is closed when the free end of the last piece meets the start of the first one;
		// distances past Length then wrap.
		Vector3 lastEnd = currentStart ? currentSegment.CalcEndPosition() : currentSegment.transform.position;
		if (Vector3.SqrMagnitude(lastEnd - sortedTrack[0].Position) < SEGMENT_EPSILON)
        {
			closedTrack = true;
        }

		track = sortedTrack.ToArray();
	} 

	private Track CreateTrack(Segment segment, bool start, float distance)
	{
		Vector3 basePosition = start ? segment.transform.position : segment.CalcEndPosition();
		// A piece entered from its end starts at its end point, faces back along its end heading
		// and has its turn angle negated.
		float baseHeading = start ? segment.transform.eulerAngles.y : segment.transform.eulerAngles.y + segment.angle - 180.0f;

		Track track = null;
		// Any nonzero angle, even one below ANGLE_EPSILON, builds an arc.
		if (segment.angle != 0.0f)
		{
			float angle = start ? segment.angle : -segment.angle;
			Vector3 arcCenter = angle != 0.0f ? segment.CalculateArcCenter() : basePosition;
			track = new TrackCurve(basePosition, baseHeading, distance, segment.length, segment.speed, angle, arcCenter);
		}
		else
		{
			track = new TrackLine(basePosition, baseHeading, distance, segment.length, segment.speed);
		}
		
		return track;
	}

	public bool QueryPosition(ref float distance, ref int trackHint, out Vector3 position, out float heading, out float speed)
	{	
		if (distance >= trackLength && closedTrack)
		{
			distance = distance - trackLength;
		}

		int segmentIndex = -1;
		if (distance < trackLength)
		{
			if (-1 != trackHint)
			{
				// Scans from the last piece down to the hint for the highest start below distance.
				// With starts 0, 10 and 30, distance 12 and hint 1, piece 2 is skipped and piece 1
				// is chosen. If nothing matches, the full scan below runs.
				for (int i = track.Length - 1; i >= trackHint; --i)
				{
					if (track[i].Distance < distance)
					{
						segmentIndex = i;
						break;
					}
				}
			}

			if (-1 == segmentIndex)
			{
				for (int i = track.Length - 1; i >= 0; --i)
				{
					// Starts are compared strictly, so a distance of 0 or less finds no piece.
					if (track[i].Distance < distance)
					{
						segmentIndex = i;
						break;
					}
				}
			}
		}
		
		if (segmentIndex >= 0 && segmentIndex < track.Length)
		{		
			track[segmentIndex].Query(distance, out position, out heading);

			if (segmentIndex < track.Length - 1)
			{
				// Fraction through the piece. With speeds 1 then 2 and distance 15 in a piece from
				// 10 to 30, interpol is 0.25 and speed is 1.25.
				float interpol = (distance - track[segmentIndex].Distance) / (track[segmentIndex + 1].Distance - track[segmentIndex].Distance);
				speed = Mathf.Lerp(track[segmentIndex].Speed, track[segmentIndex + 1].Speed, interpol);
			}
			else
			{
				speed = track[segmentIndex].Speed;
			}
		}
		else
		{
			// Past the end of an open track, or before the first piece, the query fails with a
			// zero position, heading 0 and speed 1, and the hint becomes -1.
			position = Vector3.zero;
			heading = 0.0f;
			speed = 1.0f;
		}

		trackHint = segmentIndex;

        return (-1 != trackHint);
	}
	
	public float FindDistance(Vector3 position, out int trackHint)
	{
		// Returns the first piece that claims the point. Arc pieces never claim one, so only
		// straight pieces can place a point; with no match the hint is -1 and the distance 0.
		for (int i = 0; i < track.Length; ++i)
		{		
			float dist = track[i].FindDistance(position);
			if (dist >= 0.0f)
			{
				trackHint = i;
				return dist;
			}
		}

		trackHint = -1;
        return 0.0f;
	}
	
	public float FindDistance(int index)
	{
		return track[index].Distance;
	}

	private abstract class Track
	{
		protected readonly Vector3 position;
		public Vector3 Position { get { return position; } }

		protected readonly float heading;
	
		private readonly float length;
		protected float Length { get { return length; } }
		
		private readonly float distance;	
		public float Distance { get { return distance; } }

		private readonly float rcpLength;

		private readonly float speed;
		public float Speed { get { return speed; } }

		public abstract void Query(float distance, out Vector3 position, out float heading);

		public abstract float FindDistance(Vector3 position);

		protected Track(Vector3 position, float heading, float distance, float length, float speed)
		{
			this.position = position;
			this.heading = heading;
			this.length = length;
			this.distance = distance;
			// Stored as a reciprocal so Interpolate turns a path distance into a fraction of this
			// piece with one multiply.
			this.rcpLength = 1.0f / length;
			this.speed = speed;
		}

		protected float Interpolate(float distance)
		{
			return (distance - this.distance) * rcpLength;
		}

		public abstract void DrawGizmos();
	}

	private class TrackLine : Track
	{
		private readonly Vector3 direction;

		public TrackLine(Vector3 position, float heading, float distance, float length, float speed) : base(position, heading, distance, length, speed)
		{
			// Full-length vector along the start heading, so a fraction scales it directly to an
			// offset.
			direction = (Quaternion.Euler(0, this.heading, 0) * Vector3.forward) * length;
		}
		
		public override void Query(float distance, out Vector3 position, out float heading)
		{
			float ip = Interpolate(distance);
			position = this.position + ip * direction;
			heading = this.heading;
		}

		public override float FindDistance(Vector3 position)
		{			
			Vector3 offset = position - this.position;
			// Projects onto the line, so a point beside the line still matches if its projection
			// falls on the piece. A point 3 units along a 10-unit piece starting at 20 gives 23.
			float dist = Vector3.Dot(offset, direction.normalized);
			if (dist >= 0.0f && dist <= Length)
			{
				return Distance + dist;
			}
			return -1.0f;
		}
		
		public override void DrawGizmos()
		{
			Gizmos.DrawRay(position, direction);
		}
	}

	private class TrackCurve : Track
	{
		private readonly float angle;
		private readonly Vector3 center;
		private readonly float radius;
		private readonly Vector3 offset;		
		
		public TrackCurve(Vector3 position, float heading, float distance, float length, float speed, float angle, Vector3 center) : base (position, heading, distance, length, speed)
		{			
			this.angle = angle;
			this.center = center;
			this.radius = length * 180.0f / Mathf.Abs(this.angle * Mathf.PI);
			this.offset = this.position - this.center;
		} 

		public override void Query(float distance, out Vector3 position, out float heading)
		{
			// Fraction times the turn gives the degrees swept. Halfway along a 90° arc, the start
			// offset rotates 45° about the center and 45° is added to the heading.
			float ip = Interpolate(distance) * angle;			
			
			position = Quaternion.Euler(0, ip, 0) * offset;
			position = position + center;
			heading = this.heading + ip;
		}	
	
		public override float FindDistance(Vector3 position)
		{
			return -1.0f;
		}
		
		public override void DrawGizmos()
		{
			float startAngle;
			if (angle < 0.0f)
			{
				startAngle = heading + 90.0f;
			}
			else
			{
				startAngle = heading - 90.0f;
			}

			ToolFunctions.DrawArc(center, radius, startAngle, angle);
		}
	}
	
}
