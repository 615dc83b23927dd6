/*
 * Runs a fading main menu as a state machine drawn with Unity's immediate-mode GUI. Start reads
 * stored preferences, records each light's shadow mode, picks a localized logo, makes sure a
 * SaveGameManager exists, lays out every rectangle once and parses the credits text. OnGUI draws
 * the screen for the current state, and button handlers only set nextState. Update then fades the
 * current screen out and switches state when fadeCounter drops below zero. On that switch it runs
 * the new state's entry action: reset the credits, reload screenshots, load a save or level, or
 * quit. Most buttons act only while state equals nextState, so clicks made during a fade are
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class for the main menu.
/// </summary>
public class MainMenu : MonoBehaviour
{
	////////////////
	// Subclasses //
	////////////////

	public enum State
	{
		/// <summary>
		/// Screens of the menu. ingame and exit are never drawn; Update acts on them once the
		/// fade-out into them ends.
		/// </summary>
		menuStart,
		menuLoad,
		menuOptions,
		menuCredits,
		ingame,
		menuDeleteSavegame,
		tutorActive,
		exit
	};

	/// <summary>
	/// Pairs a scene light with the shadow mode it had at Start, so turning the shadows option back
	/// on restores that mode instead of a fixed one.
	/// </summary>
	[System.Serializable]
	public class LightInfo
	{
		public Light light;

		[HideInInspector]
		public LightShadows defaultShadow;
	}

	/// <summary>
	/// Only a toggle of type shadows has an effect, through UpdateShadows.
	/// </summary>
	public enum ToggleType
	{
		undef,
		shadows,
	}

	/// <summary>
	/// key is the PlayerPrefs key the toggle is stored under; value is the inspector default until
	/// a stored value replaces it in GetOptionValues.
	/// </summary>
	[System.Serializable]
	public class ToggleInfo
	{
		public string		locaID;
		public string		key;
		public bool			value;
		public ToggleType	type;
	}

	/// <summary>
	/// A logo is used when its locaID equals LocaMgr.CurrentLocale.
	/// </summary>
	[System.Serializable]
	public class LogoInfo
	{
		public string		locaID;
		public Texture2D	texture;
	}

	/// <summary>
	/// label starts as a localization suffix and is replaced in Start by the text for "Menu." plus
	/// that suffix; state becomes nextState on click.
	/// </summary>
	[System.Serializable]
	public class ButtonInfo
	{
		public string		label;
		public string		level;
		public State		state;
	}

	/// <summary>
	/// section marks a heading line that was written with a leading "%%" and is drawn with the
	/// section style.
	/// </summary>
	public class CreditsLine
	{
		public bool section;
		public string text;

		public CreditsLine(string _text, bool _section)
		{
			section = _section;
			text = _text;
		}
	}

	////////////////
	// Properties //
	////////////////
	
	public float		fadeDuration									= 0.5f;

	/// <summary>
	/// Level loaded when the game is entered without a selected savegame.
	/// </summary>
	public string		sceneIngame;
	
	/// <summary>
	/// Resources path tried when the credits file for the current locale is missing or empty.
	/// </summary>
	public string		defaultCredits									= "loca/credits_en";
	
	/// <summary>
	/// Pixels per second the credits move up.
	/// </summary>
	public float		creditsSpeed									= 10f;
	
	/// <summary>
	/// Height in pixels at the top and bottom of the credits area over which lines fade.
	/// </summary>
	public float		creditsFadeWay									= 50f;
	
	public GUISkin		guiSkin;
	
	public LogoInfo[]	logos;
	public Vector2		offsetLogo;
	
	/// <summary>
	/// Drawn top to bottom in a group whose bottom-left corner sits offsetMainButtons away from the
	/// screen's bottom-left.
	/// </summary>
	public ButtonInfo[]	mainButtons;
	public Vector2		offsetMainButtons;
	
	public AudioClip	sndClick;
	
	public Texture2D	texOverlay;
	public Texture2D	texTutor;
	/// <summary>
	/// One picture is chosen at random in Start and shown while fading into the game.
	/// </summary>
	public Texture2D[]	loadingPics;

	public ToggleInfo[] toggleOptions;
	
	/// <summary>
	/// Filled in Start with every Light found in the scene.
	/// </summary>
	private LightInfo[]	lights;

	/// <summary>
	/// The three volumes are held in volumeValues at indices 0 (speech), 1 (FX) and 2 (music).
	/// </summary>
	public string keyVolumeSpeech					= "VolumeSpeech";
	public string keyVolumeFX						= "VolumeFX";
	public string keyVolumeMusic					= "VolumeMusic";
	
	/// <summary>
	/// state is the screen being drawn and nextState the one requested; they differ only while a
	/// fade-out is in progress.
	/// </summary>
	private State			state					= State.menuStart;
	private State			nextState				= State.menuStart;
	private string			nextLevel;
	
	/// <summary>
	/// Menu alpha in 0..1. It rises while state equals nextState and falls while they differ.
	/// </summary>
	private float			fadeCounter				= 0f;
	/// <summary>
	/// Pixels the credits have scrolled.
	/// </summary>
	private float			creditsCounter			= 0f;
	/// <summary>
	/// Vertical offset in pixels of the savegame grid, set by the slider in DrawLoadMenu.
	/// </summary>
	private float			scrollingSavegames		= 0f;

	private Texture2D		logo;
	private GUIStyle		btnStyle;
	private GUIStyle		btnStyleDisabled;
	private GUIStyle		styleCreditsSection;
	private GUIStyle		styleCreditsEntry;
	private GUIStyle		stylePopup;
	private GUIStyle		stylePopupConfirm;
	private GUIStyle		styleConfirmQuestion;
	private GUIStyle		stylePopupButton;
	private GUIStyle		styleSavegameEntry;
	private GUIStyle		styleSavegameEntrySelected;
	private GUIStyle		styleSavegameSliderBg;
	private GUIStyle		styleSavegameSliderThumb;
	private GUIStyle		styleOptionsSliderBg;
	private GUIStyle		styleOptionsSliderThumb;
	private GUIStyle		styleOptionsLabel;
	private GUIStyle		styleOptionsValue;
	private GUIStyle		styleLoading;
	private Rect			rectBtnBack;
	private Rect			rectLogo;
	private Rect			rectGroupMain;
	private Rect			rectCredits;
	private Rect			rectPopup;
	private Rect			rectPopupConfirm;
	private Rect			rectPopupGroup;
	private Rect			rectConfirmImage;
	private Rect			rectConfirmQuestion;
	private Rect			rectPopupSlider;
	private Rect			rectSavegameToDelete;
	private Rect			rectTutor;
	private Rect			rectLoadingPic;
	/// <summary>
	/// Popup buttons left, centre and right. rectBtnConfirm[0] is the bottom-right confirm button
	/// and [1] sits to its left.
	/// </summary>
	private Rect[]			rectPopupButton			= new Rect[3];
	private Rect[]			rectBtnConfirm			= new Rect[2];
	
	/// <summary>
	/// -1 means no save is selected. Otherwise it is an index into both the savegames and
	/// screenshots.
	/// </summary>
	private int				selectedSavegame		= -1;
	/// <summary>
	/// True when "GameWasStarted" was never stored. Choosing the tutorial button then skips the
	/// tutorial question.
	/// </summary>
	private bool			firstStart;
	
	private int				activeLoadingPic;

	private List<CreditsLine>	linesCredits;
	/// <summary>
	/// Rebuilt on every entry into menuLoad, in the same order as the savegame indices.
	/// </summary>
	private List<Texture2D>		screenshots;

	private float			valueVolumeFX;
	private float			valueVolumeMusic;
	private AudioSource		audioMusic;

	private float[]			volumeValues			= new float[3];
	private bool[]			enabledValues			= new bool[3];
	
	////////////
	// Events //
	////////////

	void Start()
	{
		// The key is written only when the game is entered, so this stays true until a first game
		// actually starts.
		firstStart = !PlayerPrefs.HasKey("GameWasStarted");
	
		// The int overload of Random.Range excludes its maximum, so the index lies in 0..Length-1.
		activeLoadingPic = Random.Range(0, loadingPics.Length);
	
		///////////
		// Sound //
		///////////
		
		GetOptionValues();

		// FX volume is applied to a MenuVehicleManager on this GameObject, if there is one.
		MenuVehicleManager vehicleManager = GetComponent<MenuVehicleManager>();
		if (null != vehicleManager)
		{
			vehicleManager.SetVolume(volumeValues[1]);
		}

		////////////
		// Shadow //
		////////////
		
		Light[] aryLights	= (Light[]) FindObjectsOfType(typeof(Light));
		// Default shadow modes must be captured before UpdateShadows may set them to None;
		// otherwise they could not be restored.
		lights				= new LightInfo[aryLights.Length];
		for (int i = 0; i < aryLights.Length; ++i)
		{
			lights[i] = new LightInfo();

			lights[i].light				= aryLights[i];
			lights[i].defaultShadow		= aryLights[i].shadows;
		}

		// Applies the stored shadows toggle straight away.
		UpdateShadows();

		///////////
		// Music //
		///////////

		audioMusic = transform.GetChild(0).GetComponent<AudioSource>();
		// Music comes from the first child's AudioSource and starts only when its stored volume is
		// above zero.
		audioMusic.volume = volumeValues[2];
		if (volumeValues[2] > 0f)
		{
			audioMusic.Play();
		}

		// Falls back to the first logo when no locaID matches the current locale.
		logo = logos[0].texture;
		for (int i = 0; i < logos.Length; ++i)
		{
			if (logos[i].locaID.CompareTo(LocaMgr.CurrentLocale) == 0)
			{
				logo = logos[i].texture;
				break;
			}
		}

		foreach (ButtonInfo button in mainButtons)
		{
			// Labels are overwritten in place, so running this twice would localize an already
			// localized text.
			button.label = LocaMgr.GetLocaText("Menu."+button.label);
		}

		// create save game object
		SaveGameManager save = SaveGameManager.Instance;
		// When no instance exists, a new SaveGameManager object is created and kept across level
		// loads by DontDestroyOnLoad.
		if ((null == save))
		{
			GameObject objSave = new GameObject("SaveGameManager");
			objSave.isStatic = true;
			objSave.AddComponent<SaveGameManager>();
			DontDestroyOnLoad(objSave.gameObject);
		}

		// InitGUI must run after the logo is chosen, because the logo's size places the credits
		// area.
		InitGUI();
		ParseCredits();
	}

	void Update()
	{
		// Fade-in example: with fadeDuration 0.5 at 60 fps, each frame adds about 0.033, so
		// reaching 1 takes about 30 frames.
		if (state == nextState && fadeCounter < 1f)
		{
			fadeCounter += Time.deltaTime / fadeDuration;
			if (fadeCounter > 1f) fadeCounter = 1f;
			
		}
		else if (state != nextState && fadeCounter >= 0f)
		{
			fadeCounter -= Time.deltaTime / fadeDuration;
			// While heading into the game, the music volume follows the fade down to silence.
			if (nextState == State.ingame && audioMusic.isPlaying)
			{
				audioMusic.volume = fadeCounter * volumeValues[2];
			}
			// The state switch happens only once the counter passes below zero, so the old screen
			// is fully faded before its entry action runs.
			if (fadeCounter < 0f)
			{
				fadeCounter = 0f;
				state = nextState;

				if (state == State.menuCredits)
				{
					creditsCounter = 0f;
				}
				else if (state == State.menuLoad)
				{
					selectedSavegame = -1;
					InitScreenshots();
				}
				else if (state == State.ingame)
				{
					PlayerPrefs.SetInt("GameWasStarted", 1);

					if (selectedSavegame >= 0)
					{
						// If loading fails, a fresh fade-out from 1 starts toward menuStart, so
						// Update switches back to the main menu after fadeDuration.
						if (!SaveGameManager.Instance.Load(selectedSavegame))
						{
							nextState = State.menuStart;
							fadeCounter = 1f;
						}
					}
					else
					{
						// A new game loads nextLevel, which the buttons set to sceneIngame.
						Application.LoadLevel(nextLevel);
					}
				}
				else if (state == State.exit)
				{
					Application.Quit();
				}
			}
		}

		if (state == State.menuCredits)
		{
			creditsCounter += creditsSpeed * Time.deltaTime;
			// The credits loop when the counter exceeds all lines plus the area's height. Example:
			// 100 lines of 20 px in a 400 px area restart at 2400.
			if (creditsCounter > linesCredits.Count * styleCreditsEntry.fixedHeight + rectCredits.height)
			{
				creditsCounter = 0f;
			}
		}
	}
		
	/// <summary>
	/// Layout is computed once from the screen size at the moment this runs and from the skin's
	/// fixed sizes.
	/// </summary>
	void InitGUI()
	{
		////////////
		// Logo 1 //
		////////////
		
		rectLogo		= new Rect(offsetLogo.x + 0.5f * (Screen.width - logo.width), offsetLogo.y, logo.width, logo.height);

		///////////////
		// Main menu //
		///////////////
		
		btnStyle			= guiSkin.GetStyle("button");
		btnStyleDisabled	= guiSkin.GetStyle("button_disabled");

		// The back button shares the main buttons' bottom-left anchor.
		rectBtnBack			= new Rect(offsetMainButtons.x, Screen.height - btnStyle.fixedHeight - offsetMainButtons.y, btnStyle.fixedWidth, btnStyle.fixedHeight);

		// n buttons plus n-1 gaps. Example: 4 buttons 40 high with a bottom margin of 10 give 190.
		float mainMenuHeight	= mainButtons.Length * btnStyle.fixedHeight + (mainButtons.Length - 1) * btnStyle.margin.bottom;
		rectGroupMain			= new Rect(offsetMainButtons.x, Screen.height - offsetMainButtons.y - mainMenuHeight, btnStyle.fixedWidth,  mainMenuHeight);
		
		/////////////
		// Credits //
		/////////////
		
		styleCreditsSection	= guiSkin.GetStyle("credits_section");
		styleCreditsEntry	= guiSkin.GetStyle("credits_entry");
		
		// Width is the screen minus twice the back button's right edge, centred so it clears the
		// button column. Height runs from the logo's bottom to the back button's top. Example:
		// screen 1280 and xMax 250 give width 780 at x 250.
		Vector2 v2Credits = new Vector2(Screen.width - 2f * rectBtnBack.xMax, Screen.height - rectLogo.yMax - (Screen.height - rectBtnBack.y));
		rectCredits			= new Rect(0.5f * (Screen.width - v2Credits.x), rectLogo.yMax, v2Credits.x, v2Credits.y);
		
		// The width is set on the styles taken from the skin, so every credits label spans the
		// whole area.
		styleCreditsSection.fixedWidth	= rectCredits.width;
		styleCreditsEntry.fixedWidth	= rectCredits.width;

		/////////////
		// Savegame //
		/////////////
		
		stylePopup					= guiSkin.GetStyle("popup");
		
		stylePopupButton			= guiSkin.GetStyle("popup_button");
		
		styleSavegameEntry			= guiSkin.GetStyle("frame_savegame_entry");
		styleSavegameEntrySelected	= guiSkin.GetStyle("frame_savegame_entry_selected");
		
		rectPopup					= new Rect(0.5f * (Screen.width - stylePopup.fixedWidth), 0.5f * (Screen.height - stylePopup.fixedHeight), stylePopup.fixedWidth, stylePopup.fixedHeight);
		// The visible group is tall enough for exactly two rows of savegame entries.
		rectPopupGroup				= new Rect(rectPopup.x, rectPopup.y + stylePopup.border.top, rectPopup.width, 2f * (styleSavegameEntry.fixedHeight + styleSavegameEntry.margin.bottom) + styleSavegameEntry.margin.top);

		// The centre button is centred on screen; [0] and [2] sit one button width plus
		// margin.left to its left and right.
		rectPopupButton[1]			= new Rect(0.5f * (Screen.width - stylePopupButton.fixedWidth), rectPopup.yMax - stylePopup.border.bottom - stylePopupButton.fixedHeight - stylePopupButton.margin.bottom, stylePopupButton.fixedWidth, stylePopupButton.fixedHeight);
		rectPopupButton[0]			= new Rect(rectPopupButton[1].x - stylePopupButton.fixedWidth - stylePopupButton.margin.left, rectPopupButton[1].y, stylePopupButton.fixedWidth, stylePopupButton.fixedHeight);
		rectPopupButton[2]			= new Rect(rectPopupButton[1].x + stylePopupButton.fixedWidth + stylePopupButton.margin.left, rectPopupButton[1].y, stylePopupButton.fixedWidth, stylePopupButton.fixedHeight);
		
		styleSavegameSliderBg		= guiSkin.GetStyle("savegame_slider_bg");
		styleSavegameSliderThumb	= guiSkin.GetStyle("savegame_slider_thumb");
		// Slider sits at the popup's right edge, inside its right and top margins.
		rectPopupSlider				= new Rect(rectPopup.xMax - styleSavegameSliderBg.fixedWidth - styleSavegameSliderBg.margin.right, rectPopup.y + styleSavegameSliderBg.margin.top, styleSavegameSliderBg.fixedWidth, styleSavegameSliderBg.fixedHeight);

		//////////////////
		// Delete Popup //
		//////////////////
		
		stylePopupConfirm				= guiSkin.GetStyle("popup_confirm");
		rectPopupConfirm				= new Rect(0.5f * (Screen.width - stylePopupConfirm.fixedWidth), 0.5f * (Screen.height - stylePopupConfirm.fixedHeight), stylePopupConfirm.fixedWidth, stylePopupConfirm.fixedHeight);

		// OK or Yes goes at the bottom-right of the confirm popup; Cancel or No goes directly left
		// of it.
		rectBtnConfirm[0]				= new Rect(rectPopupConfirm.xMax - stylePopupButton.fixedWidth - stylePopupButton.margin.right, rectPopupConfirm.yMax - stylePopupConfirm.border.bottom - stylePopupButton.margin.bottom - stylePopupButton.fixedHeight, stylePopupButton.fixedWidth, stylePopupButton.fixedHeight);
		rectBtnConfirm[1]				= new Rect(rectBtnConfirm[0].x - stylePopupButton.fixedWidth - stylePopupButton.margin.right, rectBtnConfirm[0].y, stylePopupButton.fixedWidth, stylePopupButton.fixedHeight);

		// Image slot on the left is the size of a savegame entry; the question text sits to its
		// right.
		rectConfirmImage				= new Rect(rectPopupConfirm.x + styleSavegameEntry.margin.left, rectPopupConfirm.y + stylePopupConfirm.border.top + styleSavegameEntry.margin.top, styleSavegameEntry.fixedWidth, styleSavegameEntry.fixedHeight);

		styleConfirmQuestion			= guiSkin.GetStyle("confirm_question");
		rectConfirmQuestion				= new Rect(rectConfirmImage.xMax + styleConfirmQuestion.margin.left, rectPopupConfirm.y + stylePopupConfirm.border.top + styleConfirmQuestion.margin.top, styleConfirmQuestion.fixedWidth, styleConfirmQuestion.fixedHeight);

		/////////////
		// Loading //
		/////////////
		
		styleLoading = guiSkin.GetStyle("loading");
		
		rectTutor = new Rect(rectConfirmImage.x + 8f, rectConfirmImage.y + 8f, texTutor.width, texTutor.height);

		// Square loading picture, 70% of the screen height and centred. Example: at 720 px high it
		// is 504 px with top edge 108.
		float size = Screen.height * 0.7f;
		rectLoadingPic = new Rect(0.5f * (Screen.width - size), 0.5f * (Screen.height - size), size, size);

		/////////////
		// Options //
		/////////////
		
		styleOptionsSliderBg	= guiSkin.GetStyle("options_slider_bg");
		styleOptionsSliderThumb	= guiSkin.GetStyle("options_slider_thumb");
		styleOptionsLabel		= guiSkin.GetStyle("options_label");
		styleOptionsValue		= guiSkin.GetStyle("options_value");
	}

	void OnGUI()
	{
		// The logo is drawn before GUI.color is set, so it never fades.
		GUI.DrawTexture(rectLogo, logo);

		GUI.skin	= guiSkin;
		// While heading into the game the menu keeps full alpha, so it stays visible under the
		// overlay fading in.
		GUI.color = new Color(1f, 1f, 1f, nextState == State.ingame ? 1f : fadeCounter);

		switch (state)
		{
			case State.menuStart		: DrawMainMenu(); break;
			case State.menuLoad			: DrawLoadMenu(); break;
			case State.menuDeleteSavegame : DrawDeleteSavegame(); break;
			case State.menuOptions		: DrawOptions(); break;
			case State.menuCredits		: DrawCredits(); break;
			case State.tutorActive		: DrawTutorActive(); break;
		}

		GUI.color = Color.white;

		if (nextState == State.ingame)
		{
			// Overlay and loading picture become opaque as fadeCounter falls. The loading text
			// appears below 0.05, centred between the picture's bottom and the screen's bottom.
			GUI.color = new Color(1f, 1f, 1f, 1f - fadeCounter);
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texOverlay);
			GUI.DrawTexture(rectLoadingPic, loadingPics[activeLoadingPic]);
			if (fadeCounter < 0.05f)
			{
				GUI.Label(new Rect(0.5f * (Screen.width - styleLoading.fixedWidth), 0.5f * (Screen.height - rectLoadingPic.yMax - styleLoading.fixedHeight) + rectLoadingPic.yMax, styleLoading.fixedWidth, styleLoading.fixedHeight), LocaMgr.GetLocaText("Menu.Loading"), styleLoading);
			}
		}

		GameConfig.DrawVersionNr();
	}

	void DrawMainMenu()
	{
		Rect rect = new Rect(0f, 0f, btnStyle.fixedWidth, btnStyle.fixedHeight);

		GUI.BeginGroup(rectGroupMain);
		foreach (ButtonInfo button in mainButtons)
		{
			// Without any savegames, the load entry is drawn as a non-clickable label.
			if ((button.state == State.menuLoad) && (SaveGameManager.Instance.NumSaveGames <= 0))
			{
				GUI.Label(rect, button.label, btnStyleDisabled);
			}
			else if (GUI.Button(rect, button.label, btnStyle) && state == nextState)
			{
				PlayButtonSound();
				nextState = button.state;
				nextLevel = sceneIngame;
				selectedSavegame = -1;
				// On a first start the tutorial question is skipped and the game is entered
				// directly.
				if (nextState == State.tutorActive && firstStart)
				{
					nextState = State.ingame;
				} 
				else if (nextState == State.menuCredits) { // jump to start of credits scrolling
					creditsCounter = 0.0f;
				}
			}
			// Moves down one button height plus margin for the next button.
			rect.y += btnStyle.fixedHeight + btnStyle.margin.bottom;
		}
		GUI.EndGroup();
	}

	void DrawLoadMenu()
	{
		GUI.Label(rectPopup, LocaMgr.GetLocaText("Menu.Load"), stylePopup);
		
		GUI.BeginGroup(rectPopupGroup);

		Rect rectEntry	= new Rect(styleSavegameEntry.margin.left, styleSavegameEntry.margin.top, styleSavegameEntry.fixedWidth, styleSavegameEntry.fixedHeight);

		// Three saves per row. Example: 7 saves give 3 rows, the last holding one entry.
		int numRows = Mathf.CeilToInt(SaveGameManager.Instance.NumSaveGames / 3f);

		for (int y = 0; y < numRows; ++y)
		{
			// Rows move up by the scroll offset. The group clips entries that fall outside it.
			rectEntry.y = styleSavegameEntry.margin.top - scrollingSavegames + y * (styleSavegameEntry.fixedHeight + styleSavegameEntry.margin.bottom);
			for (int x = 0; x < 3; ++x)
			{
				int index = y * 3 + x;
				if (index >= SaveGameManager.Instance.NumSaveGames)
				{
					break;
				}

				rectEntry.x = styleSavegameEntry.margin.left + x * (styleSavegameEntry.fixedWidth + styleSavegameEntry.margin.right);
				if (GUI.Button(rectEntry, SaveGameManager.Instance.GetSaveGameName(index), selectedSavegame == index ? styleSavegameEntrySelected : styleSavegameEntry) && state == nextState)
				{
					PlayButtonSound();
					selectedSavegame = index;
				}
				// Screenshot area is inset 8 px; its height also uses the width, so it is square.
				DrawScreenshot(screenshots[index], new Rect(rectEntry.x + 8f, rectEntry.y + 8f, rectEntry.width - 16f, rectEntry.width - 16f));
			}
		}
		GUI.EndGroup();

		// Scroll range is the content height minus the visible height. Example: top margin 10 and
		// rows 100+10 give 340 for 3 rows; a group of 230 leaves 110. No slider is shown below 1
		// px.
		float maxValue = styleSavegameEntry.margin.top + numRows * (styleSavegameEntry.fixedHeight + styleSavegameEntry.margin.bottom) - rectPopupGroup.height;
		if (maxValue > 1f)
		{
			scrollingSavegames = GUI.VerticalSlider(rectPopupSlider, scrollingSavegames, 0f, maxValue, styleSavegameSliderBg, styleSavegameSliderThumb);
		}
		else
		{
			GUI.Label(rectPopupSlider, string.Empty, styleSavegameSliderBg);
		}

		if (GUI.Button(rectPopupButton[0], LocaMgr.GetLocaText("Menu.Back"), stylePopupButton) && state == nextState)
		{
			PlayButtonSound();
			nextState = State.menuStart;			
		}
		
		// Delete and Load stay greyed until a save is selected. The reset below keeps later
		// controls enabled.
		GUI.enabled = (selectedSavegame >= 0);
		
		if (GUI.Button(rectPopupButton[1], LocaMgr.GetLocaText("Menu.Delete"), stylePopupButton) && state == nextState)
		{
			PlayButtonSound();
			nextState = State.menuDeleteSavegame;			
		}
		
		if (GUI.Button(rectPopupButton[2], LocaMgr.GetLocaText("Menu.Load"), stylePopupButton) && state == nextState)
		{
			PlayButtonSound();
			
			if (selectedSavegame >= 0)
			{
				nextState = State.ingame;
			}
		}

		GUI.enabled	= true;
	}

	void DrawDeleteSavegame()
	{
		GUI.Label(rectPopupConfirm, LocaMgr.GetLocaText("Menu.DeleteSavegame"), stylePopupConfirm);

		if (selectedSavegame >= 0)
		{
			GUI.Label(rectConfirmImage, SaveGameManager.Instance.GetSaveGameName(selectedSavegame), styleSavegameEntry);
			DrawScreenshot(screenshots[selectedSavegame], new Rect(rectConfirmImage.x + 8f, rectConfirmImage.y + 8f, rectConfirmImage.width - 16f, rectConfirmImage.width - 16f));
		}
		else
		{
			GUI.Label(rectConfirmImage, string.Empty, styleSavegameEntry);
		}

		GUI.Label(rectConfirmQuestion, LocaMgr.GetLocaText("Menu.Sure"), styleConfirmQuestion);
		
		if (GUI.Button(rectBtnConfirm[0], LocaMgr.GetLocaText("Menu.OK"), stylePopupButton) && state == nextState)
		{
			PlayButtonSound();
			// Returning to menuLoad rebuilds the screenshots on entry, so they again match the
			// remaining saves.
			SaveGameManager.Instance.DeleteGame(selectedSavegame);
			selectedSavegame = -1;
			nextState = State.menuLoad;			
		}
		
		if (GUI.Button(rectBtnConfirm[1], LocaMgr.GetLocaText("Menu.Cancel"), stylePopupButton) && state == nextState)
		{
			PlayButtonSound();
			nextState = State.menuLoad;
		}
	}

	void DrawTutorActive()
	{
		GUI.Label(rectPopupConfirm, LocaMgr.GetLocaText("Menu.NewGame"), stylePopupConfirm);
		GUI.Label(rectConfirmImage, string.Empty, styleSavegameEntry);
		GUI.DrawTexture(rectTutor, texTutor);
		GUI.Label(rectConfirmQuestion, LocaMgr.GetLocaText("Menu.StartTutorial"), styleConfirmQuestion);
		
		if (GUI.Button(rectBtnConfirm[0], LocaMgr.GetLocaText("Menu.Yes"), stylePopupButton) && state == nextState)
		{
			PlayButtonSound();
			nextLevel								= sceneIngame;
			// Yes enables the tutorial and No disables it; both start a new game with sceneIngame.
			SaveGameManager.Instance.DisableTutorial	= false;
			nextState								= State.ingame;
		}
		
		if (GUI.Button(rectBtnConfirm[1], LocaMgr.GetLocaText("Menu.No"), stylePopupButton) && state == nextState)
		{
			PlayButtonSound();
			nextLevel								= sceneIngame;
			SaveGameManager.Instance.DisableTutorial	= true;
			nextState								= State.ingame;
		}
	}

	void DrawOptions()
	{
		GUI.Label(rectPopup, LocaMgr.GetLocaText("Menu.Options"), stylePopup);

		GUI.BeginGroup(rectPopupGroup);

		for (int i = 0; i < toggleOptions.Length; ++i)
		{
			// Toggle rows are stacked using the skin's toggle style at a fixed width of 250.
			Rect rect = new Rect(guiSkin.toggle.margin.left, guiSkin.toggle.margin.top + i * (guiSkin.toggle.margin.bottom + guiSkin.toggle.fixedHeight), 250f, guiSkin.toggle.fixedHeight);
			bool oldValue = toggleOptions[i].value;
			toggleOptions[i].value	= GUI.Toggle(rect, oldValue, LocaMgr.GetLocaText(toggleOptions[i].locaID, texOverlay));
			// The click sound plays only when the value actually changed this frame.
			if (toggleOptions[i].value != oldValue)
			{
				PlayButtonSound();
			}
		}

		for (int i = 0; i < 3; ++i)
		{
			// Row 0 is speech, 1 is FX and 2 is music. Label and percentage share rectText but use
			// different styles.
			float yPos			= i * (styleOptionsSliderBg.fixedHeight + styleOptionsSliderBg.margin.bottom);

			Rect rectText		= new Rect(rectPopupGroup.width - styleOptionsLabel.fixedWidth - styleOptionsLabel.margin.right, yPos + styleOptionsLabel.margin.top, styleOptionsLabel.fixedWidth, styleOptionsLabel.fixedHeight);
			switch (i)
			{
				case 0:
					GUI.Label(rectText, LocaMgr.GetLocaText("Menu.SpeechVolume"), styleOptionsLabel);
					break;
				case 1:
					GUI.Label(rectText, LocaMgr.GetLocaText("Menu.FXVolume"), styleOptionsLabel);
					break;
				case 2:
					GUI.Label(rectText, LocaMgr.GetLocaText("Menu.MusicVolume"), styleOptionsLabel);
					break;
			}
			
			// Example: 0.456 shows as 46%.
			GUI.Label(rectText, Mathf.RoundToInt(volumeValues[i] * 100f).ToString() + "%", styleOptionsValue);

			Rect rectSlider	= new Rect(rectText.x, yPos + styleOptionsSliderBg.margin.top, styleOptionsSliderBg.fixedWidth, styleOptionsSliderBg.fixedHeight);
			// Sliders edit volumeValues directly; nothing is stored until Apply.
			volumeValues[i]	= GUI.HorizontalSlider(rectSlider, volumeValues[i], 0f, 1f, styleOptionsSliderBg, styleOptionsSliderThumb);
		}
		
		GUI.EndGroup();

		if (GUI.Button(rectPopupButton[0], LocaMgr.GetLocaText("Menu.Back"), stylePopupButton))
		{
			PlayButtonSound();
		
			// reload option values
			GetOptionValues();
			
			// apply options
			UpdateShadows();
			
			nextState = State.menuStart;
		}
		
		if (GUI.Button(rectPopupButton[2], LocaMgr.GetLocaText("Menu.Apply"), stylePopupButton))
		{
			PlayButtonSound();
			
			// Apply stores every toggle as 1 or 0 and then applies the shadows setting at once.
			foreach (ToggleInfo info in toggleOptions)
			{
				PlayerPrefs.SetInt(info.key, info.value ? 1 : 0);
			}

			UpdateShadows();

			PlayerPrefs.SetFloat(keyVolumeSpeech,	volumeValues[0]);
			PlayerPrefs.SetFloat(keyVolumeFX,		volumeValues[1]);

			MenuVehicleManager vehicleManager = GetComponent<MenuVehicleManager>();
			if (null != vehicleManager)
			{
				vehicleManager.SetVolume(volumeValues[1]);
			}

			PlayerPrefs.SetFloat(keyVolumeMusic,	volumeValues[2]);

			audioMusic.volume = volumeValues[2];
			// Music is stopped below 0.01 and otherwise restarted if it was off.
			if (volumeValues[2] < 0.01f)
			{
				audioMusic.Stop();
			}
			else if (!audioMusic.isPlaying)
			{
				audioMusic.Play();
			}
		}
	}

	void DrawCredits()
	{
		GUI.BeginGroup(rectCredits);
		
		Rect rect = new Rect(0f, rectCredits.height - styleCreditsEntry.fixedHeight - creditsCounter, styleCreditsEntry.fixedWidth, styleCreditsEntry.fixedHeight);
		
		for (int i = 0; i < linesCredits.Count; ++i)
		{
			rect.y += styleCreditsEntry.fixedHeight;

			// Empty lines still advance y, leaving gaps between blocks.
			if (linesCredits[i].text.Length < 1) continue;	// this line is empty
			if (rect.y < -styleCreditsEntry.fixedHeight) continue;	// this line is above credits area
			
			float maxy = rectCredits.height - styleCreditsEntry.fixedHeight;
			if (rect.y > maxy) break;	// this line is already out of the credits area (skip the rest)
			
			// set color to fade out the upper and the lower parts of the scrolling credits
			if (rect.y < creditsFadeWay)
			{
				// Alpha scales with distance to the edge. Example: with creditsFadeWay 50, a line
				// at y 25 gets half of fadeCounter.
				GUI.color = new Color(1f, 1f, 1f, fadeCounter * Mathf.Clamp01(rect.y / creditsFadeWay));
			}
			else if (rect.y >= maxy - creditsFadeWay)
			{
				GUI.color = new Color(1f, 1f, 1f, fadeCounter * Mathf.Clamp01((maxy - rect.y) / creditsFadeWay));
			}
			
			GUI.Label(rect, linesCredits[i].text, linesCredits[i].section ? styleCreditsSection : styleCreditsEntry);
			// Restores the base alpha so the next line isn't drawn with this line's fade.
			GUI.color = new Color(1f, 1f, 1f, fadeCounter);
		}
		
		GUI.EndGroup();

		if (GUI.Button(rectBtnBack, LocaMgr.GetLocaText("Menu.Back"), btnStyle))
		{
			PlayButtonSound();
			nextState = State.menuStart;
		}
	}
	
	void ParseCredits()
	{
		linesCredits = new List<CreditsLine>();

		// Tried in order: the current locale's file, then defaultCredits, then "loca/credits_de".
		// If all are missing or empty, the list stays empty.
		string locaFile = "loca/credits_" + LocaMgr.CurrentLocale;

		TextAsset locaAsset = Resources.Load(locaFile) as TextAsset;
		if ((null == locaAsset) || string.IsNullOrEmpty(locaAsset.text))
		{
			locaAsset = Resources.Load(defaultCredits) as TextAsset;
		}

		if ((null == locaAsset) || string.IsNullOrEmpty(locaAsset.text))
		{
			locaAsset = Resources.Load("loca/credits_de") as TextAsset;
		}

		if ((null == locaAsset) || string.IsNullOrEmpty(locaAsset.text))
		{
			return;
		}

		// Removing carriage returns lets files with CRLF line endings split into clean lines.
		string[] lines = locaAsset.text.Replace("\r",string.Empty).Split('\n');
		foreach (string line in lines)
		{
			if (line.Length < 1)
			{
				linesCredits.Add(new CreditsLine(string.Empty, false));
			}
			else if (line.Length > 1 && line[0] == '%' && line[1] == '%')
			{
				// "%% Title" and "%%Title" both become the section "Title"; a bare "%%" becomes an
				// empty section, which drawing skips.
				linesCredits.Add(new CreditsLine(line.Substring(line.Length > 2 && line[2] == ' ' ? 3 : 2), true));
			}
			else
			{
				linesCredits.Add(new CreditsLine(line, false));
			}
		}
	}

	void InitScreenshots()
	{
		screenshots = new List<Texture2D>();
		for (int i = 0; i < SaveGameManager.Instance.NumSaveGames; ++i)
		{
			// One screenshot per save, in index order. A null entry is simply not drawn by
			// DrawScreenshot.
			screenshots.Add(SaveGameManager.Instance.GetSaveGameScreenshot(i));
		}
	}

	void DrawScreenshot(Texture2D _tex, Rect _rect)
	{
		if (null == _tex)
		{
			return;
		}

		GUI.BeginGroup(_rect);
		{
			// Fits the texture into a square of entry width minus 16 while keeping its aspect
			// ratio, centred in _rect. Example: maxSize 84 makes 160x90 into 84x47.25, and 90x160
			// into 47.25x84.
			float ratio = ((float)_tex.width) / _tex.height;
			float maxSize = styleSavegameEntry.fixedWidth - 16f;
			Vector2 v2Size = new Vector2(maxSize, maxSize / ratio);
			if (v2Size.y > maxSize)
			{
				v2Size = new Vector2(maxSize * ratio, maxSize);
			}

			GUI.DrawTexture(new Rect(0.5f * (_rect.width - v2Size.x), 0.5f * (_rect.height - v2Size.y), v2Size.x, v2Size.y), _tex);
		}
		GUI.EndGroup();
	}

	void GetOptionValues()
	{
		// Volumes default to 1 when never stored. Toggles keep their current value when their key
		// is absent.
		volumeValues[0]		= PlayerPrefs.HasKey(keyVolumeSpeech)	? PlayerPrefs.GetFloat(keyVolumeSpeech) : 1f;
		volumeValues[1]		= PlayerPrefs.HasKey(keyVolumeFX)		? PlayerPrefs.GetFloat(keyVolumeFX) : 1f;
		volumeValues[2]		= PlayerPrefs.HasKey(keyVolumeMusic)	? PlayerPrefs.GetFloat(keyVolumeMusic) : 1f;
		
		foreach (ToggleInfo info in toggleOptions)
		{
			info.value = PlayerPrefs.HasKey(info.key) ? PlayerPrefs.GetInt(info.key) != 0 : info.value;
		}
	}

	void UpdateShadows()
	{
		// The first toggle of type shadows decides. With none, every light keeps its default
		// shadow mode.
		bool enabled = true;
		foreach (ToggleInfo info in toggleOptions)
		{
			if (info.type != ToggleType.shadows)
				continue;

			enabled = info.value;
			break;
		}

		foreach (LightInfo info in lights)
		{
			info.light.shadows = enabled ? info.defaultShadow : LightShadows.None;
		}
	}

	void PlayButtonSound()
	{
		// Plays on this GameObject's AudioSource only when a click clip is assigned.
		if (null != sndClick)
		{
			audio.PlayOneShot(sndClick);
		}
	}
}
