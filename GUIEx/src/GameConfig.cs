/*
 * Scene-wide tuning values reached through a static Instance set in Awake and cleared in
 * OnDestroy, so the static helpers work only while a GameConfig object is alive. Nested
 * serializable classes group contract payment, difficulty change, per-storage countdown and
 * per-difficulty money settings. The stored difficulty index picks which DifficultySettings entry
 * scales earnings, and the version label is measured once and then drawn at an anchor.
 */
using UnityEngine;

public class GameConfig : MonoBehaviour {

	[System.Serializable]
	public class ContractPayment {
		public int		contractBase = 500;
		public int		zeroDayStorage = 500;	// Base storage price
		public int		storagePerDay = 200;	// Extra storage per awaited day
		public int		storageChange = 100;
		public int		earlyDelivery = 5;		// Max days below which we get extra bonus
		public float	earlyDeliveryBonus = 0.2f;	// Additive bonus percentage
		public float	conditionBonus = 0.15f;	// Additive bonus percentage
		public float	timerBonus = 2.5f;		// Timer countdown factor
		public float	preciousBonus = 3.0f;	// Multiplication factor on storage cost if precious is true
		public float	specialContractFine = 0.65f;	// Multiplication factor if storage violated for special contracts
	}

	[System.Serializable]
	public class DifficultyChange {
		public float	perContract = 0.1f;		// Additive change
		public float	perDay = 0.05f;			// Additive change
		public float	decayZeroContracts = 0.03f;	// Decay if we don't have contracts scheduled
	}

	[System.Serializable]
	public class CountdownSettings {
		public Storage.Type	storageType;
		public float	secondsPerContainer = 120.0f;
	}

	[System.Serializable]
	public class DifficultySettings {
		public string	name;
		public float	moneyScale = 1.0f;
	}

	public static GameConfig			Instance { get; private set; }

	public float						accelerationButtonScale = 2.0f;
	public float						containerPositionTolerance = 0.75f;
	public float						containerRotationTolerance = 3.0f;
	public float						containerHookBreakForce = 1000.0f;
	public float						containerHookBreakTorque = 1000.0f;
	public float						negativeCashScale = 0.9f;
	public float						offStreetPenaltyTime = 5.0f;
	public float						offStreetSafeTime = 5.0f;
	public float						vehicleCollisionVelocitySq = 100.0f;
	public ContractPayment				contractPayment;
	public DifficultyChange				difficultyChange;
	public CountdownSettings[]			countdownSettings;
	public DifficultySettings[]			difficultySettings;

	public static string VERSION = "1.0.1678";

	private int							currentDifficulty;
	private static GUIContent			contentVersion;
	private static Vector2				sizeVersion;

	void Awake() {
		GameConfig.Instance = this;

		// Defaults to index 1 when no preference is saved; it must stay within difficultySettings,
		// which AdjustEarnings indexes directly.
		this.currentDifficulty = PlayerPrefs.GetInt("Difficulty", 1);
	}

	void OnDestroy() {
		GameConfig.Instance = null;
	}

	public static void DrawVersionNr() {
		DrawVersionNr(TextAnchor.UpperCenter);
	}

	public static void DrawVersionNr(TextAnchor anchor) {
		// The label content and its size are built on the first call and reused, so the size
		// reflects the GUI skin active at that moment.
		if (contentVersion == null) {
			contentVersion = new GUIContent(GameConfig.VERSION);
			sizeVersion = GUI.skin.label.CalcSize(contentVersion);
		}
		Rect rect = new Rect(0, 0, sizeVersion.x, sizeVersion.y);
		ToolFunctions.SetAnchor(ref rect, anchor);
		GUI.Label(rect, contentVersion);
	}

	/// <summary>
	/// Leaves money unchanged when no GameConfig exists.
	/// </summary>
	public static void AdjustEarnings(ref int money) {
		if (Instance != null) {
			money = Instance.AdjustEarnings(money);
		}
	}

	public int AdjustEarnings(int money) {
		DifficultySettings settings = this.difficultySettings[this.currentDifficulty];
		// For example, 500 with moneyScale 1.5 gives 750.
		return Mathf.RoundToInt(money * settings.moneyScale);
	}

	public float GetCountdownTime(Storage.Type storageType, int numContainer) {
		// The first entry whose storage type matches wins; with 120 seconds per container and 3
		// containers the countdown is 360 seconds. Without a match, 120 seconds per container is
		// used.
		for (int i = 0; i < countdownSettings.Length; i++) {
			if (countdownSettings[i].storageType == storageType) {
				return countdownSettings[i].secondsPerContainer * numContainer;
			}
		}

		return 120.0f * numContainer;
	}
}
