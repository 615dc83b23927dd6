/*
 * Shows a welcome window with an image and localized text beside it, until the window closes. Show
 * creates the window on its first call and draws it on each call. Once Draw reports false, Show
 * forgets the window and returns false, so a later call would create a new one.
 */
using UnityEngine;
using GUIEx;

public class WelcomeScreen : MonoBehaviour
{
	private class WelcomeWindow : BaseWindow
	{
		private readonly Texture2D image;
		private readonly float imageScale;
		private string text;
		
		private GUIContent content;
		private Vector2 contentSize;
		
		public WelcomeWindow(string titleId, Texture2D image, float scale, string locaId)
		    : base(null, titleId)
		{
			this.image = image;
			this.imageScale = scale;
			this.text = LocaMgr.GetLocaText(locaId);
		}

		protected override bool UpdateContent(ref Rect windowRect)
		{
			if (null == content)
			{
				// The window is twice the scaled image width, leaving the right half for text. For
				// example, a 400-wide image at scale 0.5 gives a 400-wide window with 200 pixels
				// for text.
				windowRect.width = 2f * image.width * this.imageScale;
				windowRect.height = image.height * this.imageScale;
				
				this.content = new GUIContent(this.text);
				
				this.contentSize.x = 0.5f * windowRect.width;
				this.contentSize.y = GUI.skin.label.CalcHeight(this.content, this.contentSize.x);
				
				// The window height covers whichever is taller, the scaled image or the wrapped
				// text.
				windowRect.height = Mathf.Max(windowRect.height, this.contentSize.y);
				
				// Returns true only on the first pass, when the size was set; later passes leave
				// windowRect unchanged.
				return true;					
			}
			
			return false;
		}
		
		protected override void DoWindow(int id)
		{
			base.DoWindow(id);
			
			Rect client = this.ClientRect;
			
			Rect imageRect = new Rect(0, 0, this.image.width * this.imageScale, this.image.height * this.imageScale);
			imageRect.x += client.x;
			imageRect.y += client.y;
			
			GUI.DrawTexture(imageRect, this.image, ScaleMode.ScaleToFit, true);
			
			Rect contentSizeRect = new Rect(0, 0, this.contentSize.x, this.contentSize.y);
			// The text starts right after the image and at the client area's top.
			contentSizeRect.x += imageRect.xMax;
			contentSizeRect.y = client.y;
			
			GUI.Label(contentSizeRect, this.content);
		}
	}

	public string titleId;
	public Texture2D image;
	public float imageScale = 0.5f;
	public string locaId;
	
	private WelcomeWindow window = null;
	
	public bool Show()
	{
		if (null == this.window)
		    this.window = new WelcomeWindow(this.titleId, this.image, this.imageScale, this.locaId);
		
		if (null != this.window)
		{
			if (false == this.window.Draw())
			{
				this.window = null;
				
				return false;
			}
		}
		
		return true;
	}
}
