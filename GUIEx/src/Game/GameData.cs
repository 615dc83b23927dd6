using System.IO;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// One save game: Main fills it when saving and reads it back when a saved game starts;
	/// SaveGameManager writes it to a file and reads it from one.
	/// </summary>
	[System.Serializable]
	public class GameData
	{
		/// <summary>
		/// The name the load menu shows.
		/// </summary>
		public string name;
		public SaveGameData.SMain main;
		public SaveGameData.SCamera camera;
		public SaveGameData.SStorage[] storages;
		public SaveGameData.STaskManager taskManager;
		public SaveGameData.SVehicle[] vehicles;
		public SaveGameData.STutorial tutorial;

		/// <summary>
		/// Full path of a file in the folder where the game keeps its saves.
		/// </summary>
		public static string GetPath(string fileName)
		{
			return Path.Combine(Application.persistentDataPath, fileName);
		}
	}
}
