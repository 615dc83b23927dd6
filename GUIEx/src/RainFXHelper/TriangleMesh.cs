/*
 * Builds a box out of triangles, clips it against a set of planes, then measures what is left.
 * Triangles come from a fixed pool of 4096 objects plus a free list, and the live ones form a
 * singly linked list headed by triangles. The expected order is Reset, AddTriangles with eight box
 * corners, ClipTriangleMesh, then CalculateBounds or DebugDraw. Clipping keeps the side of each
 * plane where the signed distance is at most a small epsilon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RainFXHelper
{
	public class TriangleMesh
	{
		private class Triangle
		{
			public Vector3[] v = new Vector3[3];
			
			public Triangle next;
		}

		/// <summary>
		/// When both the free list and this pool are used up, AllocateTriangle returns null.
		/// AddTriangles then stops early, and a split during clipping drops its second half.
		/// </summary>
		private const int	TRI_CACHE_SIZE = 4096;
		/// <summary>
		/// A vertex up to 0.001 in front of a plane still counts as kept, so vertices lying on a
		/// plane are not cut again.
		/// </summary>
		private const float EPSILON_DISTANCE = 0.001f;

		private readonly Triangle[] triangleCache;

		private Triangle freeTriangles;
		private int nextTriInCache;
		private Triangle triangles;
		private int triangleCount;
		
		/// <summary>
		/// Two triangles per box face, over corners laid out as in Tools.GetIntersectionPoints; the
		/// groups are the left, right, bottom, top, near and far faces.
		/// </summary>
		private static int[] pointOrder = new int[]
		{
			4, 0, 6,	2, 6, 0,
			1, 5, 3,	7, 3, 5,
			4, 5, 0,	1, 0, 5,
			2, 3, 6,	7, 6, 3,
			0, 1, 2,	3, 2, 1,
			5, 4, 7,	6, 7, 4
	   };

		public TriangleMesh()
		{
			triangleCache = new Triangle[TRI_CACHE_SIZE];
			for (int i = 0; i < triangleCache.Length; i++)
			{
				triangleCache[i] = new Triangle();
			}
		}

		/// <summary>
		/// Rewinding the pool index makes every pooled triangle available again, so the free and
		/// live lists are simply dropped.
		/// </summary>
		public void Reset()
		{
			freeTriangles = null;
			nextTriInCache = 0;
			triangles = null;
			triangleCount = 0;
		}

		/// <summary>
		/// points must hold at least eight corners; each new triangle is pushed at the head of the
		/// list.
		/// </summary>
		public void AddTriangles(IList<Vector3> points)
		{
			// add all triangles
			int boxTriangleCount = pointOrder.Length/3;
			
			for (int i = 0; i < boxTriangleCount; i++)
			{
				Triangle	tri = AllocateTriangle();
				if (tri == null)
				{
					return;
				}
				tri.v[0] = points[pointOrder[i * 3 + 0]];
				tri.v[1] = points[pointOrder[i * 3 + 1]];
				tri.v[2] = points[pointOrder[i * 3 + 2]];

				tri.next = triangles;
				triangles = tri;
			}
		}
		
		/// <summary>
		/// Each triangle is cut against every plane in turn, using the vertices left by the
		/// previous plane; a triangle wholly outside any plane is removed.
		/// </summary>
		public void ClipTriangleMesh(IList<Plane> clipPlanes)
		{
			Triangle tri = triangles;
			Triangle prevTri = null;
			float[] d = new float[3];
			int[] neg = new int[3];
			int[] pos = new int[3];
			Vector3[] edgeVec = new Vector3[3];
			
			while (tri != null)
			{
				bool removeTri = false;
				for (int baseClipIdx = 0; baseClipIdx < clipPlanes.Count; baseClipIdx++)
				{
					int negativeDistVertices = 0;
					int positiveDistVertices = 0;
					
					for (int vertexIdx = 0; vertexIdx < 3; vertexIdx++)
					{						
						d[vertexIdx] = clipPlanes[baseClipIdx].GetDistanceToPoint(tri.v[vertexIdx]);
						if (d[vertexIdx] <= EPSILON_DISTANCE)
						{
							neg[negativeDistVertices++] = vertexIdx;
						}
						else
						{
							pos[positiveDistVertices++] = vertexIdx;
						}
					}

					// all vertices outside plane base, remove triangle
					if (negativeDistVertices == 0)
					{
						removeTri = true;
						break;
					}

					// all vertices are inside plane base, do not clip
					if (positiveDistVertices == 0)
					{
						continue;
					}

					// if either just two or one vertex outside the plane consider
					if (negativeDistVertices == 1)
					{
						// one vertex outside the plane
						float clipFactor = d[neg[0]] / (d[neg[0]]-d[pos[0]]);
						clipFactor = Mathf.Clamp01(clipFactor);

						float clipFactor2 = d[neg[0]] / (d[neg[0]] - d[pos[1]]);
						clipFactor2 = Mathf.Clamp01(clipFactor2);

						// One kept vertex: both outer vertices slide onto the plane along their
						// edges. For a kept distance of -1 and an outer one of 3, the factor is -1
						// / (-1 - 3) = 0.25, so the point lands a quarter of the way out, at
						// distance 0.
						tri.v[pos[0]] = Vector3.Lerp(tri.v[neg[0]], tri.v[pos[0]], clipFactor);
						tri.v[pos[1]] = Vector3.Lerp(tri.v[neg[0]], tri.v[pos[1]], clipFactor2);
					}
					else if (negativeDistVertices == 2)
					{
						// two vertices outside the plane
						float clipFactor = d[neg[0]] / (d[neg[0]]-d[pos[0]]);
						clipFactor = Mathf.Clamp01(clipFactor);

						float clipFactor2 = d[neg[1]] / (d[neg[1]] - d[pos[0]]);
						clipFactor2 = Mathf.Clamp01(clipFactor2);

						// extra vertex for second triangle: v0 c0,0 c1,0
						edgeVec[neg[0]] = Vector3.Lerp(tri.v[neg[0]], tri.v[pos[0]], clipFactor);
						// Two kept vertices leave a quadrilateral. tri keeps both plus the cut on
						// the first edge, and tri2 takes the second kept vertex and both cuts, in
						// the same slots, so the winding matches.
						edgeVec[neg[1]] = Vector3.Lerp(tri.v[neg[1]], tri.v[pos[0]], clipFactor2);

						// clip current edge
						tri.v[pos[0]] = edgeVec[neg[0]];

						// add second triangle
						Triangle tri2 = AllocateTriangle();
						if (tri2 != null)
						{
							tri2.v[neg[0]] = tri.v[neg[1]];
							tri2.v[neg[1]] = edgeVec[neg[1]];
							tri2.v[pos[0]] = edgeVec[neg[0]];

							// tri2 goes right after tri, so the loop visits it next and clips it
							// against every plane.
							tri2.next = tri.next;
							tri.next = tri2;
						}
					}
				}

				if (removeTri)
				{
					Triangle removed = tri;

					if (prevTri != null)
					{
						prevTri.next = tri.next;
					}
					else
					{
						triangles = tri.next;
					}

					// The next pointer is read before FreeTriangle clears it.
					tri = tri.next;
					FreeTriangle(removed);
				}
				else
				{
					prevTri = tri;
					tri = tri.next;
				}
			}
		}
		
		/// <summary>
		/// Vertices are rotated before taking the minimum and maximum, so the box is axis-aligned
		/// in the rotated space; with no triangles, the result is a zero-size box at the origin.
		/// </summary>
		public void CalculateBounds(Quaternion rotation, out Bounds bounds)
		{
			Triangle tri = triangles;
			Vector3 minValue = Vector3.zero;
			Vector3 maxValue = Vector3.zero;

			bool startValue = false;

			for (; tri != null; tri = tri.next)
			{
				for (int vIndex = 0; vIndex < tri.v.Length; vIndex++)
				{
					Vector3 point = rotation * tri.v[vIndex];

					if (!startValue)
					{
						minValue = maxValue = point;
						startValue = true;
					}
					else
					{
						minValue = Vector3.Min(minValue, point);
						maxValue = Vector3.Max(maxValue, point);
					}
				}
			}

			bounds = new Bounds();
			bounds.SetMinMax(minValue, maxValue);
		}

		public void DebugDraw()
		{
			for (Triangle tri = triangles; tri != null; tri = tri.next)
			{
				Gizmos.DrawLine(tri.v[0], tri.v[1]);
				Gizmos.DrawLine(tri.v[1], tri.v[2]);
				Gizmos.DrawLine(tri.v[2], tri.v[0]);
			}
		}
		
		private Triangle AllocateTriangle()
		{
			Triangle tri = null;

			if (freeTriangles != null)
			{
				tri = freeTriangles;
				freeTriangles = freeTriangles.next;
			}
			else
			{
				if (nextTriInCache >= triangleCache.Length)
				{
					return null;
				}

				tri = triangleCache[nextTriInCache++];
			}

			// clear next pointer
			tri.next = null;
			triangleCount++;

			return tri;
		}

		private void FreeTriangle(Triangle tri)
		{
			tri.next = null;

			if (freeTriangles == null)
			{
				freeTriangles = tri;
			}
			else
			{
				tri.next = freeTriangles;
				freeTriangles = tri;
			}
			
			triangleCount--;
		}
	}
}
