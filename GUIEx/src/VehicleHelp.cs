/*
 * Shows a cycle of help pictures for a controlled vehicle. F1 steps through them, and stepping
 * past the last picture hides help again. Update resets to hidden whenever the vehicle is disabled
 * or not controlled. DrawHelpScreen draws the current picture centred on screen, with a close
 * button that hides it, as Escape also does.
 */
using UnityEngine;

public class VehicleHelp : MonoBehaviour
{
	private VehicleControl vehicle;
	
	public Texture2D[] helpPictures;
	/// <summary>
	/// -1 means no help is shown; any other value is an index into helpPictures.
	/// </summary>
	private int currentHelp = -1;
	
	private Rect rect;
	private GUIContent content;
	
	private static GUIStyle _styleBtnClose;

	private void Awake()
	{
		this.vehicle = GetComponent<VehicleControl>();
		if (null == this.vehicle)
			enabled = false;
		
		this.currentHelp = -1;
	}
	
	void Update()
	{
		if ( this.vehicle.enabled == false ||
		     this.vehicle.IsControlled == false)
		{
			this.currentHelp = -1;
         	return;
		}
		
		if (Input.GetKeyUp(KeyCode.F1))
		{
			ToggleHelp ();
			this.content = null;
		}
	}
	
	public void ToggleHelp ()
	{
		// The index steps from -1 through each picture and then wraps. For example, with three
		// pictures it goes -1, 0, 1, 2, then back to -1.
		if (++this.currentHelp == this.helpPictures.Length)
			this.currentHelp = -1;
		
		this.content = null;
	}
	
	public void DrawHelpScreen()
	{
		if (HUDHelper.DisableHUD)
			return;
		
		if (false == this.vehicle.IsControlled)
			return;

		if (-1 == this.currentHelp)
			return;
		
		if (_styleBtnClose == null) {
            _styleBtnClose = GUI.skin.GetStyle("_btn_close");
        }
		
		Texture2D helpPicture = this.helpPictures [this.currentHelp];
		
		// Content is nulled whenever the picture changes, so the size and centring are recomputed
		// for the new picture.
		if (null == content)
		{
			this.content = new GUIContent (helpPicture);
			Vector2 contentSize = GUI.skin.box.CalcSize (this.content);
			
			this.rect = new Rect (0, 0, contentSize.x, contentSize.y);
			this.rect.x = 0.5f * (Screen.width - this.rect.width);
			this.rect.y = 0.5f * (Screen.height - this.rect.height);
		}
		
		GUI.Box (this.rect, this.content);
		
		Rect rectButton = new Rect (0, 0, _styleBtnClose.fixedWidth, _styleBtnClose.fixedHeight);
		rectButton.x = this.rect.xMax - rectButton.width;
		rectButton.y = this.rect.y;
        var clicked = GUI.Button(rectButton, GUIContent.none, _styleBtnClose);

        if (clicked || Input.GetKeyUp(KeyCode.Escape))
		{
			UISound.Play ("Click");
             this.currentHelp = -1;
             this.content = null;
		}
	}
}
