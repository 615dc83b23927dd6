/*
 * Holds per-container asset data and static helpers that measure a placement offset against the
 * position and rotation tolerances in GameConfig and resolve the container physics layer.
 */
using UnityEngine;

public class Container : ScriptableObject {

	private static int layer = -1;

	public GameObject[]	visual;
	public Texture2D	icon;
	public Texture2D	iconHover;
	public Vector3		size;
	public float		paymentScale = 1.0f;

	/// <summary>
	/// Scales an offset into tolerance units: with position tolerance 0.75, x = 0.375 becomes 0.5,
	/// so any magnitude at or below 1 lies within range.
	/// </summary>
	public static Vector4 RelativeOffset(Vector4 v) {
		float invPositionTolerance = 1.0f / GameConfig.Instance.containerPositionTolerance;
		float invRotationTolerance = 1.0f / GameConfig.Instance.containerRotationTolerance;
		return new Vector4(v.x * invPositionTolerance, v.y * invPositionTolerance, v.z * invPositionTolerance, v.w * invRotationTolerance);
	}

	public static bool RangeCheck(Vector4 v) {
		float positionTolerance = GameConfig.Instance.containerPositionTolerance;
		float rotationTolerance = GameConfig.Instance.containerRotationTolerance;
		if (Mathf.Abs(v.x) > positionTolerance) {
			return false;
		}
		if (Mathf.Abs(v.y) > positionTolerance) {
			return false;
		}
		if (Mathf.Abs(v.z) > positionTolerance) {
			return false;
		}
		// Rotation passes near 0 or near ±180 degrees: with tolerance 3, w = 178 gives |178 - 180|
		// = 2 and is accepted.
		if (Mathf.Abs(v.w) > rotationTolerance && Mathf.Abs(Mathf.Abs(v.w) - 180.0f) > rotationTolerance) {
			return false;
		}
		return true;
	}

	public static int Layer {
		get {
			if (layer == -1) {
				layer = LayerMask.NameToLayer("Container");
			}
			return layer;
		}
	}

	public static int MaskLayer {
		get {
			return 1 << Container.Layer;
		}
	}
}
