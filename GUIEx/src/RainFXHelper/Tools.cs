/*
 * Plane and frustum helpers shared by the rain effects. A view-projection matrix or an
 * axis-aligned box is turned into six planes, and the eight corners are found by intersecting
 * plane triples. The twelve edges between those corners are drawn as gizmo lines, and IsInside
 * tests a point against a plane set. Plane arrays must hold at least six entries, in the order
 * left, right, bottom, top, near, far.
 */
using UnityEngine;

namespace RainFXHelper
{
	public class Tools
	{
		/// <summary>
		/// Twelve index pairs into the corner array from GetIntersectionPoints: four edges of the
		/// near face, four of the far face, then the four joining them.
		/// </summary>
		static readonly int[] boxPoints = new int[]
		{
			0, 1, 1, 3, 3, 2, 2, 0, 5, 4, 4, 6, 6, 7, 7, 5,
			0, 4, 1, 5, 2, 6, 3, 7,
		};

		public static void GetFrustrumFromCamera(Camera camera, Plane[] plane)
		{
			Matrix4x4 mVP = camera.projectionMatrix * camera.worldToCameraMatrix;
			GetPlanesFromMatrix(mVP, plane);
		}

		/// <summary>
		/// Each plane is row 3 plus or minus row 0, 1 or 2 of the matrix, so its normal faces into
		/// the view volume and points inside get a positive distance.
		/// </summary>
		public static void GetPlanesFromMatrix(Matrix4x4 m, Plane[] plane)
		{
			plane[0].normal = new Vector3(m.m30 + m.m00, m.m31 + m.m01, m.m32 + m.m02);
			plane[0].distance = (m.m33 + m.m03);

			plane[1].normal = new Vector3(m.m30 - m.m00, m.m31 - m.m01, m.m32 - m.m02);
			plane[1].distance = (m.m33 - m.m03);

			plane[2].normal = new Vector3(m.m30 + m.m10, m.m31 + m.m11, m.m32 + m.m12);
			plane[2].distance = (m.m33 + m.m13);

			plane[3].normal = new Vector3(m.m30 - m.m10, m.m31 - m.m11, m.m32 - m.m12);
			plane[3].distance = (m.m33 - m.m13);

			plane[4].normal = new Vector3(m.m30 + m.m20, m.m31 + m.m21, m.m32 + m.m22);
			plane[4].distance = (m.m33 + m.m23);

			plane[5].normal = new Vector3(m.m30 - m.m20, m.m31 - m.m21, m.m32 - m.m22);
			plane[5].distance = (m.m33 - m.m23);

			// normalize all planes
			for (int i = 0; i < plane.Length; i++)
			{
				float length = plane[i].normal.magnitude;

				// A plane with a zero normal is left unscaled rather than divided by zero.
				if (length != 0.0f)
				{
					length = 1.0f / length;
					plane[i].normal *= length;
					plane[i].distance *= length;
				}
			}
		}

		/// <summary>
		/// Unlike the matrix planes, these normals face out of the box, so points inside have a
		/// negative distance.
		/// </summary>
		public static void GetPlanesFromBounds(Bounds bounds, Plane[] plane)
		{
			Vector3 center = bounds.center;
			Vector3 extent = bounds.extents;

			plane[0].SetNormalAndPosition(Vector3.left, center + Vector3.left * extent.x);
			plane[1].SetNormalAndPosition(Vector3.right, center + Vector3.right * extent.x);
			plane[2].SetNormalAndPosition(Vector3.down, center + Vector3.down * extent.y);
			plane[3].SetNormalAndPosition(Vector3.up, center + Vector3.up * extent.y);
			plane[4].SetNormalAndPosition(Vector3.back, center + Vector3.back * extent.z);
			plane[5].SetNormalAndPosition(Vector3.forward, center + Vector3.forward * extent.z);
		}

		/// <summary>
		/// Corner index bits pick the planes: bit 0 is right over left, bit 1 is top over bottom,
		/// and bit 2 is far over near; for example, corner 5 is right, bottom, far.
		/// </summary>
		public static void GetIntersectionPoints(Plane[] plane, Vector3[] points)
		{
			points[0] = GetIntersection(plane[0], plane[2], plane[4]);
			points[1] = GetIntersection(plane[1], plane[2], plane[4]);
			points[2] = GetIntersection(plane[0], plane[3], plane[4]);
			points[3] = GetIntersection(plane[1], plane[3], plane[4]);
			points[4] = GetIntersection(plane[0], plane[2], plane[5]);
			points[5] = GetIntersection(plane[1], plane[2], plane[5]);
			points[6] = GetIntersection(plane[0], plane[3], plane[5]);
			points[7] = GetIntersection(plane[1], plane[3], plane[5]);
		}

		private static Vector3 GetIntersection(Plane p0, Plane p1, Plane p2)
		{
			Vector3 p1xp2 = Vector3.Cross(p1.normal, p2.normal);
			Vector3 p2xp0 = Vector3.Cross(p2.normal, p0.normal);
			Vector3 p0xp1 = Vector3.Cross(p0.normal, p1.normal);

			// A zero determinant means no single common point exists, so the origin is returned.
			float det = Vector3.Dot(p0.normal, p1xp2);
			if (det == 0.0f)
			{
				return Vector3.zero;
			}

			Vector3 res = p0.distance * p1xp2 + p1.distance * p2xp0 + p2.distance * p0xp1;
			return -res / det;
		}

		public static void DrawFrustum(Matrix4x4 m)
		{
			Plane[] plane = new Plane[6];
			for (int i = 0; i < plane.Length; i++)
			{
				plane[i] = new Plane();
			}

			GetPlanesFromMatrix(m, plane);

			DrawPlanes(plane);
		}

		public static void DrawPlanes(Plane[] plane)
		{
			Vector3[] points = new Vector3[8];
			GetIntersectionPoints(plane, points);

			for (int i = 0; i < boxPoints.Length; i += 2)
			{
				Gizmos.DrawLine(points[boxPoints[i]], points[boxPoints[i + 1]]);
			}
		}

		/// <summary>
		/// A point counts as inside only if it lies on the positive side of every plane, which
		/// matches the inward normals from GetPlanesFromMatrix.
		/// </summary>
		public static bool IsInside(Vector3 p, Plane[] planes)
		{
			for (int i = 0; i < planes.Length; i++)
			{
				if (!planes[i].GetSide(p))
				{
					return false;
				}
			}

			return true;
		}
	}
}
