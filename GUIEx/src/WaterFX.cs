/*
 * Each frame copies the main light's direction, and its color with intensity in alpha, into the
 * _SunLight and _SunColor vectors of every child renderer's material.
 */
using UnityEngine;

public class WaterFX : MonoBehaviour {
	public	Light			mainLight;			// Scene main light source

	private	Renderer[]		waterRenderer;		// All water renderers

	void Start() {
		waterRenderer = GetComponentsInChildren<Renderer>();
	}

	void Update() {
		Vector4 sunLightDirection = mainLight.transform.forward;
		Vector4 sunLightColor = new Vector4(mainLight.color.r, mainLight.color.g, mainLight.color.b, mainLight.intensity);
		for (int i = 0; i < waterRenderer.Length; i++) {
			waterRenderer[i].material.SetVector("_SunLight", sunLightDirection);
			waterRenderer[i].material.SetVector("_SunColor", sunLightColor);
		}
	}
}
