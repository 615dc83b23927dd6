/*
 * Rail track that keeps all SegmentTrack chaining and queries unchanged.
 */
using UnityEngine;

public class Railtrack : SegmentTrack
{	
}
