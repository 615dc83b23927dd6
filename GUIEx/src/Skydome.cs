using UnityEngine;
using System.Collections;

public class Skydome : MonoBehaviour
{
	//=========================================================
	//                       ENUMERATIONS
	//=========================================================			
	public enum DayTime
	{
		Sunrise,
		Noon,
		Sunset,
		Midnight,
	}
	
	//=========================================================
	//                        CONSTANTS
	//=========================================================
	// Angle of the sun's rotation
	const float SUN_NOON     =   0.0f;
	const float SUN_SET      =  90.0f;
	const float SUN_MIDNIGHT = 180.0f;
	const float SUN_RISE     = 290.0f;
	
	// Duration in seconds of increasing the lightening effect's Light component's intensity.
	const float LIGHTNING_RISE_DURATION = 0.2f;
	
	// Duration in seconds of dereasing the lightening effect's Light component's intensity.
	const float LIGHTNING_DECAY_DURATION = 1.2f;
	
	//=========================================================
	//                          FIELDS
	//=========================================================
	public float skydomeFalloff = 10.0f;
	
	public float cloudSpeed    = 0.0001f;
	
	[Range(0.0f,1.0f)]
	public float cloudDensity  = 0.65f;
	
	[Range(0.0f,1.0f)]
	public float cloudOpacity  = 0.5f;
	
	public float cloudsFalloff = 10.0f;
	
	public float cloudBrightness = 1.0f;
	
	public Light sunLight;
	
	public float fogDensity = 0.001f;
	
	public float shadowIntensity = 0.7f;
	
	public bool highQualitySky = true;
	
	public float sunIntensity = 0.85f;
	
	public float dayTurbidity = 4.0f;
	
	public float nightTurbidity = 8.0f;
	
	public int textureSize = 128;
	
	public float rotationSpeed = 2.0f;
	public float fastForwardDuration = 3.0f;
	
	public bool autoSunrise;
	
	// Time in seconds to wait between lightning strikes.
	public float lightningTimeMin = 5.0f;
	public float lightningTimeMax = 10.0f;
	
	// Light used to simulate a lightning bolt.
	public Light lightningBoltLight;
	
	// Random sounds that are played when a lightning strike is shown.
	public AudioClip[] lightningSounds;
	
	// Probability that a lightning strike will occur at next interval.
	public float lightningFactor;
	
	private bool animateDay = true;
	
	// True if a lightning strike is occurring.
	public bool IsLightningActive { get; private set; }
	
	//=========================================================
	//                     PRIVATE VARIABLES
	//=========================================================
	private float		nextLightning;
	
	private float[] 	perez_Y = new float[5];
	private float[] 	perez_x = new float[5];
	private float[] 	perez_y = new float[5];
	private Transform 	myTransform;
	private Transform	cameraTransform;
	private Clouds 		clouds;
	private Renderer 	skydome;
	private Texture2D 	skyColorLookup;
	private bool 		perezFailed;
	private float 		sunRotation;
	private bool 		fastForward;
	private float 		fastForwardStep;
	private float 		targetRotation;
	
	// add another delegate variable for our callback
	private SunIsRising cbSunIsRising;

	private Vector4 	angles, zenith;
	
	// Wait until everything is properly initialized on load.
	void Start()
	{
		// check for supported shader model
		highQualitySky = false;
		int quality = QualitySettings.GetQualityLevel();
		for (int i = 0; i < QualitySettings.names.Length; ++i)
		{
			// This overwrites the inspector value of highQualitySky. The Perez shader path is used
			// only when the active quality level is named "Fantastic".
			if ((quality == i) && (QualitySettings.names[i] == "Fantastic"))
			{
				highQualitySky = true;
				break;
			}
		}
				
		
		// HACK: allow the user to disable shadows regardless of the Quality Setting.
		bool enableShadows = (PlayerPrefs.GetInt("Shadows", 1) == 1);
		// The "Shadows" preference defaults to 1. It can only turn shadows off and never turns
		// them on for a light set to none.
		if ((sunLight.shadows != LightShadows.None) && (!enableShadows))
		{
			sunLight.shadows = LightShadows.None;
		}
		
		//------------------------------------------------
		// Get references to all necessary game objects.
		//------------------------------------------------
		myTransform = GetComponent<Transform>();
		cameraTransform = Camera.main.GetComponent<Transform>();
		clouds = GetComponentInChildren<Clouds>();
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			// The first child renderer whose shared material uses this shader becomes the skydome.
			// skydome stays null if none does.
			if (r.sharedMaterial.shader.name == "uniServer/Skydome")
			{
				skydome = r;
				break;
			}
		}
		
		//--------------------------------------------------------------------------
		// The initial position of the sun is always sunrise becauses the the game
		// starts at midmorning and ends at the beginning of night.
		//--------------------------------------------------------------------------
		sunRotation = SUN_RISE;
		
		//--------------------------------------------
		// Generate a look-up table for sky colors.
		//--------------------------------------------
		GenerateSunColors();
		
		// Low quality bakes the sky once into a lookup texture at dayTurbidity. High quality
		// recomputes the coefficients every frame in Update.
		if (!highQualitySky)
		{
			skyColorLookup = new Texture2D(textureSize, textureSize);
			skyColorLookup.name = "SkyColorLUT";
			skyColorLookup.wrapMode = TextureWrapMode.Clamp;
			skyColorLookup.filterMode = FilterMode.Bilinear;
			
			GenerateSkyColorLUT();
			
			// Set the skydome's shader to use the sky shader.
			skydome.material.DisableKeyword("PEREZ_SKY_ON");
			skydome.material.EnableKeyword("PEREZ_SKY_OFF");
		}
		else
		{
			// Set the skydome's shader to use the sky shader.
			skydome.material.EnableKeyword("PEREZ_SKY_ON");
			skydome.material.DisableKeyword("PEREZ_SKY_OFF");
			
			UpdateHighQualitySky();
		}
		
		// Initialize light.
		lightningBoltLight.enabled      = false;
		this.IsLightningActive 			= false;
		
		// Apply user settings.
		ApplySettings();
	}
	
	public void FastForward(DayTime dayTime, SunIsRising callback)
	{
		// Determine where the sun needs to be in the sky.
		switch(dayTime)
		{
		case DayTime.Sunrise:
			this.targetRotation = SUN_RISE;
			break;
		case DayTime.Noon:
			this.targetRotation = SUN_NOON;
			break;
		case DayTime.Sunset:
			this.targetRotation = SUN_SET;
			break;
		case DayTime.Midnight:
			this.targetRotation = SUN_MIDNIGHT;
			break;
		}

		// Start fast-forward effect.
		fastForward = true;
		
		// The amount of rotation (degrees) to use per update.
		fastForwardStep = this.targetRotation - sunRotation;
		
		// The step always goes forward through the day. Example: sun at 300, target SUN_SET 90
		// gives 90 - 300 = -210, plus 360 = 150 degrees; a sun already at the target goes a whole
		// day round.
		if (fastForwardStep <= 0.0f)
		{
			fastForwardStep += 360.0f;
		}
		
		// Turns the remaining angle into degrees per second, so the trip takes fastForwardDuration
		// seconds at any frame rate. Example: 150 / 3 = 50 degrees per second.
		fastForwardStep /= this.fastForwardDuration;
		
		this.animateDay = true; // keeps rotation going
		
		// assigns the function that's going to be called when the sun has reached its destination
		cbSunIsRising = callback;
	}//FastForward
	
	//=========================================================
	//                     UNITY UPDATE FUNCTION
	//=========================================================
	// Advances the turn-of-the-day forward by a few degrees.
	void Update ()
	{
		// Check if the sky needs to update daytime.
		if (animateDay)
		{
			float rotationAmount;
			
			// Increment the sun's rotation based on game state.
			if (fastForward)
			{
				// amount to rotate during this update; Time.deltaTime is time passed since last update.
				rotationAmount = this.fastForwardStep * Time.deltaTime;
			}
			else
			{
				// amount to rotate during this update; Time.deltaTime is time passed since last update.
				rotationAmount = rotationSpeed * Time.deltaTime;
			}
			
			float oldRotation = sunRotation;
			
			// adjust the sun's rotation angle
			sunRotation += rotationAmount;
			
			
			if (!autoSunrise || fastForward)
			{
				if (fastForward)
				{
					// Arrival is detected as a crossing of the target during this frame, before
					// wrapping at 360, so noon (0) is crossed where the sun passes 360. The callback
					// therefore fires once, on the frame the sun passes the target.
					if (((oldRotation < targetRotation) && (sunRotation >= targetRotation)) || (sunRotation >= targetRotation + 360.0f))
					{
						fastForward = false;
						
						// notify callback
						if (cbSunIsRising != null)
						{
							cbSunIsRising();
							// Cleared after the call, so each FastForward notifies at most once.
							cbSunIsRising = null;
						}
					}
				}
				else
				{
					// Without fast-forward or autoSunrise, the day stops once the sun crosses
					// midnight. FastForward sets animateDay again to resume.
					if ((oldRotation < SUN_MIDNIGHT) && (sunRotation >= SUN_MIDNIGHT))
					{
						animateDay = false;
					}
				}
				
			}
			
			
			// On the stopping frame the transform is not updated. The sun stays at the previous
			// frame's rotation, and sunRotation keeps its unwrapped value.
			if (animateDay == true)
			{	
				// set object roation
				if(sunRotation >= 360.0f)
				{
					sunRotation -= 360.0f;
				}
				
				Quaternion	euler = Quaternion.Euler(0, 0, sunRotation);
				
				// rotates the sunlight parent, which sits in the [0,0,0] position
				sunLight.transform.parent.rotation = euler;
			}
			
		}
	
		// The countdown is paused while a strike plays, so strikes never overlap.
		if (!IsLightningActive)
		{
			// If it's time to show lightning, start the animation.
			if (nextLightning > 0.0f)
			{
				// Wait until it's time to try another lightning strike.
				nextLightning -= Time.deltaTime;
			}
			else
			{
				// Only show lightning strikes a percentage of the time.
				float chance = Random.value;
				// Each time the countdown runs out, one roll against lightningFactor decides on a
				// strike. The countdown restarts either way, so lightningFactor acts as a chance
				// from 0 to 1 per interval.
				if (chance <= lightningFactor)
				{
					StartCoroutine(DoLightningBolt());
				}
				
				// Reset counter.
				nextLightning = Random.Range(lightningTimeMin, lightningTimeMax);
			}
		}
			
		if (highQualitySky)
		{
			UpdateHighQualitySky();
		}
		
		ApplySettings();
		
		if (myTransform != null)
		{
			// The dome follows the camera's position but not its rotation, so it stays centred on
			// the viewer.
			Vector3 p = cameraTransform.position;
			
			// Always keep the sky's transform at the camera's position.
		   	myTransform.position = p;
		}
	}
	
	//=========================================================
	//                      PRIVATE FUNCTIONS
	//=========================================================
	void UpdateHighQualitySky()
	{
		// Get a vector pointing directly at the sun source in the sky.
		Vector3 dirToSun = -sunLight.transform.forward;
		
		// thetaS is the sun's angle from straight up and phiS its azimuth in the XZ plane, both in
		// radians.
		float 	thetaS	= Mathf.Acos(dirToSun.y);
		float 	phiS	= Mathf.Atan2(dirToSun.z, dirToSun.x);
		float 	fade	= Mathf.Clamp01(0.5f + 0.5f * dirToSun.y);
		
		// fade runs from 0 with the sun straight down to 1 with it straight up, and squaring
		// biases it toward night. Example: a sun on the horizon gives 0.5, squared 0.25, so with
		// the defaults turbidity = 8 + 0.25 * (4 - 8) = 7.
		fade *= fade;
		
		float turbidity = Mathf.Lerp(nightTurbidity, dayTurbidity, fade);
		
		SetupPerezCoefficients(turbidity, thetaS, phiS);
	}
	
	// Apply user settings.
	void ApplySettings()
	{
		//------------------------------
		// Apply settings to the clouds.
		if (clouds != null)
		{
			clouds.globalSpeed  	= cloudSpeed;
			clouds.density  		= cloudDensity;
			clouds.opacity 			= cloudOpacity;
			clouds.falloff 			= cloudsFalloff;
			clouds.brightness 		= cloudBrightness;
			
			if (lightningBoltLight != null)
			{
				// Adjust settings for lightning strikes.
				if (this.IsLightningActive)
				{
					// Get direction of the lightning strikes (stored in Y rotation).
					Vector4 boltDirection = lightningBoltLight.transform.forward;
					// The clouds get the bolt's direction in xyz and its current intensity in w,
					// so they follow the coroutine's flicker each frame.
					boltDirection.w = lightningBoltLight.intensity;
					clouds.lightning = boltDirection;
				}
				else
				{
					clouds.lightning = Vector4.zero;
				}
			}
		}
		
		
		//----------------------------------
		// Apply settings to the skydome.
		if (skydome != null)
		{
			// Get a reference to the skydome's material.
			Material mat = skydome.sharedMaterial;
			
			mat.SetFloat("_FallOff", skydomeFalloff);
			
			if (highQualitySky)
			{
				//===============================
				// Apply settings for Perez sky.
				Vector4 v0 = new Vector4(perez_Y[0], perez_Y[1], perez_Y[2], perez_Y[3]);
				Vector4 v1 = new Vector4(perez_x[0], perez_x[1], perez_x[2], perez_x[3]);
				Vector4 v2 = new Vector4(perez_y[0], perez_y[1], perez_y[2], perez_y[3]);
				// A Vector4 holds only four values, so the fifth coefficient of each set is packed
				// into one extra vector in x, y, Y order.
				Vector4 v3 = new Vector4(perez_x[4], perez_y[4], perez_Y[4], 0);
				
				mat.SetVector("_perez_Y",	v0);
				mat.SetVector("_perez_x",	v1);
				mat.SetVector("_perez_y",	v2);
				mat.SetVector("_perez_Yxy",	v3);
				mat.SetVector("_angles", 	angles);
				mat.SetVector("_zenith", 	zenith);
			}
			else
			{
				//==========================================
				// Apply settings for sky color look-up table.
				mat.SetTexture("_SkyColor", skyColorLookup);
			}
			
			if (sunLight != null)
			{
				Vector4 sunDirection = -sunLight.transform.forward;
				
				// Example: sunIntensity 0.85 gives 0.25 + 1.0625 = 1.3125, which is clamped to 1.
				// Any value of 0.6 or more reaches 1, and zero or negative also sends 1.
				if (sunIntensity > 0)
					sunDirection.w = Mathf.Clamp01(0.25f + 1.25f * sunIntensity);
				else
					sunDirection.w = 1;

				mat.SetVector("_SunLight", sunDirection);
			}
		}
		
		//--------------------------------
		// Apply settings to the sunlight.
		if (sunLight != null)
		{
			float sunY		= -sunLight.transform.forward.y;
			// The sun light fades near the horizon. It is full at sunY 0.5 (30 degrees up) and
			// above, half at 0.25, and off at or below the horizon.
			float fade		= Mathf.Clamp01(2*sunY);
			
			sunLight.intensity 		= sunIntensity * fade;
			sunLight.shadowStrength = shadowIntensity * fade;
		}
		
		//-----------------------------------------
		// Apply settings for the global fog level.
		RenderSettings.fog 			= true;
		RenderSettings.fogMode 		= FogMode.ExponentialSquared;
		RenderSettings.fogDensity 	= fogDensity;
	}

	void GenerateSunColors()
	{
		SetupPerezCoefficients(dayTurbidity, 1, 1);
	}
	
	// Initialize all variables used for generating sky colors.
	void SetupPerezCoefficients(float turb, float thetaS, float phiS)
	{
		// Cleared here and set by PerezFunction. GenerateSkyColorLUT calls this per pixel, so a
		// failure blacks out only that pixel.
		perezFailed = false;
		
		// Pre-calculate turbidity-based stuff
		float 	thetaS_2	= thetaS*thetaS;
		float 	thetaS_3	= thetaS_2*thetaS;
		float 	t 			= turb;
		float 	t2 			= t*t;
		float 	chi 		= (4/9.0f - t / 120) * (Mathf.PI - 2 * thetaS);
		
		float 	zenithY 	= (4.0453f * t - 4.9710f) * Mathf.Tan(chi) - 0.2155f * t + 2.4912f;
		
		zenithY = zenithY * 1000;
		
		float 	Zx 			= (0.00165f*thetaS_3 - 0.00375f*thetaS_2 + 0.00209f*thetaS)*t2 
								+ ( -0.02903f*thetaS_3 + 0.06377f*thetaS_2 - 0.03202f*thetaS + 0.00394f)*t
								+ ( 0.11693f*thetaS_3 - 0.21196f*thetaS_2 + 0.06052f*thetaS + 0.25886f);
		
		float 	Zy 			= (0.00275f*thetaS_3 - 0.0061f*thetaS_2 + 0.00317f*thetaS)*t2
								+ ( -0.04214f*thetaS_3 + 0.0897f*thetaS_2 - 0.04153f*thetaS + 0.00516f)*t
								+ ( 0.15346f*thetaS_3 - 0.26756f*thetaS_2 + 0.0667f*thetaS + 0.26688f);
		
		perez_Y[0] =  0.17872f*t - 1.46303f;
		perez_Y[1] = -0.35540f*t + 0.42749f;
		perez_Y[2] = -0.02266f*t + 5.32505f;
		perez_Y[3] =  0.12064f*t - 2.57705f;
		perez_Y[4] = -0.06696f*t + 0.37027f;

		perez_x[0] = -0.01925f*t - 0.25922f;
		perez_x[1] = -0.06651f*t + 0.00081f;
		perez_x[2] = -0.00041f*t + 0.21247f;
		perez_x[3] = -0.06409f*t - 0.89887f;
		perez_x[4] = -0.00325f*t + 0.04517f;

		perez_y[0] = -0.01669f*t - 0.26078f;
		perez_y[1] = -0.09495f*t + 0.00921f;
		perez_y[2] = -0.00792f*t + 0.21023f;
		perez_y[3] = -0.04405f*t - 1.65369f;
		perez_y[4] = -0.01092f*t + 0.05291f;

		//float : Theta, Phi (of the sun), lvx (cos^2 Theta), PAD
		float cosThetaS	= Mathf.Cos(thetaS);
		angles		= new Vector4(thetaS, phiS, cosThetaS * cosThetaS, 0.0f);
		zenith		= new Vector4(Zx, Zy, zenithY, 0);
	}
	
	void GenerateSkyColorLUT()
	{
		Color[] lut = skyColorLookup.GetPixels();
		
		// The upper hemisphere of the skydome only
		Vector2 divisor = new Vector2(1.0f / (skyColorLookup.width-1), 1.0f / (skyColorLookup.height-1));
		
		int cnt = 0;
		for (int y = 0; y < skyColorLookup.height; ++y)
		{
			// Dividing by size - 1 makes the last row and column land exactly on 1. Example: with
			// 128, row 127 gives w = 1 and gamma = pi.
			float	w = divisor.y * y;
			
			for (int x = 0; x < skyColorLookup.width; ++x)
			{
				SetupPerezCoefficients(dayTurbidity, 1, 1);
				
				float	u 		= divisor.x*x;
				// Columns map theta from 0 to pi/2, and rows map gamma from 0 to pi.
				float	theta	= u*0.5f*Mathf.PI;
				float	gamma 	= w * Mathf.PI;
				
				float	Yx = PerezFunction(perez_x,	theta, gamma, angles.x, zenith.x);
				float	Yy = PerezFunction(perez_y,	theta, gamma, angles.x, zenith.y);
				float	YY = PerezFunction(perez_Y,	theta, gamma, angles.x, zenith.z);
				
				// Converts xyY to XYZ: X = x / y * Y and Z = (1 - x - y) / y * Y.
				float	fx = Yx / Yy * YY;
				float	fy = (1 - Yx - Yy) / Yy * YY;
				
				Color c = Color.black;
				if (!perezFailed)
				{
					// The matrix maps XYZ to linear RGB. 1 - exp(-k * v) compresses any positive
					// value into [0, 1), and the clamp removes negative results.
					c.r	= Mathf.Clamp01(1 - Mathf.Exp(-0.00006f * (3.240479f*fx - 1.53715f*YY -0.498535f*fy)));
					c.g	= Mathf.Clamp01(1 - Mathf.Exp(-0.00006f * (-0.969256f*fx + 1.875992f*YY + 0.041556f*fy)));
					c.b	= Mathf.Clamp01(1 - Mathf.Exp(-0.00006f * (0.055648f*fx + 0.204043f*YY + 1.057311f*fy)));
				}
				
				// GetPixels returns rows from y = 0 with x varying fastest, and this loop order
				// matches.
				lut[cnt] = c;
				++cnt;
			}
		}
		
		skyColorLookup.SetPixels(lut);
		skyColorLookup.Apply();
	}
	
	// This function may not be 100% correct but it attempts to take into account the height of the sun and the positon of the sky vertex
	// When the angle between them becomes larger, the distance will be large as well, since up vector and sun aren't facing the same direction.
	float AngleBetween(float thetav, float phiv, float theta, float phi)
	{
		float	dist 		= Mathf.Sin(thetav) * Mathf.Sin(theta) * Mathf.Cos(phi - phiv) + Mathf.Cos(thetav) * Mathf.Cos(theta);
		
		// Rounding can push the cosine slightly outside [-1, 1], where Acos would return NaN.
		if (dist > 1.0f)
			return 0.0f;
		if (dist < -1.0f)
			return Mathf.PI;
				
		return Mathf.Acos(dist);
	}
	
	// The actual perez function
	float PerezFunction(float[] coeff, float theta, float gamma, float thetaS, float lvz)  
	{
	   float	A = coeff[0];
	   float	B = coeff[1];
	   float	C = coeff[2];
	   float	D = coeff[3];
	   float	E = coeff[4];
	
	   // This is the reference term used to normalise the result. At a view angle of 0, B / cos(0)
	   // is just B.
	   float	lvs = (1 + A*Mathf.Exp(B)) * (1 + C*Mathf.Exp(D*thetaS) + E*Mathf.Cos(thetaS)*Mathf.Cos(thetaS));
	   // As theta nears pi/2, cos(theta) nears 0 and the exponent grows without bound.
	   float	lv = (1 + A*Mathf.Exp(B/Mathf.Cos(theta))) * (1 + C*Mathf.Exp(D*gamma) + E*Mathf.Cos(gamma) * Mathf.Cos(gamma));
	   float	result = lvz * lv / lvs;
	   
	   // this is to avoid keywords such as NAN since it is not supported on all platforms
	   if(float.IsNaN(result) || float.IsInfinity(result))
	   {
			// The result is still returned, and callers check perezFailed.
			perezFailed	= true;
	   }
	   
	   return result;
	}
	
	// This function provides a simple lightning effect around the skydome.
	IEnumerator DoLightningBolt()
	{
		// Indicate that a strike is starting.
		IsLightningActive = true;
		
		// Start the sound for the strike, if one is set.
		if ((base.audio != null) && (lightningSounds != null) && (lightningSounds.Length > 0))
		{
			AudioClip ac = lightningSounds[Random.Range(0, lightningSounds.Length)];
			// Plays at the dome's position, which follows the camera, at the "VolumeFX" preference
			// (default 1).
			AudioSource.PlayClipAtPoint(ac, myTransform.position, PlayerPrefs.GetFloat("VolumeFX", 1.0f));
		}
		
		// Randomize a direction for the bolt to travel.
		float rotX = Random.Range(15, 60);
		// Integer arguments select Unity's integer Random.Range, whose upper bound is exclusive,
		// so angles are whole degrees from 15 to 59 and from -180 to 179.
		float rotY = Random.Range(-180, 180);
		lightningBoltLight.transform.rotation = Quaternion.Euler(rotX, rotY, 0);
		
		// The light's configured intensity is the peak. It is restored at the end so every strike
		// starts from the same value.
		float peakIntensity = lightningBoltLight.intensity;
		float intensity = 0.0f;
		lightningBoltLight.intensity = intensity;
		lightningBoltLight.enabled = true;
			
		// Increase the light to simulate turning on.
		float speed = peakIntensity/LIGHTNING_RISE_DURATION;
		// The climb takes about 0.2 seconds. The shown intensity is randomised each frame for
		// flicker, while the tracked value rises steadily. A peak of 0 or less skips both loops.
		while (intensity < peakIntensity)
		{
			intensity += speed * Time.deltaTime;
			
			// Don't allow looping too far.
			intensity = Mathf.Min(intensity, peakIntensity);
			
			// Add a little variation to the light intensity.
			lightningBoltLight.intensity = intensity * Random.value;
			
			// Wait until next frame.
			yield return null;
		}
		
		// Set the light to full brightness (after slight variation from above).
		lightningBoltLight.intensity = peakIntensity;
		
		// Decrease the light to simulate turning off.
		speed = intensity/LIGHTNING_DECAY_DURATION;
		// intensity equals peakIntensity here, so the decay takes about 1.2 seconds.
		while (intensity > 0.0f)
		{
			intensity -= speed * Time.deltaTime;
			
			// Don't go beyond zero.
			intensity = Mathf.Max(intensity, 0.0f);
			
			// Allow light intensity to simmer down.
			lightningBoltLight.intensity = intensity;
			
			// Wait until next frame.
			yield return null;
		}
		lightningBoltLight.enabled = false;
		lightningBoltLight.intensity = peakIntensity;
		
		// Indicate that strike is done.
		IsLightningActive = false;
	}
	
	// Callback delegate variable called when the sun is risen and alpha fade has begun
	public delegate void SunIsRising();
}
