using System;
using UnityEngine;

/// <summary>
/// Helpers for angles, rects, transforms and gizmos shared by the game scripts.
/// </summary>
public static class ToolFunctions
{
	#region Rects

	/// <summary>
	/// The whole screen in GUI coordinates.
	/// </summary>
	public static Rect ScreenRect
	{
		get { return new Rect(0f, 0f, Screen.width, Screen.height); }
	}

	/// <summary>
	/// Keeps the size of rect and moves it to the anchor of the screen.
	/// </summary>
	public static void SetAnchor(ref Rect rect, TextAnchor anchor)
	{
		SetAnchor(ref rect, anchor, ScreenRect);
	}

	/// <summary>
	/// Keeps the size of rect and moves it inside parent to the anchor: Upper/Middle/Lower align
	/// the top, the centre or the bottom edges, Left/Center/Right the left, centre or right ones.
	/// </summary>
	public static void SetAnchor(ref Rect rect, TextAnchor anchor, Rect parent)
	{
		switch (anchor)
		{
			case TextAnchor.UpperCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.LowerCenter:
				rect.x = parent.x + 0.5f * (parent.width - rect.width);
				break;
			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				rect.x = parent.xMax - rect.width;
				break;
			default:
				rect.x = parent.x;
				break;
		}

		switch (anchor)
		{
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
				rect.y = parent.y + 0.5f * (parent.height - rect.height);
				break;
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				rect.y = parent.yMax - rect.height;
				break;
			default:
				rect.y = parent.y;
				break;
		}
	}

	public static void KeepInScreenRect(ref Rect rect)
	{
		KeepInScreenRect(ref rect, ScreenRect);
	}

	/// <summary>
	/// Moves rect the least needed to lie inside bounds; one larger than bounds sticks to their
	/// left or top edge.
	/// </summary>
	public static void KeepInScreenRect(ref Rect rect, Rect bounds)
	{
		rect.x = Mathf.Max(bounds.x, Mathf.Min(rect.x, bounds.xMax - rect.width));
		rect.y = Mathf.Max(bounds.y, Mathf.Min(rect.y, bounds.yMax - rect.height));
	}

	/// <summary>
	/// Shrinks rect by the offset on each side.
	/// </summary>
	public static void ApplyRectOffset(ref Rect rect, RectOffset offset)
	{
		rect.x += offset.left;
		rect.y += offset.top;
		rect.width -= offset.horizontal;
		rect.height -= offset.vertical;
	}

	#endregion Rects

	#region Math

	/// <summary>
	/// Wraps an angle in degrees to (-180, 180]: 190 gives -170, 540 gives 180.
	/// </summary>
	public static float WrapHeading(float heading)
	{
		heading %= 360.0f;

		if (heading > 180.0f)
			heading -= 360.0f;
		else if (heading <= -180.0f)
			heading += 360.0f;

		return heading;
	}

	/// <summary>
	/// The rotation of the upper 3x3 part of m, which must be a pure rotation.
	/// </summary>
	public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
	{
		// Divides by the largest of the four components to stay accurate near half turns.
		float trace = m.m00 + m.m11 + m.m22;
		float s;

		if (trace > 0.0f)
		{
			s = 2.0f * (float)Math.Sqrt(1.0f + trace);
			return new Quaternion((m.m21 - m.m12) / s, (m.m02 - m.m20) / s, (m.m10 - m.m01) / s, 0.25f * s);
		}

		if (m.m00 > m.m11 && m.m00 > m.m22)
		{
			s = 2.0f * (float)Math.Sqrt(1.0f + m.m00 - m.m11 - m.m22);
			return new Quaternion(0.25f * s, (m.m01 + m.m10) / s, (m.m02 + m.m20) / s, (m.m21 - m.m12) / s);
		}

		if (m.m11 > m.m22)
		{
			s = 2.0f * (float)Math.Sqrt(1.0f + m.m11 - m.m00 - m.m22);
			return new Quaternion((m.m01 + m.m10) / s, 0.25f * s, (m.m12 + m.m21) / s, (m.m02 - m.m20) / s);
		}

		s = 2.0f * (float)Math.Sqrt(1.0f + m.m22 - m.m00 - m.m11);
		return new Quaternion((m.m02 + m.m20) / s, (m.m12 + m.m21) / s, 0.25f * s, (m.m10 - m.m01) / s);
	}

	/// <summary>
	/// Whether two oriented boxes overlap (separating axis test). Sizes are full edge lengths.
	/// </summary>
	public static bool OBBIntersect(Vector3 posA, Quaternion rotA, Vector3 sizeA,
		Vector3 posB, Quaternion rotB, Vector3 sizeB)
	{
		Vector3[] axesA = { rotA * Vector3.right, rotA * Vector3.up, rotA * Vector3.forward };
		Vector3[] axesB = { rotB * Vector3.right, rotB * Vector3.up, rotB * Vector3.forward };
		Vector3 distance = posB - posA;

		for (int i = 0; i < 15; ++i)
		{
			Vector3 axis;
			if (i < 3)
				axis = axesA[i];
			else if (i < 6)
				axis = axesB[i - 3];
			else
				axis = Vector3.Cross(axesA[(i - 6) / 3], axesB[(i - 6) % 3]);

			// Parallel edges give no axis of their own.
			if (axis.sqrMagnitude < 1e-6f)
				continue;

			float radius = 0.0f;
			for (int j = 0; j < 3; ++j)
			{
				radius += 0.5f * sizeA[j] * Mathf.Abs(Vector3.Dot(axesA[j], axis));
				radius += 0.5f * sizeB[j] * Mathf.Abs(Vector3.Dot(axesB[j], axis));
			}

			if (Mathf.Abs(Vector3.Dot(distance, axis)) > radius)
				return false;
		}

		return true;
	}

	public static void Swap<T>(ref T a, ref T b)
	{
		T temp = a;
		a = b;
		b = temp;
	}

	#endregion Math

	#region Transforms

	/// <summary>
	/// The first descendant of parent with that name (depth first), or null.
	/// </summary>
	public static Transform FindChild(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);

			if (child.name == name)
				return child;

			child = FindChild(child, name);

			if (null != child)
				return child;
		}

		return null;
	}

	/// <summary>
	/// The component of type T on transform itself or on its nearest ancestor that has one, or null.
	/// </summary>
	public static T GetComponentInParent<T>(Transform transform) where T : Component
	{
		for (Transform t = transform; null != t; t = t.parent)
		{
			T component = t.GetComponent<T>();

			if (null != component)
				return component;
		}

		return null;
	}

	#endregion Transforms

	#region Gizmos

	/// <summary>
	/// A circle in the XZ plane.
	/// </summary>
	public static void DrawCircle(Vector3 center, float radius)
	{
		DrawArc(center, radius, 0.0f, 360.0f);
	}

	/// <summary>
	/// An arc in the XZ plane from heading startAngle (degrees; 0 is +z, 90 is +x) turning by angle.
	/// </summary>
	public static void DrawArc(Vector3 center, float radius, float startAngle, float angle)
	{
		DrawCircleSegment(center, radius, 1, startAngle, startAngle + angle);
	}

	/// <summary>
	/// An arc around the local axis (0 = x, 1 = y, 2 = z) from angle from to angle to, in degrees.
	/// Angle 0 lies on the next axis (y for x, z for y, x for z), and angles turn the way a positive
	/// rotation about the axis does.
	/// </summary>
	public static void DrawCircleSegment(Vector3 center, float radius, int axis, float from, float to)
	{
		int steps = Math.Max(1, Mathf.CeilToInt(Mathf.Abs(to - from) / 10.0f));
		Vector3 last = center + ArcPoint(radius, axis, from);

		for (int i = 1; i <= steps; ++i)
		{
			Vector3 next = center + ArcPoint(radius, axis, Mathf.Lerp(from, to, (float)i / steps));
			Gizmos.DrawLine(last, next);
			last = next;
		}
	}

	private static Vector3 ArcPoint(float radius, int axis, float angle)
	{
		Vector3 point = Vector3.zero;
		point[(axis + 1) % 3] = radius * Mathf.Cos(angle * Mathf.Deg2Rad);
		point[(axis + 2) % 3] = radius * Mathf.Sin(angle * Mathf.Deg2Rad);
		return point;
	}

	#endregion Gizmos
}
