/*
 * Pulses the renderer material's intensity up and down in a repeating cycle while enabled, and
 * forces it to zero on enable and disable.
 */
using UnityEngine;

// Flashing turn signal.
public class TurnSignal : MonoBehaviour
{
	public Color color;
	public float speed = 0.5f;

	private Material lightMaterial;
	private float currentPhase;

	void Awake()
	{
		// Cache material.
		lightMaterial = renderer.material;

		// Disable intensity.
		lightMaterial.SetFloat("_Intensity", 0f);
		lightMaterial.SetColor("_Color", color);
	}

	void OnEnable()
	{
		currentPhase = 0f;
		lightMaterial.SetFloat("_Intensity", 0f);
	}

	void OnDisable()
	{
		lightMaterial.SetFloat("_Intensity", 0f);
	}
	
	void Update()
	{
		currentPhase += Time.deltaTime*speed;
		
		if(currentPhase > 1f)
		{
			currentPhase = 0f;
		}
		
		// Triangle wave over the phase, squared for a sharper flash: phase 0.25 gives 0.5, squared
		// to 0.25; phase 0.5 peaks at 1.
		float intensity = 1f - Mathf.Abs (2f*currentPhase-1);
		lightMaterial.SetFloat("_Intensity",intensity*intensity);
	}
}
