using UnityEngine;

namespace UI
{
	//! Represents a modal dialog message box that takes the whole game into
	//	exclusive mode until it is dealt with
	public class ModalDialog : IHUDElement
	{
		#region Constants
		const float ButtonOffset = 8.0f;
		const float DialogBorder = 16.0f;
		#endregion Constants

		#region Public Methods
		//! Constructor
		private ModalDialog(string text, int numButtons, OnDialogResult callback, int userData)
		{
			// Store parameters
			this.text       = text;
			// The buttons take the first entries of Result in order: 2 gives Yes and No, and 3
			// adds Cancel.
			this.numButtons = numButtons;
			this.callback   = callback;
			this.userData   = userData;

			this.initialized = false;

			// Compose names for the buttons
			this.buttonText = new string[this.numButtons];

			for(int i = 0;i < this.numButtons;++i)
			{
				Result res = (Result)i;
				// Each button label comes from the key "Menu." plus the result name, for example
				// Menu.Yes.
				this.buttonText[i] = LocaMgr.GetLocaText(string.Format("Menu.{0}", res.ToString()));
			}

			// The HUD id also serves as the GUI window id; it is 0 when HUDHelper has no instance.
			this.windowId = HUDHelper.RegisterHUDElement(this);
		}

		bool IHUDElement.IsMouseOver(Vector2 position)
		{
			return this.dialogRect.Contains(position);
		}

		#region Static Interface
		//! Shows a new modal dialog window
		public static void Show(string text, int numButtons, OnDialogResult callback, int userData)
		{
			// Only one dialog can be open at a time. A Show call while one is open is ignored,
			// including its callback.
			if(null != instance)
			{
				return;
			}

			instance = new ModalDialog(text, numButtons, callback, userData);
		}

		//! Shows a new modal dialog window with the given buttons
		public static void Show(string text, ButtonState buttons, OnDialogResult callback)
		{
			Show(text, (int)buttons, callback, 0);
		}

		//! Shows a message box with a single button
		public static void Show(string text)
		{
			Show(text, ButtonState.Ok, null);
		}

		//! Shows the standard 'Are you sure' message box
		public static void ShowDefault(OnDialogResult callback, int userData)
		{
			Show(LocaMgr.GetLocaText("Menu.Sure"), (int)ButtonState.YesNo, callback, userData);
		}

		//! Returns the control instance
		public static ModalDialog Instance
		{
			get { return instance; }
		}
		#endregion Static Interface

		/// <summary>
		/// Called on the first Draw, since GUI.skin can only be used inside OnGUI. It also switches
		/// on exclusive mode.
		/// </summary>
		private void Initialize()
		{
			// Calculate the measurements of the controls
			Vector2 textSize = GUI.skin.label.CalcSize(new GUIContent(text));
			textRect = new Rect(0, 0, textSize.x, textSize.y);

			btnRect = new Rect(0, 0, 100, 30);

			// Calculate the dimensions of the dialog box
			float fBtnWidth = numButtons * btnRect.width + (numButtons - 1) * ButtonOffset;
			dialogRect = new Rect(0, 0, 0, 0);

			// Wide enough for the wider of the text and the button row, plus a border on each
			// side. Two buttons give a row of 2 * 100 + 8 = 208.
			dialogRect.width = Mathf.Max(textRect.width, fBtnWidth) + 2 * DialogBorder;
			// Three borders: above the text, between the text and the buttons, and below the
			// buttons.
			dialogRect.height = textRect.height + btnRect.height + 3 * DialogBorder;

			// Add window border
			dialogRect.width  += GUI.skin.window.padding.horizontal;
			dialogRect.height += GUI.skin.window.padding.vertical;

			// Position dialog window in the middle of the screen
			dialogRect.x = 0.5f * (Screen.width - dialogRect.width);
			dialogRect.y = 0.5f * (Screen.height - dialogRect.height);

			// Position Label
			textRect.x = 0.5f * (dialogRect.width - textRect.width);
			// Positions are relative to the window, not the screen.
			textRect.y += DialogBorder + GUI.skin.window.padding.top;

			// Position Buttons
			btnRect.x = 0.5f * (dialogRect.width - fBtnWidth);
			// The buttons sit one border above the bottom edge.
			btnRect.y = dialogRect.height - DialogBorder - btnRect.height;

			this.initialized = true;
			// Exclusive mode starts only once the dialog is first drawn.
			HUDHelper.Exclusive = true;
		}

		//! Render the control
		public void Draw()
		{
			if(!initialized)
			{
				Initialize();
			}

			// Make the window modal to take exclusive access
			GUI.Window(this.windowId, this.dialogRect, DoWindow,  GUIContent.none);
			// Keeps the dialog in front of other GUI windows every frame.
			GUI.BringWindowToFront(this.windowId);
		}

		//! Window handling function
		private void DoWindow(int id)
		{
			// Reset all attributes to be prepared for new window
			GUI.enabled = true;
			GUI.color = Color.white;

			// Draw dialog text
			GUI.Label(textRect, text);

			// Draw buttons
			Rect r = btnRect;

			for(int i = 0;i < this.numButtons; i++)
			{
				if (GUI.Button(r, buttonText[i]))
				{
					UISound.Play("Click");

					// The dialog is closed inside the window callback; the return stops drawing
					// the remaining buttons.
					OnClose();

					if(null != callback)
					{
						// The result equals the index of the clicked button.
						callback((Result)i, userData);
					}
                    return;
				}

				r.x += r.width + ButtonOffset;
			}
		}

		//! Closes the window and destructs the singleton instance
		private void OnClose()
		{
			// Frees the HUD slot and ends exclusive mode so the rest of the HUD accepts input
			// again.
			HUDHelper.UnregisterHUDElement(this);
			HUDHelper.Exclusive = false;
			instance = null;
		}
		#endregion Public Methods

		#region Public mixins
		/// <summary>
		/// Represents delegate of the actual result.
		/// </summary>
		//! Represents delegate of the actual result.
		public delegate void OnDialogResult(Result result, int userData);

		/// <summary>
		/// Encapsulates the Response and its localized strings.
		/// </summary>
		//! Encapsulates the Response and its localized strings.
		public enum Result
		{
			//! Affirmative answer.
			Yes,	
			//! Negative answer.
			No,
			//! Non commital reaction.
			Cancel
		};

		//! The buttons of a dialog; the value is their number.
		public enum ButtonState
		{
			Ok = 1,
			YesNo,
			YesNoCancel
		};
		#endregion Public mixins

		#region Members
		private static ModalDialog instance  = null;

		private bool     initialized;
		private string   text;		
		private int      numButtons;
		private OnDialogResult callback;
		private int      userData;
		
		private int windowId;
		private Rect dialogRect;
		private Rect textRect, btnRect;

		private string[] buttonText;
		#endregion Members
	}
}
