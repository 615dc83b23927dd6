/*
 * Rail piece that keeps all Segment geometry and gizmo drawing unchanged.
 */
using UnityEngine;

public class RailSegment : Segment
{
}
