/*
 * Animates the cloud material on this object's renderer. Each frame the four per-layer speed
 * pairs, scaled by globalSpeed and the frame time, are added into two running offset vectors.
 * Those offsets are then written to the shader along with the density, opacity, falloff,
 * brightness and lightning values. Start must run before Update, because it caches the material
 * instance that Update writes to.
 */
using UnityEngine;

public class Clouds : MonoBehaviour
{
	Material material;

	public Vector2[] octaveSpeed = new Vector2[4];
	[HideInInspector]
	public float globalSpeed = 0.001f;
	[HideInInspector]
	public float density = 0.33f;
	[HideInInspector]
	public float opacity = 0.5f;
	[HideInInspector]
	public float falloff = 10.0f;
	[HideInInspector]
	public float brightness = 1.0f;
	[HideInInspector]
	public Vector4 lightning = Vector4.zero;

	/// <summary>
	/// Layers 1 and 2 share this vector as xy and zw, and layers 3 and 4 share octave34; the sums
	/// keep growing and never wrap.
	/// </summary>
	Vector4 octave12;
	Vector4 octave34;
	
	void Start()
	{
		material = renderer.material;
	}

	void Update()
	{
		octave12.x += globalSpeed * octaveSpeed[0].x * Time.deltaTime;
		octave12.y += globalSpeed * octaveSpeed[0].y * Time.deltaTime;
		octave12.z += globalSpeed * octaveSpeed[1].x * Time.deltaTime;
		octave12.w += globalSpeed * octaveSpeed[1].y * Time.deltaTime;

		octave34.x += globalSpeed * octaveSpeed[2].x * Time.deltaTime;
		octave34.y += globalSpeed * octaveSpeed[2].y * Time.deltaTime;
		octave34.z += globalSpeed * octaveSpeed[3].x * Time.deltaTime;
		octave34.w += globalSpeed * octaveSpeed[3].y * Time.deltaTime;

		material.SetVector("_Octave12", octave12);
		material.SetVector("_Octave34", octave34);
		material.SetFloat("_Density", density);
		material.SetFloat("_Opacity", opacity);
		material.SetFloat("_FallOff", falloff);
		material.SetFloat("_Brightness", brightness);
		material.SetVector("_Lightning", lightning);
	}
}
