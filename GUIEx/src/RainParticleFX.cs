/*
 * Spawns rain splash particles on the ground around the depth map's origin. Start fills every
 * particle slot and zeroes its lifetime, so all slots start free. Each Update uses the first
 * Intensity share of the slots and counts down live lifetimes. It then respawns free slots at
 * random points in a disc, dropping points outside the camera frustum or without depth, and
 * lifting the rest onto the surface read from the depth map. Particle data is written back only in
 * frames where a splash spawned.
 */
using System;
using UnityEngine;
using RainFXHelper;

public class RainParticleFX : MonoBehaviour
{
	public bool cullByCameraFrustrum;
	public ParticleSystem rainParticleSystem;
	public float heightAdjust = 0.01f;

	public Camera MainCamera { private get; set; }
	public DepthMapGenerator DepthMapGenerator { private get; set; }
	public float Intensity { private get; set; }
	/// <summary>
	/// rcpMaxRangeSq is 1 / (2 * range)^2, matching the disc radius of 2 * range used when
	/// spawning; a range of 10 gives 1/400.
	/// </summary>
	public float MaxRange { set { maxRange = value; rcpMaxRangeSq = 1.0f / (4.0f * maxRange * maxRange); } }
	public float MinLife { private get; set; }
	public float MaxLife { private get; set; }
	public float MinSize { private get; set; }
	public float MaxSize { private get; set; }

	private float maxRange;
	private float rcpMaxRangeSq;
	private Plane[] cameraFrustrum;
	private ParticleSystemRenderer particleRenderer;
	private ParticleSystem.Particle[] particles;

	void Start()
	{		
		// initialize the rain particle system
		particles = new ParticleSystem.Particle[rainParticleSystem.maxParticles];

		particleRenderer = rainParticleSystem.renderer as ParticleSystemRenderer;

		if (null != particleRenderer)
		{
			particleRenderer.mesh.bounds = new Bounds(Vector3.zero, 100.0f * Vector3.one);
		}

		rainParticleSystem.Emit(particles.Length);
		rainParticleSystem.GetParticles(particles);

		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].lifetime = 0.0f;
		}

		cameraFrustrum = new Plane[6];
	}

	void Update()
	{
		if (null != MainCamera)
		{
			// Cull splashes to the camera frustrum
			RainFXHelper.Tools.GetFrustrumFromCamera(MainCamera, cameraFrustrum);
		}

		// For example, Intensity 0.5 over 1000 slots keeps 500 of them in play.
		int maxParticles = Mathf.RoundToInt(Intensity * particles.Length);

		if (UpdateRainDrops(maxParticles) > 0)
		{
			rainParticleSystem.SetParticles(particles, maxParticles);
		}
	}

	private int UpdateRainDrops(int maxParticles)
	{
		// Integer Random.Range excludes the upper bound, so with 300 active slots at most 99
		// splashes spawn per frame.
		int numParticlesToEmit = UnityEngine.Random.Range(0, maxParticles / 3);
		int particlesEmitted = 0;

		Vector3 dropCenter;
		Color32 color = new Color32(255, 255, 255, 255);

		for (int i = 0; i < maxParticles; i++)
		{
			// Update the particle life time
			if (particles[i].lifetime > 0.0f)
			{
				particles[i].lifetime -= Time.deltaTime;
			}
			else if (numParticlesToEmit > 0)
			{
				Vector3 center = (null != DepthMapGenerator) ? DepthMapGenerator.Origin : transform.position;
				// The disc lies on y = 0; AdjustPosition then replaces the height with one from
				// the depth map.
				center.y = 0.0f;

				// generate a random direction at disc plane
				Vector2 randCircle = UnityEngine.Random.insideUnitCircle * 2.0f * maxRange;
				Vector3 randPoint = new Vector3(randCircle.x, 0.0f, randCircle.y);

				// set position below camera
				randPoint += center;

				// cull splashes to be inside the camera frustrum
				if (cullByCameraFrustrum && null != MainCamera && !RainFXHelper.Tools.IsInside(randPoint, cameraFrustrum))
				{
					// A rejected point leaves the slot free and does not use up the spawn count,
					// so the next free slot tries again.
					continue;
				}

				// cull the splashes to the terrain depth
				if (null != DepthMapGenerator && !DepthMapGenerator.AdjustPosition(ref randPoint))
				{
					continue;
				}

				// engage particle
				randPoint.y += heightAdjust;

				particles[i].position = randPoint;
				particles[i].lifetime = UnityEngine.Random.Range(MinLife, MaxLife);
				particles[i].size = UnityEngine.Random.Range(MinSize, MaxSize) * Intensity;

				dropCenter = randPoint - center;
				// Alpha fades with squared distance from the centre: with range 10, a splash 10
				// units out gets 1 - 100/400 = 0.75, which is alpha 191.
				color.a = (byte)Mathf.RoundToInt(Mathf.Clamp01(1.0f - (dropCenter.sqrMagnitude * rcpMaxRangeSq)) * 255.0f);
				particles[i].color = color;

				numParticlesToEmit--;
				particlesEmitted++;
			}
		}

		return particlesEmitted;
	}
}
