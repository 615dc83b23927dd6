/*
 * Plots how far the object has moved from its starting position as a scrolling graph in a texture.
 * Each frame the offset on x, y and z is scaled and mapped to a row, and one red, one green and
 * one blue pixel are written into the current column. Start creates the texture, Update fills it,
 * and OnGUI draws it at the top-left of the screen. The column index wraps, so older columns are
 * written over.
 */
using UnityEngine;

public class DataTracker : MonoBehaviour
{
	public int numSamples = 512;
	public int resolution = 256;
	public float yScale = 10.0f;
	
	
	private Transform myTransform;
	private Vector3 offset;
	private float rcpResolution;
	
	private Texture2D texture;
	private int sampleIndex;
	
	// Use this for initialization
	void Start ()
	{
		texture = new Texture2D(numSamples, resolution, TextureFormat.RGBA32, false);
		texture.hideFlags = HideFlags.HideAndDontSave;
		
		// Scales offsets so that plus or minus resolution/yScale units cover the full height. With
		// the defaults, 256/10 gives ±25.6 units.
		rcpResolution = yScale / resolution;
		
		sampleIndex = 0;
	}
	
	void OnDestroy ()
	{
		// The texture is hidden and never saved, so only this releases it.
		if (null != texture)
			Destroy(texture);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The first Update only records the start position as the zero point. Sampling begins on
		// the next frame.
		if (null == myTransform)
		{
			myTransform = GetComponent<Transform>();
			offset = myTransform.position;
		}
		else
		{
			Vector3 pos = myTransform.position - offset;
			pos *= rcpResolution;
			pos *= 0.5f;
			// Maps an offset of 0 to the middle row. With the defaults, an offset of 25.6 gives
			// 25.6×10/256×0.5+0.5 = 1.0, which is row 256, clamped to 255.
			pos += Vector3.one * 0.5f;
			
			int posX = Mathf.Clamp(Mathf.FloorToInt(pos.x * resolution), 0, resolution -1);
			int posY = Mathf.Clamp(Mathf.FloorToInt(pos.y * resolution), 0, resolution -1);
			int posZ = Mathf.Clamp(Mathf.FloorToInt(pos.z * resolution), 0, resolution -1);
			
			texture.SetPixel(sampleIndex, posX, Color.red);
			texture.SetPixel(sampleIndex, posY, Color.green);
			texture.SetPixel(sampleIndex, posZ, Color.blue);
			
			texture.Apply();
			
			if (++sampleIndex == numSamples)
				sampleIndex = 0;
		}
	}
	
	void OnGUI()
	{
		Rect rect = new Rect(0, 0, texture.width, texture.height);
		GUI.DrawTexture (rect, texture, ScaleMode.ScaleToFit, false);
	}
	
}
