/*
 * Drives sky, sun, fog and rain from a list of weather settings. Start applies the start entry;
 * with random weather on, Update counts down a random time and calls SetNextWeather, which starts
 * a coroutine blending from the current entry to a randomly picked one over a random duration.
 * While a blend runs, isChanging halts the countdown, yet fog is still set every frame from
 * dynamicFogDensity, attenuated by camera height. The Weather preference blocks all changes but
 * not the initial setting.
 */
using UnityEngine;
using System.Collections;

public class WeatherControl : MonoBehaviour {

	[System.Serializable]
	public struct Setting {

		[Tooltip("Descriptive name for this weather setting")]
		public string name;
		[Tooltip("Intensity of sun")]
		public float sunIntensity;
		[Tooltip("Color of the sun")]
		public Color sunColor;
		[Tooltip("Shadow intensity of the sun")]
		public float shadowIntensity;
		[Tooltip("Brightness of cloud layer")]
		public float cloudBrightness;
		[Range(0.0f, 1.0f)]
		[Tooltip("Opacity of the clouds")]
		public float cloudOpacity;
		[Range(0.0f,1.0f)]
		[Tooltip("Density of the clouds, higher values tend to more overcast cloud layer")]
		public float cloudDensity;
		[Tooltip("Animation/Moving speed of the cloud layer")]
		public float cloudSpeed;
		[Tooltip("Density of the fog, exponential falloff")]
		[Range(0.0f, 1.0f)]
		public float fogDensity;
		[Tooltip("Color of the fog, also used as background color during rendering")]
		public Color fogColor;
		[Tooltip("Rain intensity (0..1)")]
		[Range(0.0f, 1.0f)]
		public float rainIntensity;
		[Range(0.0f, 1.0f)]
		[Tooltip("Probability that a lightning bolt will occur")]
		public float lightningFactor;

		/// <summary>
		/// Writes a blend of two settings into this one, t = 0 giving from and t = 1 giving to;
		/// every field but rain is linear.
		/// </summary>
		public void Interpolate(ref Setting from, ref Setting to, float t) {
			this.sunIntensity = Mathf.Lerp(from.sunIntensity, to.sunIntensity, t);
			this.sunColor = Color.Lerp(from.sunColor, to.sunColor, t);
			this.shadowIntensity = Mathf.Lerp(from.shadowIntensity, to.shadowIntensity, t);
			this.cloudBrightness = Mathf.Lerp(from.cloudBrightness, to.cloudBrightness, t);
			this.cloudOpacity = Mathf.Lerp(from.cloudOpacity, to.cloudOpacity, t);
			this.cloudDensity = Mathf.Lerp(from.cloudDensity, to.cloudDensity, t);
			this.cloudSpeed = Mathf.Lerp(from.cloudSpeed, to.cloudSpeed, t);
			this.fogDensity = Mathf.Lerp(from.fogDensity, to.fogDensity, t);
			this.fogColor = Color.Lerp(from.fogColor, to.fogColor, t);
			// Rain follows t squared both ways: rising from 0 to 1 at t = 0.5 gives 0.25, falling
			// from 1 to 0 gives Lerp(0, 1, 0.75) = 0.75, so rain changes slowly at first.
			if (to.rainIntensity > from.rainIntensity) {
				this.rainIntensity = Mathf.Lerp(from.rainIntensity, to.rainIntensity, t * t);
			} else {
				this.rainIntensity = Mathf.Lerp(to.rainIntensity, from.rainIntensity, 1.0f - t * t);
			}
			this.lightningFactor = Mathf.Lerp(from.lightningFactor, to.lightningFactor, t);
		}
	}

	[Tooltip("Weather settings to start with")]
	public int					start;
	[Tooltip("How many days will the 'start' weather be active")]
	public int					startDuration;
	[Tooltip("If enabled, the weather will change randomly")]
	public bool					randomWeather;
	[Range(0.0f, 1.0f)]
	public float				fogDensityFactor = 0.5f;
	[Tooltip("Minimum duration of the current weather settings (only if randomWeather=enabled")]
	public float				minTime = 5.0f;
	[Tooltip("Maximum duration of the current weather settings (only if randomWeather=enabled")]
	public float				maxTime = 10.0f;
	[Tooltip("Minimum duration for weather to change between settings")]
	public float				minChange = 2.0f;
	[Tooltip("Maximum duration for weather to change between settings")]
	public float				maxChange = 10.0f;
	public Setting[]			settings;
	public CameraControl		cameraControl;
	public  Light				sunLight;
	public	Skydome				skyDome;
	public RainFX				rain;

	private int					index;
	private float				nextUpdate;
	private bool				isChanging;
	/// <summary>
	/// Fog density of the active or blended setting before height attenuation.
	/// </summary>
	private float				dynamicFogDensity;
	private bool				weatherOff;

	void Start() {
		this.weatherOff = PlayerPrefs.GetInt("Weather", 1) == 0;

		this.index = start;
		this.nextUpdate = Random.Range(this.minTime, this.maxTime);
		this.isChanging = false;
		this.dynamicFogDensity = 0.0f;
		ApplySetting(ref settings[index]);
	}

	void Update() {
		// Height dependent fog density
		if (cameraControl != null && cameraControl.enabled) {
			// With fogDensityFactor 0.5 and relative height 1 the fog is halved; the clamp keeps
			// the factor between none and full.
			float attenuation = Mathf.Clamp01(1.0f - fogDensityFactor * cameraControl.RelativeHeight);
			skyDome.fogDensity = dynamicFogDensity * attenuation;
		} else {
			skyDome.fogDensity = dynamicFogDensity;
		}

		if (isChanging) {
			return;
		}

		if (this.weatherOff) {
			return;
		}

		if (randomWeather) {
			if (nextUpdate > 0.0f) {
				nextUpdate -= Time.deltaTime;
			} else {
				SetNextWeather();
				nextUpdate = Random.Range(this.minTime, this.maxTime);
			}
		}
	}

	public void SetNextWeather() {
		if (this.weatherOff) {
			return;
		}

		// Skip if we still need to peruse the current weather pattern.
		if (startDuration-- > 0) {
			// With startDuration 2 the first two calls stop here and the third goes on; the
			// counter keeps decreasing on every call.
			return;
		}

		// Reseeds from elapsed real time before picking the next entry.
		Random.seed = (int)(100.0f * Time.realtimeSinceStartup);
		int next = Random.Range(0, settings.Length);
		// Picking the current entry leaves the weather as it is until the next countdown.
		if (next != index) {
			float duration = Random.Range(this.minChange, this.maxChange);
			StartCoroutine(ChangeWeather(duration, next));
		}
	}

	/// <summary>
	/// Sun intensity goes to the skydome while sun color goes to the light; fog color also sets the
	/// main camera background.
	/// </summary>
	private void ApplySetting(ref Setting setting) {
		skyDome.sunIntensity = setting.sunIntensity;
		sunLight.color = setting.sunColor;
		skyDome.shadowIntensity = setting.shadowIntensity;
		skyDome.cloudOpacity = setting.cloudOpacity;
		skyDome.cloudDensity = setting.cloudDensity;
		skyDome.cloudSpeed = setting.cloudSpeed;
		skyDome.cloudBrightness = setting.cloudBrightness;
		this.dynamicFogDensity = setting.fogDensity;
		RenderSettings.fogColor = setting.fogColor;
		Camera.main.backgroundColor = setting.fogColor;
		skyDome.lightningFactor = setting.lightningFactor;
		rain.Intensity = setting.rainIntensity;
	}

	private IEnumerator ChangeWeather(float duration, int next) {
		this.isChanging = true;

		if (duration > 0.0f) {
			Setting iter = new Setting();
			// t climbs from 0 toward 1 as the remaining duration shrinks; each step blends into a
			// temporary Setting so the stored entries stay unchanged.
			float rcpT = 1.0f / duration;
			while (duration > 0.0f) {
				float t = 1.0f - Mathf.Clamp01(duration * rcpT);
				iter.Interpolate(ref settings[index], ref settings[next], t);
				ApplySetting(ref iter);
				duration -= Time.deltaTime;
				yield return null;
			}
		}

		// The target entry is applied exactly after the loop, since the last blended frame may
		// stop short of t = 1.
		index = next;
		ApplySetting(ref settings[index]);

		isChanging = false;
	}
}
