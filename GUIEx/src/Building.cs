/*
 * Base behaviour for a clickable world building that appears both as a rollout entry and as an
 * on-screen button. The rollout members forward to the shared description, which Awake links back
 * to this building before the subclass's OnAwake runs. On each GUI pass, DrawGUI either draws the
 * open window, dropping it once Draw returns false, or draws the button at the building's
 * projected screen position. Clicking the button, or calling OpenWindow with this building as
 * context, asks the subclass's OnClick for the window to show.
 */
using UnityEngine;
using GUIEx;

public abstract class Building : MonoBehaviour, IRolloutElement
{
	public BuildingDescription description;
	
	private GUIContent content = null;
	private Vector2 size;
	private GUIStyle styleButton;
	
	private BaseWindow window = null;
	
	public bool isActive = true;

	#region IRolloutElement implementation
	Vector2 IRolloutElement.CalcSize ()
	{
		return this.description.CalcSize();
	}
	
	void IRolloutElement.Draw (bool enabled, IGameInterface gameInterface, float width, float height)
	{
		this.description.Draw(enabled, gameInterface, width, height);
	}
	
	bool IRolloutElement.IsDirty {
		get {
			return this.description.IsDirty;
		}
	}
	
	bool IRolloutElement.IsValid {
		get {
			// The rollout counts this entry as valid only while the component is active and the
			// subclass reports itself enabled.
			return this.isActive && this.IsEnabled;
		}
	}
	#endregion

	private void Awake()
	{
		this.description.Building = this;
		this.window = null;
		
		this.OnAwake();
		this.description.Invalidate();
	}
	
	protected abstract void OnAwake();
	
	protected virtual bool IsButtonVisible {
		get { return true; }
	}
	
	protected abstract bool IsEnabled {
		get;
	}
	
	public void DrawGUI(IGameInterface gameInterface)
	{
		if (false == this.isActive)
			return;
		
		if (null != this.window)
		{
			if (false == this.window.Draw())
			{
				this.window = null;
			}
		}
		else if (this.IsButtonVisible)
		{
			this.ShowButton(gameInterface);
		}
	}
	
	public bool OpenWindow (IRolloutElement context, IGameInterface gameInterface)
	{
		// A window opens only when none is open and the context is this very building, compared by
		// reference; otherwise nothing changes and the method returns false.
		if ((null == this.window) &&
		    System.Object.ReferenceEquals(context, this))
		{
			this.window = OnClick(gameInterface);
			
			return true;
		}
		
		return false;
	}
	
	public void CloseWindow()
	{
		if (null != this.window)
		{
			this.window.Close();
			this.window = null;
		}
	}
	
	protected abstract BaseWindow OnClick(IGameInterface gameInterface);
 
	private void ShowButton(IGameInterface gameInterface)
	{
		Vector2 screenPos = Camera.main.WorldToScreenPoint (transform.position);
		// Screen y grows upward from the bottom while GUI y grows downward from the top, so y is
		// flipped. For example, on a 1080-high screen a point at y 1000 is drawn at y 80.
		screenPos.y = Screen.height - screenPos.y;

		//// the first frame of GUI will lack styles
		if (null == this.content)
		{
			this.styleButton = new GUIStyle (GUI.skin.button);
			this.styleButton.imagePosition = ImagePosition.ImageLeft;
			
			this.content = new GUIContent (this.description.Name, this.description.icon);
			this.size = this.styleButton.CalcSize (content);
		}
		
		// The button is greyed out while an exclusive HUD mode is on or the mouse is over the HUD.
		GUI.enabled = false == HUDHelper.Exclusive && false == HUDHelper.IsMouseOverHUD;

		Rect buttonRect = new Rect (0, 0, this.size.x, this.size.y);
		// The button is centred on the projected point. For example, a 120 by 30 button at point
		// (500, 200) gets its corner at (440, 185).
		buttonRect.x = screenPos.x - 0.5f * buttonRect.width;
		buttonRect.y = screenPos.y - 0.5f * buttonRect.height;
		
		if (GUI.Button (buttonRect, content, this.styleButton))
		{
			UISound.Play("Click");
			HUDHelper.DiscardMouseClick = true;
			
			this.window = OnClick(gameInterface);
		}
	}
}
