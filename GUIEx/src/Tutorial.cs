using UnityEngine;

/// <summary>
/// Leads a new player through steps. Each step shows its text "Tutorial.&lt;locaId&gt;" as a tutor
/// notification while the mentor talks, and ends when the game reports the step's trigger. Lives on
/// its own object, which is destroyed when the player declined the tutorial; the static calls then
/// do nothing.
/// </summary>
public class Tutorial : MonoBehaviour
{
	[System.Serializable]
	public class Step
	{
		/// <summary>
		/// Key suffix of the text: "Tutorial.&lt;locaId&gt;".
		/// </summary>
		public string locaId;
		/// <summary>
		/// The report that ends this step.
		/// </summary>
		public TutorialTrigger trigger;

		public Step(string locaId, TutorialTrigger trigger)
		{
			this.locaId = locaId;
			this.trigger = trigger;
		}
	}

	const string HINT_IMPACT = "VehicleImpact";
	const string HINT_LEFT_STREET = "LeftStreet";
	/// <summary>
	/// Seconds the mentor talks for each text.
	/// </summary>
	const float TALK_DURATION = 3f;

	public Step[] steps =
	{
		new Step("Welcome", TutorialTrigger.ActiveContracts),
		new Step("Pickup", TutorialTrigger.ContainerPickup),
		new Step("Drop", TutorialTrigger.ContainerDrop),
		new Step("FinishTasks", TutorialTrigger.CanFinishDay),
		new Step("NextDay", TutorialTrigger.NextDay),
		// The first contract keeps the freight market closed until its containers have left.
		new Step("Departure", TutorialTrigger.CanFinishDay),
		new Step("NextDay", TutorialTrigger.NextDay),
		new Step("FreightMarket", TutorialTrigger.FreightMarket),
		new Step("AcceptContract", TutorialTrigger.AcceptContract),
		new Step("Purchase", TutorialTrigger.Purchase),
	};
	/// <summary>
	/// Optional portrait drawn while the tutorial runs.
	/// </summary>
	public Mentor mentor;

	static Tutorial instance;

	int step;
	/// <summary>
	/// The current step's text is shown in the next Update, after the frame's other reports (a new
	/// day clears the notifications after reporting NextDay, and a loaded game sets the step after
	/// Start).
	/// </summary>
	bool showStep;
	bool impactShown;
	bool leftStreetShown;

	bool IsRunning
	{
		get { return step < steps.Length; }
	}

	public static void OnTrigger(TutorialTrigger trigger, Object reference = null)
	{
		if (instance == null || !instance.IsRunning)
			return;

		if (instance.steps[instance.step].trigger == trigger)
		{
			++instance.step;
			instance.showStep = true;
		}
		else if (trigger == TutorialTrigger.NextDay)
		{
			// The new day clears the notifications: the current step's text is shown again.
			instance.showStep = true;
		}
	}

	public static void OnVehicleImpact()
	{
		if (instance != null && !instance.impactShown)
		{
			instance.impactShown = true;
			instance.Say(HINT_IMPACT);
		}
	}

	public static void OnLeftStreet()
	{
		if (instance != null && !instance.leftStreetShown)
		{
			instance.leftStreetShown = true;
			instance.Say(HINT_LEFT_STREET);
		}
	}

	/// <summary>
	/// Draws the mentor above the notifications while the tutorial runs.
	/// </summary>
	public static void ShowGUI()
	{
		if (instance == null || instance.mentor == null || !instance.IsRunning)
			return;

		Vector2 size = instance.mentor.Size;
		Rect notifications = Notifier.Instance.CurrentRect;
		float bottom = notifications.height > 0f ? notifications.y : Screen.height;
		instance.mentor.DrawMentor(new Rect(Screen.width - size.x, bottom - size.y, size.x, size.y));
	}

	public static void OnGameLoaded(ref SaveGameData.STutorial data)
	{
		if (instance == null)
			return;

		instance.step = data.step;
		instance.impactShown = data.impactShown;
		instance.leftStreetShown = data.leftStreetShown;
		instance.showStep = true;
	}

	public static void OnGameSave(ref SaveGameData.STutorial data)
	{
		if (instance == null)
			return;

		data.step = instance.step;
		data.impactShown = instance.impactShown;
		data.leftStreetShown = instance.leftStreetShown;
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// Main removes the tutorial of a loaded game itself (its OnGameLoaded may already have asked
		// for a text); a new game only has the menu's choice.
		if (SaveGameManager.Instance != null && SaveGameManager.Instance.DisableTutorial)
		{
			instance = null;
			showStep = false;
			Destroy(gameObject);
			return;
		}
		showStep = true;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	void Update()
	{
		if (!showStep)
			return;

		showStep = false;
		// Only the current step's text stays in the list.
		Notifier.Instance.Clear<Notifications.Tutor>(null, null);
		if (IsRunning)
		{
			Say(steps[step].locaId);
		}
		else if (mentor != null)
		{
			mentor.SetVisible(false);
		}
	}

	void Say(string locaId)
	{
		Notifications.Tutor.Create(locaId);
		if (mentor != null)
			mentor.Talk(TALK_DURATION);
	}
}
