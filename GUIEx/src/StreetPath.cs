/*
 * Street path that keeps all SegmentTrack chaining and queries unchanged.
 */
using UnityEngine;

public class StreetPath : SegmentTrack
{

}
