/*
 * Plays a start clip and fades in a looping clip while a joint-driven component is active, then
 * plays an end clip and fades the loop out when it stops. Awake disables the component when there
 * is no ConfigurableJoint on the same object. Otherwise it adds two AudioSources at the "VolumeFX"
 * player preference volume: one for the start and end clips, one for the loop. SetActive acts only
 * on a change of state and restarts the fade timer, which Update then advances.
 */
using UnityEngine;

public class ComponentSound : MonoBehaviour 
{
	public AudioClip start, loop, end;
	public float minDistance = 5f, maxDistance = 50f;
	public float fadeIn = 1f, fadeOut = 0.5f;

	private ConfigurableJoint joint = null;
	private AudioSource[] source = null;

	private float volume;
	private bool isActive;

	private float fadeTime;
	private float fadeDuration;

	private void Awake()
	{
		joint = GetComponent<ConfigurableJoint>();
		if (null == joint)
		{
			enabled = false;
			return;
		}

		volume = PlayerPrefs.GetFloat("VolumeFX", 1f);
		source = new AudioSource[2];

		source[0] = gameObject.AddComponent<AudioSource>();
		source[0].clip = start;
		source[0].loop = false;
		source[0].minDistance = minDistance;
		source[0].maxDistance = maxDistance;
		source[0].volume = volume;
		source[0].Stop();

		source[1] = gameObject.AddComponent<AudioSource>();
		source[1].clip = loop;
		source[1].loop = true;
		source[1].minDistance = minDistance;
		source[1].maxDistance = maxDistance;
		source[1].volume = volume;
		source[1].Stop();

		isActive = false;
	}

	public void SetActive(bool active)
	{
		if (isActive == active) return;
		isActive = active;

		if (isActive)
		{
			source[0].clip = start;
			source[0].Play();
			source[1].volume = 0f;
			source[1].Play();
			fadeTime = 0f;
			// The fade lasts the start clip's length scaled by fadeIn, e.g. a 2 s clip with fadeIn
			// 1 fades over 2 s.
			fadeDuration = start.length * fadeIn;
		}
		else
		{
			source[0].clip = end;
			source[0].Play();
			fadeTime = 0f;
			fadeDuration = end.length * fadeOut;
		}
	}

	private void Update()
	{
		if (isActive && (source[1].volume < volume))
		{
			fadeTime += Time.deltaTime;
			// The ramp is capped at the preference volume, so with volume 0.5 and a 2 s fade the
			// loop is at full level after 1 s.
			source[1].volume = Mathf.Min(volume, fadeTime / fadeDuration);
			if (fadeTime >= fadeDuration) source[0].Stop();
		}

		if (!isActive && source[1].isPlaying)
		{
			fadeTime += Time.deltaTime;
			// Counts down from the preference volume, e.g. volume 0.8 halfway through gives 0.3.
			source[1].volume = volume - Mathf.Min(volume, fadeTime / fadeDuration);
			if (fadeTime >= fadeDuration) source[1].Stop();
		}
	}
}
