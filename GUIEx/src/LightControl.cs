/*
 * Fades the lights and glowing materials under this object on and off. Start records each child
 * Light's intensity as its maximum, switches the light off, and collects materials that use the
 * "Custom/LightObject" shader. Each frame, Update decides on or off and moves a shared 0 to 1
 * intensity toward that state. Only when the intensity changed does it scale every light and
 * material by it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightControl : MonoBehaviour {

    public float onSpeed = 2.5f;
    public float offSpeed = 0.8f;
    public Color lightColor = Color.white;
    public bool lightOn;
    public bool automaticLight; // turns lights on when the main light is off 
    public bool LightOff {private get; set;} // used by street light

    private float intensity;
    private Light[] lightObject;
    private float[] maxIntensity;
    private Material[] lightMaterial;
    private Light mainLight;

    void Start() {
        // When the Shadows setting is 0, shadow-casting child lights lose their shadows; the
        // default of 1 keeps them.
        bool ShadowsOn = 1 == PlayerPrefs.GetInt("Shadows", 1);
        lightObject = GetComponentsInChildren<Light>();
        maxIntensity = new float[lightObject.Length];
        for (int i = 0; i < lightObject.Length; ++i)
        {
            maxIntensity[i] = lightObject[i].intensity;
            lightObject[i].intensity = 0f;
            lightObject[i].enabled = false;
            if (lightObject[i].shadows != LightShadows.None && !ShadowsOn)
                lightObject[i].shadows = LightShadows.None;
        }

        // Set the current intensity and color
        intensity = 0f;
        List<Material> lightMaterials = new List<Material>();
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            foreach (Material material in r.materials)
            {
                if (material.shader.name == "Custom/LightObject")
                {
                    material.SetFloat("_Intensity", intensity);
                    material.SetColor("_Color", lightColor);
                    lightMaterials.Add(material);
                }
            }
        }
        lightMaterial = lightMaterials.ToArray();

        // Overwrites the inspector value; with automaticLight on and a MainLight-tagged object
        // present, Update sets it every frame.
        lightOn = false;
	
	    if (automaticLight) 
	    {
	        GameObject mainLightObject = GameObject.FindGameObjectWithTag("MainLight");
	        if (mainLightObject != null)
	            mainLight = mainLightObject.light;
	    }
	}
	
	void Update() {
        // A main light below 0.5 intensity turns these lights on; LightOff is checked afterwards
        // and keeps them off.
        if (mainLight != null)
            lightOn = (mainLight.intensity < 0.5f);

        if (lightOn && LightOff)
            lightOn = false;

        // Interpolate intensity values
	    float currentIntensity = intensity;
        // At the defaults, full brightness takes 1 / 2.5 = 0.4 s and fading out takes 1 / 0.8 =
        // 1.25 s.
        if (lightOn && currentIntensity < 1.0f) {
            currentIntensity += onSpeed * Time.deltaTime;
        }
        else if (!lightOn && currentIntensity > 0.0f) {
            currentIntensity -= offSpeed * Time.deltaTime;
        }
        currentIntensity = Mathf.Clamp01(currentIntensity);

        // Set the intensity if it has changed
        if (currentIntensity != intensity)
        {
            intensity = currentIntensity;
            for (int i = 0; i < lightMaterial.Length; ++i)
                lightMaterial[i].SetFloat("_Intensity", intensity);

            for (int i = 0; i < lightObject.Length; ++i)
            {
                lightObject[i].intensity = intensity * maxIntensity[i];

                // A light is disabled at zero intensity and re-enabled once the intensity rises
                // above zero.
                if (intensity <= 0.0f && lightObject[i].enabled)
                    lightObject[i].enabled = false;
                else if (intensity > 0.0f && !lightObject[i].enabled)
                    lightObject[i].enabled = true;
            }
        }
	}
}
