using UnityEngine;

namespace GUIEx
{
	/// <summary>
	/// A window with a localized title and a close button, centred on the screen. The subclass
	/// sizes its content in UpdateContent and draws it in DoWindow at ClientRect; the skin's window
	/// padding goes around it. Registered with HUDHelper while open, so clicks on it don't reach
	/// the world.
	/// </summary>
	public abstract class BaseWindow : IHUDElement
	{
		protected IGameInterface gameInterface;

		private readonly string title;
		private readonly int windowId;
		private bool closed;

		private Rect contentRect;
		private Rect windowRect;
		private Rect clientRect;

		private static GUIStyle _styleTitle;
		private static GUIStyle _styleClose;

		protected BaseWindow(IGameInterface gameInterface, string titleId)
		{
			this.gameInterface = gameInterface;
			this.title = LocaMgr.GetLocaText(titleId);
			this.closed = false;

			// The HUD id also serves as the GUI window id, as for the modal dialog.
			this.windowId = HUDHelper.RegisterHUDElement(this);
		}

		/// <summary>
		/// The content area, in window coordinates.
		/// </summary>
		protected Rect ClientRect
		{
			get { return this.clientRect; }
		}

		/// <summary>
		/// Style for headings inside a window ("_wnd_title" of the skin).
		/// </summary>
		protected GUIStyle TitleStyle
		{
			get
			{
				if (null == _styleTitle)
					_styleTitle = GUI.skin.GetStyle("_wnd_title");
				return _styleTitle;
			}
		}

		/// <summary>
		/// Draws the window; call from OnGUI. Returns false once the window has been closed.
		/// </summary>
		public bool Draw()
		{
			if (this.closed)
				return false;

			// The subclass writes the content size; a change re-centres the window.
			if (UpdateContent(ref this.contentRect))
			{
				RectOffset padding = GUI.skin.window.padding;

				this.clientRect = new Rect(padding.left, padding.top, this.contentRect.width, this.contentRect.height);
				this.windowRect.width = this.contentRect.width + padding.horizontal;
				this.windowRect.height = this.contentRect.height + padding.vertical;
				this.windowRect.x = 0.5f * (Screen.width - this.windowRect.width);
				this.windowRect.y = 0.5f * (Screen.height - this.windowRect.height);
			}

			GUI.Window(this.windowId, this.windowRect, DoWindow, this.title);

			return !this.closed;
		}

		/// <summary>
		/// Closes the window through OnClose, once.
		/// </summary>
		public void Close()
		{
			if (!this.closed)
				OnClose();
		}

		bool IHUDElement.IsMouseOver(Vector2 position)
		{
			return !this.closed && this.windowRect.Contains(position);
		}

		/// <summary>
		/// Sets the content size in windowRect (width and height); returns true when it changed.
		/// </summary>
		protected abstract bool UpdateContent(ref Rect windowRect);

		/// <summary>
		/// Draws the close button at the top right corner of the window.
		/// </summary>
		protected virtual void DoWindow(int id)
		{
			if (null == _styleClose)
				_styleClose = GUI.skin.GetStyle("_btn_close");

			Rect rect = new Rect(0f, 0f, _styleClose.fixedWidth, _styleClose.fixedHeight);
			rect.x = this.windowRect.width - rect.width;

			GUI.enabled = !HUDHelper.Exclusive;
			if (GUI.Button(rect, GUIContent.none, _styleClose))
			{
				UISound.Play("Click");
				Close();
			}
		}

		/// <summary>
		/// Marks the window closed; overrides call the base.
		/// </summary>
		protected virtual void OnClose()
		{
			this.closed = true;
			HUDHelper.UnregisterHUDElement(this);
		}

		/// <summary>
		/// Keeps the window in front of the others.
		/// </summary>
		protected void SetTopmost()
		{
			GUI.BringWindowToFront(this.windowId);
		}
	}
}
