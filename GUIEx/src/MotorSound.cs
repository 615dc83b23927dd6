/*
 * Plays a vehicle's engine sound while the vehicle is controlled, fading it in and out and setting
 * its pitch from speed. Awake turns the component off when there is no vehicle component or no
 * engine clip. Update starts a fade coroutine when control and playback disagree, and does nothing
 * at all while a fade runs.
 */
using UnityEngine;
using System.Collections;

public class MotorSound : MonoBehaviour {
    public float minPitch = 0.8f;
    public float maxPitch = 1.4f;
    public float fadeDuration = 0.7f;
    public AudioSource engineSound;
    private float volume;
    private WheelVehicleControl vehicle;
    private float pitchRange;
    private float fadeSpeed;
    private bool isFading;

    void Awake() {
        vehicle = GetComponent<WheelVehicleControl>();

        // Cancel this script if vehicle not found
        if (null == vehicle) { enabled = false; return; }
        if (null == engineSound || null == engineSound.clip) { enabled = false; return; }
        
        volume = PlayerPrefs.GetFloat("VolumeFX", 1f);
        engineSound.volume = 0f;
        engineSound.Stop();
        pitchRange = maxPitch - minPitch;
        // Volume units per second, so fading to a full volume of 1 takes fadeDuration, 0.7 s.
        fadeSpeed = 1f / fadeDuration;
        isFading = false;
    }

	void Update () {
	    if (isFading)
	        return;
	    
	    float relativeSpeed = Mathf.Abs(vehicle.RelativeSpeed);
	    // Pitch rises linearly from minPitch at rest: a relative speed of 0.5 gives 0.8 + 0.5 ×
	    // 0.6 = 1.1 with the defaults.
	    float pitch = minPitch + relativeSpeed * pitchRange;
	    engineSound.pitch = pitch;
	    if (vehicle.IsControlled && !engineSound.isPlaying) {
	        StartCoroutine(FadeIn());
	    }
	    else if (!vehicle.IsControlled && engineSound.isPlaying) {
	        StartCoroutine(FadeOut());
	    }
	}

    IEnumerator FadeIn() {
        isFading = true;
        engineSound.volume = 0f;
        engineSound.Play();
        while (engineSound.volume < volume) {
            engineSound.volume += fadeSpeed * Time.deltaTime;
            engineSound.volume = Mathf.Min(engineSound.volume, volume);
            yield return null;
        }
        isFading = false;
    }

    IEnumerator FadeOut() {
        isFading = true;
        while (engineSound.volume > 0f) {
            engineSound.volume -= fadeSpeed * Time.deltaTime;
            engineSound.volume = Mathf.Max(engineSound.volume, 0f);
            yield return null;
        }
        engineSound.Stop();
        engineSound.volume = 0f;
        isFading = false;
    }
}
