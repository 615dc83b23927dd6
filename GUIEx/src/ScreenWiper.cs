/*
 * Swings a wiper back and forth about its local x axis between minRotation and maxRotation at
 * speed degrees per second, reversing once a limit is passed. It also tells the glass material
 * using the Custom/RainDrops shader where the wiper is.
 */
using UnityEngine;

public class ScreenWiper : MonoBehaviour
{
	public Transform wiper;
	public Renderer screen;
	public float minRotation;
	public float maxRotation;
	public float speed;

	private float direction;
	private Vector3 currRotation;
	private Material glassMaterial;

	void Start()
	{
		currRotation = wiper.transform.localEulerAngles;
		direction = 1.0f;

		for (int i = 0; i < screen.materials.Length; i ++)
		{
			if (screen.materials[i].shader.name == "Custom/RainDrops")
			{
				glassMaterial = screen.materials[i];
			}
		}
	}

	void Update()
	{
		currRotation.x += direction * speed * Time.deltaTime;

		if (direction > 0.0f && currRotation.x > maxRotation)
		{
			direction = -direction;
		}
		else if (direction < 0.0f && currRotation.x < minRotation)
		{
			direction = -direction;
		}

		wiper.localEulerAngles = currRotation;

		Vector4 wipePos = Vector4.zero;
		// Normalised sweep position: min -30, max 30 and x 0 give 0.5. y and z are 0 and 1 on the
		// way up, and 1 and -1 on the way back.
		wipePos.x = (currRotation.x - minRotation) / (maxRotation - minRotation);

		if (direction > 0.0f)
		{
			wipePos.y = 0.0f;
			wipePos.z = 1.0f;
		}
		else
		{
			wipePos.y = 1.0f;
			wipePos.z = -1.0f;
		}

		glassMaterial.SetVector("_WiperPos", wipePos);
	}
}
