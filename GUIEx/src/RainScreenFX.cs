/*
 * Drives the rain drop shader on this object's material. Layers sets per-layer depth ranges, and
 * Update writes the alpha from Intensity and keeps the object unrotated. LateUpdate supplies the
 * main camera's inverse view-projection plus the depth map texture and its projection.
 */
using UnityEngine;

public class RainScreenFX : MonoBehaviour
{
	public Camera MainCamera { private get; set; }
	public DepthMapGenerator DepthMapGenerator { private get; set; }
	public float Intensity { private get; set; }
	public Vector4 Layers { set { SetLayers(value); } }

	private bool	updateLayers;
	private Vector4	layerStart;
	private Vector4	layerRange;
	private Material rainMaterial;

	void Start()
	{
		rainMaterial = renderer.material;
	}

	/// <summary>
	/// Starts are running sums of the ranges: layers (2, 5, 10, 20) give starts (0, 2, 7, 17). Only
	/// fields change here and Update uploads them, so this can be called before Start has fetched
	/// the material.
	/// </summary>
	private void SetLayers(Vector4 layers)
	{
		layerRange = layers;

		layerStart.x = 0.0f;
		layerStart.y = layerRange.x;
		layerStart.z = layerStart.y + layerRange.y;
		layerStart.w = layerStart.z + layerRange.z;

		updateLayers = true;
	}

	void Update()
	{
		// incase transform gets wrong
		transform.rotation = Quaternion.identity;

		if (updateLayers)
		{
			rainMaterial.SetVector("_RainDepthStart", layerStart);
			rainMaterial.SetVector("_RainDepthRange", layerRange);
			updateLayers = false;
		}

		rainMaterial.SetFloat("_Alpha", Intensity);
	}

	void LateUpdate()
	{
		if (null == MainCamera)
		{
			return;
		}

		Matrix4x4 mVP = MainCamera.projectionMatrix * MainCamera.worldToCameraMatrix;
		rainMaterial.SetMatrix("_mIVP", mVP.inverse);
		
		if (null != DepthMapGenerator)
		{
			rainMaterial.SetTexture("_Mask", DepthMapGenerator.DepthMap);
			rainMaterial.SetMatrix("_mDepth", DepthMapGenerator.DepthProjection);
		}
	}
}
