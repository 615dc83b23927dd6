/*
 * Shows a draggable frames-per-second readout. Update adds up timeScale/deltaTime for every frame.
 * The FPS coroutine turns that sum into an average every frequency seconds, formats it with
 * nbDecimal places (clamped to 0–10) and picks the colour. OnGUI then draws the text in window 0.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Utilities/HUDFPS")]
public class HUDFPS : MonoBehaviour
{
	// default settings
	float accum = 0.0f;
	int frames = 0;
	GUIStyle style;
	
	// editor settings
	public Rect startRect = new Rect(8, 8, 64, 32);
	public bool updateColor = true;
	public bool allowDrag = true;
	public float frequency = 0.5f;
	public int nbDecimal = 1;
	
	Color color = Color.white;
	string sFPS = string.Empty;
	
	void Awake()
	{
		// The component starts disabled, so Start, Update and OnGUI run only after something
		// enables it.
		enabled = false;
	}
	
	void Start()
	{
		StartCoroutine(FPS());
	}
	
	void Update()
	{
		// At timeScale 1, a 0.02 s frame adds 50. At timeScale 0 the frame adds nothing.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
	}
	
	IEnumerator FPS()
	{
		while (true)
		{
			// The first pass runs in Start, before any frame was counted: the text waits for the next.
			if (frames > 0)
			{
				float fps = accum / frames;
				sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));
				// 29 fps and above shows green, above 19 up to 29 shows yellow, and 19 or below
				// shows red.
				color = (fps >= 29) ? Color.green : ((fps > 19) ? Color.yellow : Color.red);
			}
	
			accum = 0.0f;
			frames = 0;
			
			yield return new WaitForSeconds(frequency);
		}
	}
	
	void OnGUI()
	{
		if (style == null) 
		{
			style = new GUIStyle(GUI.skin.label);
			style.normal.textColor = Color.white;
			style.alignment = TextAnchor.MiddleCenter;
		}
		
		GUI.color = updateColor ? color : Color.white;
		// GUI.Window returns the dragged rectangle, so storing it keeps the window where the user
		// left it.
		startRect = GUI.Window(0, startRect, DoMyWindow, "");
	}
	
	void DoMyWindow(int windowID) 
	{
		GUI.Label(new Rect(0, 0, startRect.width, startRect.height), sFPS + " fps", style);
		if (allowDrag)
			GUI.DragWindow(new Rect(0, 0, Screen.width, Screen.height));
	}
}
