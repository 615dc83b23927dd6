/*
 * Connects the rain effects under this object to one camera and one intensity value. Start
 * requires mainCamera and a child DepthMapGenerator, and deactivates the object if either is
 * missing. It then hands the camera and the depth generator to the optional particle and screen
 * effect children and pushes their settings. Update copies Intensity into both effects every frame
 * and scales this object's audio volume with it.
 */
using UnityEngine;

public class RainFX : MonoBehaviour
{
	public Camera		mainCamera;
	public float		startIntensity;

	public float rainDropsAlpha = 0.8f;
	public Vector4 rainDropsLayers = new Vector4(2, 5, 10, 20);
	public float splashMaxRange = 10.0f;
	public float splashMinSize = 0.8f;
	public float splashMaxSize = 1.3f;
	public float splashMinLife = 0.6f;
	public float splashMaxLife = 0.9f;

	public bool showVisibleObjectsVolume = true;
	public bool showRainScreenFX = true;
	public bool showDepthMap = true;

	public float Intensity { get; set; }

	private VisibleObjectManager visibleObjectManager;
	private DepthMapGenerator depthMapGenerator;
	private RainParticleFX particleFX;
	private RainScreenFX screenFX;
	private float soundVolume;

	void Start()
	{
		if (null == mainCamera)
		{
			Debug.LogWarning("No Main camera specified, disable object!");
			gameObject.SetActive(false);
			return;
		}

		visibleObjectManager = GetComponentInChildren<VisibleObjectManager>();
		
		if (null == visibleObjectManager)
		{
			Debug.LogWarning("No VisibleObjectManager found, disable object!");
		}
		else
		{
			visibleObjectManager.MainCamera = mainCamera;
		}

		depthMapGenerator = GetComponentInChildren<DepthMapGenerator>();

		if (null == depthMapGenerator)
		{
			Debug.LogWarning("No DepthMapGenerator found, disable object!");
			gameObject.SetActive(false);
			return;
		}

		particleFX = GetComponentInChildren<RainParticleFX>();

		if (null != particleFX)
		{
			particleFX.MainCamera = mainCamera;
			particleFX.DepthMapGenerator = depthMapGenerator;
			// Splash and layer settings are pushed only here, in Start, so later edits to those
			// fields do not reach the children.
			UpdateParticleFXSettings();
		}

		screenFX = GetComponentInChildren<RainScreenFX>();

		if (null != screenFX)
		{
			screenFX.MainCamera = mainCamera;
			screenFX.DepthMapGenerator = depthMapGenerator;
			UpdateScreenFXSettings();
		}

		// Defaults to 1 when the key is missing; with Intensity 0.5 and a stored 0.8, the audio
		// plays at 0.4.
		soundVolume = PlayerPrefs.GetFloat("VolumeFX", 1.0f);

		Intensity = startIntensity;
	}

	private void UpdateParticleFXSettings()
	{
		if (null == particleFX)
		{
			return;
		}

		particleFX.MaxRange = splashMaxRange;
		particleFX.MinLife = splashMinLife;
		particleFX.MaxLife = splashMaxLife;
		particleFX.MinSize = splashMinSize;
		particleFX.MaxSize = splashMaxSize;
	}

	private void UpdateScreenFXSettings()
	{
		if (null == screenFX)
		{
			return;
		}

		screenFX.Layers = rainDropsLayers;
	}

	void Update()
	{
		if (null != particleFX)
		{
			particleFX.Intensity = Intensity;
		}

		if (null != screenFX)
		{
			screenFX.Intensity = Intensity;
		}

		if (null != audio)
		{
			audio.volume = Intensity * soundVolume;
		}
	}
}
