using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Keeps the save games, one XML file "savegame_NNN.xml" each in Application.persistentDataPath,
/// with the screenshot taken when it was saved beside it, "savegame_NNN.png".
/// The main menu creates it once and it survives scene loads: Load reads a save and starts the
/// in-game scene, whose Main takes the data in Start while HasSaveGame is true.
/// </summary>
public class SaveGameManager : MonoBehaviour
{
	class SaveGame
	{
		public string path;
		public string name;
		public Texture2D screenshot;
	}

	public const string SCENE_MAIN_MENU = "MainMenu";
	const string FILE_PREFIX = "savegame_";
	const string FILE_EXTENSION = ".xml";
	const string SCREENSHOT_EXTENSION = ".png";

	static readonly XmlSerializer serializer = new XmlSerializer(typeof(Game.GameData));

	/// <summary>
	/// The loaded game waiting for the in-game scene, null for a new game.
	/// </summary>
	Game.GameData gameData;
	/// <summary>
	/// Sorted by file number, so the oldest save comes first. Read again when the folder changes.
	/// </summary>
	List<SaveGame> saveGames;
	string saveGamesFolder;

	public static SaveGameManager Instance { get; private set; }

	public static bool HasSaveGame
	{
		get { return Instance != null && Instance.gameData != null; }
	}

	public Game.GameData GameData
	{
		get { return gameData; }
	}

	/// <summary>
	/// Chosen in the main menu for a new game, restored from the save for a loaded one.
	/// </summary>
	public bool DisableTutorial { get; set; }

	public int NumSaveGames
	{
		get { return SaveGames.Count; }
	}

	List<SaveGame> SaveGames
	{
		get
		{
			if (saveGames == null || saveGamesFolder != Application.persistentDataPath)
				ReadSaveGames();
			return saveGames;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Lets onSave fill a new save, writes it to a new file and returns the name the menu shows.
	/// </summary>
	public string SaveNew(Action<Game.GameData> onSave)
	{
		Game.GameData data = new Game.GameData();
		onSave(data);
		DateTime date = DateTime.FromBinary(data.main.startDate).AddDays(data.main.day);
		data.name = string.Format("{0} {1:HH:mm:ss}", LocaMgr.GetShortDate(date), DateTime.Now);

		int number = 1;
		foreach (SaveGame saveGame in SaveGames)
			number = Math.Max(number, FileNumber(saveGame.path) + 1);

		string path = Game.GameData.GetPath(string.Format("{0}{1:000}{2}", FILE_PREFIX, number, FILE_EXTENSION));
		using (StreamWriter writer = new StreamWriter(path, false))
		{
			serializer.Serialize(writer, data);
		}
		Application.CaptureScreenshot(ScreenshotPath(path));

		// The new file has the highest number, so the list stays sorted.
		saveGames.Add(new SaveGame { path = path, name = data.name });
		return data.name;
	}

	/// <summary>
	/// Reads save number index and loads the in-game scene named by the main menu. False when the
	/// file can't be read.
	/// </summary>
	public bool Load(int index)
	{
		MainMenu menu = (MainMenu)FindObjectOfType(typeof(MainMenu));
		if (index < 0 || index >= NumSaveGames || menu == null)
			return false;

		Game.GameData data;
		try
		{
			using (StreamReader reader = new StreamReader(SaveGames[index].path))
			{
				data = (Game.GameData)serializer.Deserialize(reader);
			}
		}
		catch (Exception e) when (e is IOException || e is InvalidOperationException)
		{
			Debug.LogWarning("Can't load " + SaveGames[index].path + ": " + e.Message);
			return false;
		}

		gameData = data;
		// Set before the scene starts, so the tutorial sees the saved choice in its Start.
		DisableTutorial = data.main.tutorialDisabled;
		Application.LoadLevel(menu.sceneIngame);
		return true;
	}

	public void DeleteGame(int index)
	{
		if (index < 0 || index >= NumSaveGames)
			return;

		File.Delete(SaveGames[index].path);
		File.Delete(ScreenshotPath(SaveGames[index].path));
		saveGames.RemoveAt(index);
	}

	public string GetSaveGameName(int index)
	{
		return SaveGames[index].name;
	}

	/// <summary>
	/// The screenshot taken with the save, read from its file and named by it; null when there is none.
	/// </summary>
	public Texture2D GetSaveGameScreenshot(int index)
	{
		SaveGame saveGame = SaveGames[index];
		string path = ScreenshotPath(saveGame.path);
		if (saveGame.screenshot == null && File.Exists(path))
		{
			saveGame.screenshot = new Texture2D(2, 2);
			saveGame.screenshot.LoadImage(File.ReadAllBytes(path));
			saveGame.screenshot.name = Path.GetFileName(path);
		}
		return saveGame.screenshot;
	}

	/// <summary>
	/// Drops the loaded game, so the next game started from the menu is a new one.
	/// </summary>
	public void BackToMainMenu()
	{
		gameData = null;
		Application.LoadLevel(SCENE_MAIN_MENU);
	}

	void ReadSaveGames()
	{
		saveGamesFolder = Application.persistentDataPath;
		saveGames = new List<SaveGame>();

		foreach (string file in Directory.GetFiles(saveGamesFolder, FILE_PREFIX + "*" + FILE_EXTENSION))
		{
			if (FileNumber(file) > 0)
				saveGames.Add(new SaveGame { path = file, name = ReadName(file) });
		}
		saveGames.Sort((a, b) => FileNumber(a.path).CompareTo(FileNumber(b.path)));
	}

	/// <summary>
	/// The screenshot's file beside the save's.
	/// </summary>
	static string ScreenshotPath(string path)
	{
		return Path.ChangeExtension(path, SCREENSHOT_EXTENSION);
	}

	/// <summary>
	/// The number in the file name, 0 for a file not named by SaveNew.
	/// </summary>
	static int FileNumber(string path)
	{
		string name = Path.GetFileNameWithoutExtension(path);
		int number;
		if (name.Length > FILE_PREFIX.Length && int.TryParse(name.Substring(FILE_PREFIX.Length), out number))
			return number;
		return 0;
	}

	/// <summary>
	/// Reads only the name at the start of the file; the file name stands in for a missing one.
	/// </summary>
	static string ReadName(string path)
	{
		try
		{
			using (XmlReader reader = XmlReader.Create(path))
			{
				if (reader.ReadToFollowing("name"))
					return reader.ReadElementContentAsString();
			}
		}
		catch (XmlException)
		{
		}
		return Path.GetFileNameWithoutExtension(path);
	}
}
