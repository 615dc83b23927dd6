/*
 * Plays the clip named animPrefix plus "_idle" at full weight and normal speed on Start, and again
 * whenever the component is re-enabled.
 */
using UnityEngine;

public class Driver : MonoBehaviour {
	public string animPrefix;

	private const float STEERING_DEAD_ZONE = 0.1f;
	private string idle;
	private WheelVehicleControl vehicleControl;

	// Use this for initialization
	void Start () {
		this.vehicleControl = ToolFunctions.GetComponentInParent<WheelVehicleControl>(transform);
		this.idle = this.animPrefix + "_idle";
		this.animation.Play(this.idle);
		this.animation[this.idle].weight = 1.0f;
		this.animation[this.idle].speed = 1.0f;
	}

	void OnEnable() {
		// idle is null until Start runs, so the first enable, which precedes Start, skips
		// playback.
		if (this.idle != null) {
			this.animation.Play(this.idle);
			this.animation[this.idle].weight = 1.0f;
			this.animation[this.idle].speed = 1.0f;
		}
	}

	// Update is called once per frame
	void Update () {
	}
}
