using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Switches the lights on below lightIntensityThreshold and off at or above it. The switching is
/// done in random batches after random pauses. Lights whose parent holds "Custom/LightObject"
/// materials also get those materials' "_Intensity" set to match.
/// </summary>
public class StreetLight : MonoBehaviour {

	public float lightIntensityThreshold = 0.35f;
	public float minDelay = 0.6f;
	public float maxDelay = 1.5f;
	public int minLights = 5;
	public int maxLights = 10;
	public Light sunLight;
	public Light[] lights;

	private bool initLights;
	private bool lightsAreOn;
	private bool isTogglingLights;
	private Dictionary<Light, Material[]> lightMaterials;

	void Awake() {

		// We currently set the shadow option globally, in the future we can
		// also make this a per light option.
		bool shadows = PlayerPrefs.GetInt("Shadows", 1) == 1;

		// Auto-populate lights
		if (lights == null || lights.Length == 0) {
			lights = this.GetComponentsInChildren<Light>();
		}

		// Build list of materials to update
		lightMaterials = new Dictionary<Light, Material[]>();
		for (int i = 0; i < lights.Length; i++) {
			if (lights[i].shadows != LightShadows.None && !shadows) {
				lights[i].shadows = LightShadows.None;
			}
			Transform parent = lights[i].transform.parent;
			// Lights without a parent get no material entry. They are still enabled and disabled
			// later, because the TryGetValue lookups simply find nothing for them.
			if (null == parent) {
				continue;
			}
			List<Material> materials = new List<Material>();

			// Find matching renderer
			Renderer[] renderers = parent.GetComponentsInChildren<Renderer>();
			for (int j = 0; j < renderers.Length; j++) {
				for (int k = 0; k < renderers[j].materials.Length; k++) {
					Material material = renderers[j].materials[k];
					if ("Custom/LightObject" == material.shader.name) {
						material.SetColor("_Color", lights[i].color);
						materials.Add(material);
					}
				}
			}
			// Each light may appear only once in lights, since Dictionary.Add throws on a
			// duplicate key.
			lightMaterials.Add(lights[i], materials.ToArray());
		}

		this.isTogglingLights = false;
		this.initLights = true;
	}

	void Update() {

		// Init lights at start of level. These may not be active during Awake.
		if (this.initLights) {
			InitLights();
			this.initLights = false;
		}

		// Don't run when lighting states transition out from under this script.
		if (this.isTogglingLights) {
			return;
		}

		// Check current lighting intensity. During the day, we don't want
		// any lights to be on.
		bool toggleLights = lightsAreOn;
		// The same threshold is used both ways, so a sun exactly at the threshold counts as day.
		if (lightsAreOn && sunLight.intensity >= lightIntensityThreshold) {
			toggleLights = false;
		} else if (!lightsAreOn && sunLight.intensity < lightIntensityThreshold) {
			toggleLights = true;
		}

		// Toggle all lights if time of day changes
		if (toggleLights != lightsAreOn) {
			StartCoroutine(ToggleLights(toggleLights));
		}
	}

	private void InitLights() {
		this.lightsAreOn = sunLight.intensity < lightIntensityThreshold;
		for (int i = 0; i < lights.Length; i++) {
			lights[i].enabled = lightsAreOn;
			// Switching off writes 0 only to the materials. The Light keeps its own intensity, so
			// switching on can restore it.
			float intensity = lightsAreOn ? lights[i].intensity : 0.0f;
			Material[] materials;
			if (lightMaterials.TryGetValue(lights[i], out materials)) {
				for (int j = 0; j < materials.Length; j++) {
					materials[j].SetFloat("_Intensity", intensity);
				}
			}
		}
	}

	private IEnumerator ToggleLights(bool enabled) {
		// The flag stops Update from starting a second coroutine while batches from this one are
		// still pending.
		this.isTogglingLights = true;

		for (int index = 0; index < lights.Length; ) {
			// Wait a random amount of time
			float delay = Random.Range(minDelay, maxDelay);
			yield return new WaitForSeconds(delay);

			// Toggle a random amount of lights
			int numLights = Random.Range(minLights, maxLights + 1);
			// Integer Random.Range excludes its upper bound, hence maxLights + 1: the defaults
			// give 5 to 10 lights per batch. index moves with i, so 12 lights take two or three
			// batches.
			for (int i = 0; i < numLights; i++, ++index) {
				if (index == lights.Length) {
					break;
				}
				lights[index].enabled = enabled;
				float intensity = enabled ? lights[index].intensity : 0.0f;
				Material[] materials;
				if (lightMaterials.TryGetValue(lights[index], out materials)) {
					for (int j = 0; j < materials.Length; j++) {
						materials[j].SetFloat("_Intensity", intensity);
					}
				}
			}
		}

		// lightsAreOn changes only after the last batch, so Update keeps waiting until every light
		// is switched.
		this.lightsAreOn = enabled;
		this.isTogglingLights = false;
	}
}
