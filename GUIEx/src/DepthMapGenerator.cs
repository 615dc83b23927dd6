using UnityEngine;

/// <summary>
/// Renders a top-down depth map over the visible area and lets callers snap world points onto the
/// surface it saw.
/// </summary>
[RequireComponent(typeof(Camera))]
public class DepthMapGenerator : MonoBehaviour
{
	private const int RENDER_TEXTURE_DEPTH = 24;

	public Shader depthOnlyShader;

	private Matrix4x4	mVP;
	private Matrix4x4	mIVP;
	private Vector3		origin;
	private Camera		depthCamera;
	private Texture2D	depthTexture;
	private Rect		rectDepth;
	private bool		textureDirty;
	private VisibleObjectManager visibleObjectMgr;

	public Matrix4x4 DepthProjection { get { return mVP; } }
	public Matrix4x4 InvDepthProjection { get { return mIVP; } }
	public Vector3 Origin { get { return origin; } }
	public Texture DepthMap { get { return camera.targetTexture; } }

	/// <summary>
	/// Weights for unpacking a depth value spread over the colour channels, in successive powers of
	/// 1/255. DecodeRGBA uses only r, g and b.
	/// </summary>
	private static Color decodeDot = new Color(1.0f, 1.0f/255.0f, 1.0f/65025.0f, 1.0f/16581375.0f);

	void Start()
	{
		depthCamera = GetComponent<Camera>();
		depthCamera.SetReplacementShader(depthOnlyShader, null);

		if (null == depthCamera.targetTexture)
		{
			Debug.LogWarning("No Rendertarget specified!. Disable object", this);
			gameObject.SetActive(false);
			return;
		}

		// CPU-side copy of the render target at the same size. It is filled lazily by
		// AdjustPosition.
		depthTexture = new Texture2D(camera.targetTexture.width, camera.targetTexture.height);
		rectDepth = new Rect(0, 0, depthTexture.width, depthTexture.height);
		visibleObjectMgr = GetComponent<VisibleObjectManager>();

		// This initial symmetric projection is replaced in every LateUpdate.
		float size = depthCamera.orthographicSize;
		depthCamera.projectionMatrix = Matrix4x4.Ortho(-size, size, -size, size, depthCamera.nearClipPlane, depthCamera.farClipPlane);
	}

	void LateUpdate()
	{
		// visibleObjectMgr is fetched in Start from this object and must be present. When it is
		// disabled, a cube is used instead: its side is 2 * maxDistance and its centre is
		// maxDistance ahead of the main camera, taken into the yaw-only space that
		// SetupOrthogonalProjection turns back. For example, maxDistance 10 gives a 20-unit cube
		// whose near face reaches the camera.
		if (visibleObjectMgr.enabled)
		{
			SetupOrthogonalProjection(visibleObjectMgr.BoundRotation, visibleObjectMgr.BoundingVolume);
		}
		else
		{
			Quaternion rotation = Quaternion.Euler(0.0f, Camera.main.transform.eulerAngles.y, 0.0f);
			float maxDistance = visibleObjectMgr.maxDistance;
			Vector3 center = Camera.main.transform.position;
				center += Camera.main.transform.forward * maxDistance;
			Bounds bounds = new Bounds(Quaternion.Inverse(rotation) * center, 2.0f * maxDistance * Vector3.one);

			SetupOrthogonalProjection(rotation, bounds);
		}

		// The matrices are rebuilt after the camera moves. The dirty flag makes the next
		// AdjustPosition read the new image back.
		mVP = depthCamera.projectionMatrix * depthCamera.worldToCameraMatrix;
		mIVP = mVP.inverse;
		textureDirty = true;
	}

	/// <summary>
	/// Puts the camera 1 unit above the top of the bounds, looking straight down. Its up vector
	/// follows the rotated forward axis, so the map's y axis turns with the rotation.
	/// </summary>
	void SetupOrthogonalProjection(Quaternion rotation, Bounds bounds)
	{
		// calculate the direction of the light and move the camera to the light position
		Vector3 direction = Vector3.down;
		Vector3 offset = rotation * bounds.center;
		Vector3 position = offset - direction * (1.0f + bounds.extents.y);
		transform.position = position;

		// direction where the camera looks to.
		Vector3 hit = transform.position + direction;
		Vector3 up = rotation * Vector3.forward;
		transform.LookAt(hit, up);

		// calculate the minimal orthogonal projection
		float projWidth = bounds.extents.x;
		float projHeight = bounds.extents.z;
		float nearPlane = 0.5f;
		// The top of the bounds lies at distance 1 and the bottom at 1 + 2 * extents.y, which
		// leaves 0.5 of margin on each side. For example, extents.y 3 gives near 0.5 and far 7.5.
		float farPlane = 1.0f + 2.0f * bounds.extents.y + 0.5f;

		// Degenerate bounds keep the previous projection.
		if (projWidth != 0.0f && projHeight != 0.0f && farPlane > nearPlane)
		{
			depthCamera.nearClipPlane = nearPlane;
			depthCamera.farClipPlane = farPlane;
			depthCamera.projectionMatrix = Matrix4x4.Ortho(-projWidth, projWidth, -projHeight, projHeight, nearPlane, farPlane);
		}

		// Lies at camera height, projHeight back along the map's up direction. Particle code uses
		// only its x and z.
		origin = position - up * projHeight;
	}

	public void DebugDraw()
	{
		RainFXHelper.Tools.DrawFrustum(DepthProjection);
	}
	
	/// <summary>
	/// Replaces pos with the surface point below it. It returns false when pos falls outside the
	/// map or over a texel with nothing drawn. The GPU readback happens at most once per
	/// LateUpdate.
	/// </summary>
	public bool AdjustPosition(ref Vector3 pos)
	{
		if (textureDirty)
		{
			// ReadPixels copies from RenderTexture.active, so the active target is swapped in and
			// then restored.
			RenderTexture previousTarget = RenderTexture.active;
			RenderTexture.active = camera.targetTexture;
			depthTexture.ReadPixels(rectDepth, 0, 0);
			depthTexture.Apply();

			RenderTexture.active = previousTarget;
			textureDirty = false;
		}

		Vector3 posScreen = mVP.MultiplyPoint(pos);
		Vector3 projPoint = new Vector3(Mathf.Clamp(posScreen.x, -1.0f, 1.0f), Mathf.Clamp(posScreen.y, -1.0f, 1.0f));

		// ignore if out of screen bounds
		if (!Mathf.Approximately(projPoint.x, posScreen.x) || !Mathf.Approximately(projPoint.y, posScreen.y))
		{
			return false;
		}

		// remap to screenspace
		posScreen.x = Mathf.Clamp01(posScreen.x * 0.5f + 0.5f);
		posScreen.y = Mathf.Clamp01(posScreen.y * 0.5f + 0.5f);

		// get depth at this point
		int px = Mathf.FloorToInt(posScreen.x * (rectDepth.width-1));
		int py = Mathf.FloorToInt(posScreen.y * (rectDepth.height-1));
		Color c = depthTexture.GetPixel(px, py);

		// Zero alpha marks texels with no depth written.
		if (c.a == 0.0f)
		{
			return false;
		}

		// clip space
		projPoint.z = 2.0f * DecodeRGBA(c) - 1.0f;
		pos = mIVP.MultiplyPoint(projPoint);

		return true;
	}

	private static float DecodeRGBA(Color c)
	{
		return c.r * decodeDot.r + c.g * decodeDot.g + c.b * decodeDot.b;
	}
}
