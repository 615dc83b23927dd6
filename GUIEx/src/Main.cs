/*
 * Runs the top-level game session in Unity. Awake wires up the scene's managers, Start begins
 * either a new game or one restored from SaveGameManager, and the explicitly implemented
 * IGameInterface exposes state and actions to the UI. Each frame Update handles leaving or
 * boarding a vehicle, switches the free camera on or off and works out the day state, while OnGUI
 * draws the HUD and runs a throttled mouse raycast whose result Update reads. Purchases, contract
 * cancels, vehicle resets and exit store a pending target in a field and finish in a modal-dialog
 * callback. A day change runs DoDayChange, which settles cash and shows finance, then SunHasRisen
 * once the skydome reaches sunrise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using GUIEx;

public class Main : MonoBehaviour, IGameInterface
{
	public GUISkin skin;
	/// <summary>
	/// Awake copies these into buildings from index 1, and loading matches saved entries by
	/// GameObject name through FindByName, which returns the first match.
	/// </summary>
	public Storage[] storageList;
	/// <summary>
	/// Used only by a new game; a loaded game takes its cash from the save.
	/// </summary>
	public int startCash = 500000;
	public Transform nonParkingAreaFolder;

	/// <summary>
	/// Seconds between mouse raycasts in TraceMouseOver.
	/// </summary>
	private const float TRACE_INTERVAL = 0.2f;

	/// <summary>
	/// A new game starts at 1, and dates are startDate plus this many days, so day 1 already shows
	/// the day after startDate.
	/// </summary>
	uint currentDay;
	/// <summary>
	/// Derived from the current date by UpdateCurrentDate and handed to the task manager when it
	/// initializes or begins a day.
	/// </summary>
	uint taskBaseId;
	System.DateTime startDate;
	string currentDate;
	DayState dayState;
	/// <summary>
	/// True while the end-of-day finance view is shown; it replaces the building windows until
	/// DrawFinance returns false.
	/// </summary>
	bool showFinance;

	long cash;
	GUIContent currentCash;
	/// <summary>
	/// Zero means no debt limit is active; a negative value is the lowest cash allowed before game
	/// over, set by UpdateCurrentCash.
	/// </summary>
	long maxNegativeCash;

	WelcomeScreen welcomeScreen;
	CameraControl cameraControl;
	PlayerController playerController;
	TaskManager taskManager;
	MainUI mainUI;
	ContainerUI containerUI;
	VehicleList vehicleList;

	AdministrationBuilding administration;
	Building[] buildings;
	NonParkingArea[] nonParkingAreas;

	string saveGameName;
	/// <summary>
	/// Seconds left to show the saved-game banner; counted down in OnGUI.
	/// </summary>
	float showSaveGameName;
	/// <summary>
	/// True from DoDayChange until SunHasRisen; it blocks saving, building windows, trace info and
	/// the tutorial GUI.
	/// </summary>
	bool dayIsChanging;
	Skydome skydome;
	FlyCam flyCam;

	/// <summary>
	/// Update computes this anew each frame; unfinished tasks together with misplaced containers
	/// give the combined value, and the no-parking check runs only when both are fine.
	/// </summary>
	public enum DayState
	{
		Invalid,
		Ok,
		UnfinishedTasks,
		ContainerMisplaced,
		NoParkingZone,
		UnfinishedAndMisplaced,
	}

	// IGameInterface
	uint IGameInterface.Day { get { return currentDay; } }
	string IGameInterface.Date { get { return currentDate; } }
	DayState IGameInterface.DayState { get { return dayState; } }
	GUIContent IGameInterface.Cash { get { return currentCash; } }
	bool IGameInterface.IsCashNegative { get { return cash < 0; } }
	string IGameInterface.Difficulty { get { return taskManager.Difficulty; } }
	IList<Logic.Contract> IGameInterface.AvailableContracts { get { return taskManager.AvailableContracts; } }
	IList<Logic.Contract> IGameInterface.ActiveContracts { get { return taskManager.ActiveContracts; } }
	IRolloutElement[] IGameInterface.Buildings { get { return buildings; } }

	void IGameInterface.ChangeDay()
	{
		DoDayChange();
	}

	/// <summary>
	/// Returns whether the view moved: the free camera jumps to the position, or while driving the
	/// view-target list focuses the target; otherwise false.
	/// </summary>
	bool IGameInterface.FocusCamera(IViewTarget target, Vector3 position)
	{
		if (cameraControl.enabled)
		{
			return cameraControl.SetTarget(position);
		}
		else if (playerController.IsControllingVehicle && ViewTargetList.Instance != null && target != null)
		{
			return ViewTargetList.Instance.SetFocus(target);
		}
		return false;
	}

	void IGameInterface.ShowContracts()
	{
		mainUI.OpenContracts(this);
	}

	void IGameInterface.ControlVehicle(VehicleControl vehicle)
	{
		playerController.SetVehicle(vehicle);
	}

	VehicleControl resetVehicle;
	/// <summary>
	/// Asks for confirmation only when a spawn lot is free and otherwise does nothing. The vehicle
	/// waits in resetVehicle until OnResetVehicleDialog runs.
	/// </summary>
	void IGameInterface.ResetVehicle(VehicleControl vehicle)
	{
		if (vehicleList.HasFreeSpawnPosition())
		{
			resetVehicle = vehicle;
			string str = LocaMgr.Format("Text.ConfirmResetVehicle", resetVehicle.description.Name);
			UI.ModalDialog.Show(str, UI.ModalDialog.ButtonState.YesNo, OnResetVehicleDialog);
		}
	}

	void IGameInterface.ExitGame()
	{
		UI.ModalDialog.Show(LocaMgr.GetLocaText("Menu.Sure"), UI.ModalDialog.ButtonState.YesNo, OnExitDialog);
	}

	bool IGameInterface.CanSave
	{
		// Saving needs all containers placed and no day change in progress.
		get { return taskManager.ContainersPlaced && !dayIsChanging; }
	}

	void IGameInterface.Save()
	{
		if (SaveGameManager.Instance != null)
		{
			// SaveNew calls OnGameSave to fill the data; the returned name is shown for five
			// seconds, and clearing contentSaveGame makes OnGUI rebuild the banner text.
			saveGameName = SaveGameManager.Instance.SaveNew(OnGameSave);
			showSaveGameName = 5.0f;
			contentSaveGame = null;
		}
	}

	void IGameInterface.AcceptContract(Logic.Contract contract)
	{
		taskManager.AcceptContract(contract);
	}

	void IGameInterface.UpdateSchedule(Logic.Contract contract, bool add)
	{
		taskManager.UpdateSchedule(contract, add);
	}

	Logic.Contract cancelContract;
	void IGameInterface.CancelContract(Logic.Contract contract)
	{
		// The contract waits here for the dialog; OnCancelContract does the actual cancel.
		cancelContract = contract;
		string message = LocaMgr.GetLocaText("Text.ConfirmCancelContract");
		UI.ModalDialog.Show(message, UI.ModalDialog.ButtonState.YesNo, OnCancelContract);
	}

	bool IGameInterface.CanAfford(int cost)
	{
		return cost <= cash;
	}

	/// <summary>
	/// Only one purchase can be pending; each Purchase overload overwrites it, and
	/// OnPurchaseDialogResult clears both fields whatever the answer.
	/// </summary>
	IPurchaseable objectToPurchase;
	UnityEngine.Object purchaseReference;

	void IGameInterface.Purchase(Storage storage)
	{
		// An enabled storage counts as already bought and is not offered again; a cost above
		// current cash also returns without a dialog.
		if (storage.enabled)
			return;
		if (storage.BaseCost > cash)
			return;

		objectToPurchase = storage;
		string str = LocaMgr.Format("Text.ConfirmPurchase", storage.description.Name, storage.BaseCost);
		UI.ModalDialog.Show(str, UI.ModalDialog.ButtonState.YesNo, OnPurchaseDialogResult);
	}

	void IGameInterface.Purchase(StackHolder stackHolder)
	{
		if (stackHolder.enabled)
			return;
		if (stackHolder.Cost > cash)
			return;

		objectToPurchase = stackHolder;
		string str = LocaMgr.Format("Text.ConfirmPurchase", stackHolder.ParentStorage.description.Name, stackHolder.Cost);
		UI.ModalDialog.Show(str, UI.ModalDialog.ButtonState.YesNo, OnPurchaseDialogResult);
	}

	void IGameInterface.Purchase(VehicleControl vehicle)
	{
		if (vehicle.cost > cash)
			return;
		if (!vehicleList.HasFreeSpawnPosition())
			return;
		// Vehicles are bought through the vehicle list with the chosen vehicle as
		// purchaseReference; the other overloads leave that reference null.
		objectToPurchase = vehicleList;
		purchaseReference = vehicle;
		string str = LocaMgr.Format("Text.ConfirmPurchase", vehicle.description.Name, vehicle.cost);
		UI.ModalDialog.Show(str, UI.ModalDialog.ButtonState.YesNo, OnPurchaseDialogResult);
	}

	void IGameInterface.OpenContextMenu(IRolloutElement element)
	{
		// Offers the element to each enabled building in buildings order and stops at the first
		// whose OpenWindow returns true.
		for (int i = 0; i < buildings.Length; ++i)
		{
			if (buildings[i].enabled)
			{
				if (buildings[i].OpenWindow(element, this))
					break;
			}
		}
	}

	bool IGameInterface.IsVehicleLotFree()
	{
		return vehicleList.HasFreeSpawnPosition();
	}

	string IGameInterface.FormatDate(uint day)
	{
		System.DateTime date = startDate.AddDays(day);
		return LocaMgr.GetShortDate(date);
	}

	int IGameInterface.VehicleCosts
	{
		get { return vehicleList != null ? vehicleList.CollectDailyCosts() : 0; }
	}

	void IGameInterface.GetContainerSpace(out int numContainer, out int totalSlots)
	{
		Storage.GetContainerSpace(out numContainer, out totalSlots);
	}

	// Mono
	void Awake()
	{
		// Every log message goes to HandleLog, which reacts only to exceptions and asserts.
		Application.RegisterLogCallback(HandleLog);
		VehicleControl.InvalidateLocationList();
		
		welcomeScreen = GetComponent<WelcomeScreen>();
		cameraControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
		// The free camera starts enabled; Update later toggles it against vehicle control.
		cameraControl.enabled = true;
		playerController = (PlayerController)FindObjectOfType(typeof(PlayerController));
		mainUI = (MainUI)FindObjectOfType(typeof(MainUI));
		containerUI = (ContainerUI)FindObjectOfType(typeof(ContainerUI));
		taskManager = (TaskManager)FindObjectOfType(typeof(TaskManager));
		vehicleList = (VehicleList)FindObjectOfType(typeof(VehicleList));

		administration = (AdministrationBuilding)FindObjectOfType(typeof(AdministrationBuilding));

		// Index 0 is always the administration building. The storages follow in storageList order,
		// then the vehicle list.
		buildings = new Building[storageList.Length + 2];
		buildings[0] = administration;
		storageList.CopyTo(buildings, 1);
		buildings[buildings.Length - 1] = vehicleList;

		// Each NonParkingArea under this folder is checked by Update for parked vehicles.
		nonParkingAreas = nonParkingAreaFolder.GetComponentsInChildren<NonParkingArea>();

		skydome = (Skydome)FindObjectOfType(typeof(Skydome));
		dayIsChanging = false;

		flyCam = (FlyCam)FindObjectOfType(typeof(FlyCam));
		if (flyCam != null)
		{
			flyCam.enabled = false;
		}
	}

	void Start()
	{
		// A loaded game restores the task manager inside OnGameLoaded and skips the welcome
		// screen; a new game initializes tasks below, after InitializeNewGame has set the day and
		// task base id it needs.
		if (SaveGameManager.HasSaveGame)
		{
			OnGameLoaded(SaveGameManager.Instance.GameData);
			welcomeScreen = null;
		}
		else
		{
			InitializeNewGame();
		}
		
		// Starts with no controlled vehicle, so the free camera is active.
		playerController.SetVehicle(null);

		if (!SaveGameManager.HasSaveGame)
		{
			taskManager.Initialize(taskBaseId, currentDay, storageList);
		}

		// The administration building is available only while the task manager has no custom
		// contracts; SunHasRisen repeats this each day.
		administration.SetAvailable(!taskManager.HasCustomContracts);

		showFinance = false;
	}

	void InitializeNewGame()
	{
		// A new game's calendar starts from the real current date.
		startDate = System.DateTime.Now;
		currentDay = 1;
		dayState = DayState.Ok;
		UpdateCurrentDate();

		cash = startCash;
		maxNegativeCash = 0;
		UpdateCurrentCash();

		for (int i = 0; i < storageList.Length; ++i)
		{
			// Storages begin their first day here; a loaded game calls OnDayBegin per storage in
			// OnGameLoaded instead.
			storageList[i].OnDayBegin(this);
		}
	}

	void Update()
	{
		bool leaveVehicle = false;
		// Either the Back button or the player controller's own request leaves the vehicle, after
		// which the camera jumps to where it stands.
		if (Input.GetButtonUp("Back"))
		{
			leaveVehicle = true;
		}
		else if (playerController.LeaveVehicle)
		{
			leaveVehicle = true;
		}

		if (playerController.IsControllingVehicle && leaveVehicle)
		{
			VehicleControl vc = playerController.SetVehicle(null);
			if (vc != null)
			{
				cameraControl.SetTarget(vc.Position);
			}
		}

		// Keeps the free camera enabled exactly when no vehicle is controlled.
		if (playerController.IsControllingVehicle && cameraControl.enabled)
		{
			cameraControl.enabled = false;
		}
		else if (!playerController.IsControllingVehicle && !cameraControl.enabled)
		{
			cameraControl.enabled = true;
		}

		// The no-parking flag and day state are reset each frame and set again below, so they
		// follow the current situation.
		playerController.NoParking = false;
		dayState = DayState.Ok;
		if (!taskManager.AllTasksFinished && !taskManager.ContainersPlaced)
		{
			dayState = DayState.UnfinishedAndMisplaced;
		}
		else if (!taskManager.AllTasksFinished)
		{
			dayState = DayState.UnfinishedTasks;
		}
		else if (!taskManager.ContainersPlaced)
		{
			dayState = DayState.ContainerMisplaced;
		}
		else
		{
			// check for cars in no parking areas
			for (int i = 0; i < nonParkingAreas.Length; ++i)
			{
				if (!nonParkingAreas[i].IsEmpty)
				{
					dayState = DayState.NoParkingZone;
					playerController.NoParking = true;
					break;
				}
			}
		}


		// mouseOverVehicle comes from the throttled raycast in TraceMouseOver; a left click not
		// discarded by the HUD boards the vehicle owning the hit transform.
		if (!playerController.IsControllingVehicle && mouseOverVehicle != null && Input.GetMouseButtonUp(0) && !HUDHelper.DiscardMouseClick)
		{
			VehicleControl vc = ToolFunctions.GetComponentInParent<VehicleControl>(mouseOverVehicle);
			if (vc != null)
			{
				playerController.SetVehicle(vc);
				mouseOverVehicle = null;
			}

			// split mouse up event
			if (Event.current != null)
			{
				// Marks the current GUI event as used so the same mouse-up is not handled again.
				Event.current.Use();
			}
		}
    }

	void DumpGameState()
	{
		StringBuilder str = new StringBuilder();
		str.AppendFormat("GameState Day: {0}", currentDay);
		str.AppendLine();
		str.AppendFormat("Cash: {0}", cash);
		str.AppendLine();
		str.AppendLine();

		for (int i = 0; i < storageList.Length; ++i)
		{
			Storage storage = storageList[i];
			str.AppendFormat("Storage: {0} enabled={1}", storage.name, storage.enabled);
			str.AppendLine();

			for (int s = 0; s < storage.StackHolder.Count; ++s)
			{
				StackHolder sh = storage.StackHolder[s];
				str.AppendFormat(" Stack: {0} enabled={1} ({2}/{3})", sh.name, sh.enabled, sh.Count, sh.Capacity);
				str.AppendLine();
			}
			str.AppendLine();

			for (int q = 0; q < storage.QueueHolder.Count; ++q)
			{
				QueueHolder qh = storage.QueueHolder[q];
				str.AppendFormat(" Queue: {0} enabled={1} ({2}/{3})", qh.name, qh.enabled, qh.Count, qh.Capacity);
				str.AppendLine();
			}

			str.AppendLine();
			str.AppendLine();
		}

		str.AppendLine();
		taskManager.DumpActiveContracts(str);
		

		// The name holds the day and whole seconds since level load; a second dump in the same
		// second overwrites the first, since the writer does not append.
		string path = Game.GameData.GetPath(string.Format("GameState_{0}_{1}.txt", currentDay, Mathf.FloorToInt(Time.timeSinceLevelLoad)));
		StreamWriter outStream = new StreamWriter(path, false);
		outStream.Write(str.ToString());
		outStream.Close();
	}
	void OnGUI()
	{
		GUI.skin = skin;
		GUI.enabled = true;
		GUI.depth = MainUI.DEPTH_DEFAULT;

		// While the welcome screen shows nothing else is drawn; it is dropped once Show returns
		// false.
		if (welcomeScreen != null)
		{
			if (!welcomeScreen.Show())
			{
				welcomeScreen = null;
			}
			return;
		}

		if (HUDHelper.DisableHUD)
			return;

		// split mouse click event
		if (Event.current.button > 0 &&
			Event.current.type != EventType.Repaint &&
			Event.current.type != EventType.Layout)
		{
			// Consumes every non-left mouse event other than Repaint and Layout, so later GUI code
			// only reacts to left clicks.
			Event.current.Use();
		}

		if (UI.ModalDialog.Instance != null)
		{
			UI.ModalDialog.Instance.Draw();
		}

		bool drawFullUI = true;
	
		// The raycast runs from OnGUI; Update reads its result on a later frame.
		TraceMouseOver();
		if (playerController.IsControllingVehicle)
		{
			playerController.DrawGUI();
			if (mainUI != null)
				mainUI.DrawVehicleUI(this);
		}
		else if(mainUI != null)
		{
			if (showFinance)
			{
				if (!mainUI.DrawFinance())
				{
					showFinance = false;
				}
			}
			else if (!dayIsChanging)
			{
				// Building windows draw only in free-camera mode, with the finance view closed and
				// no day change running.
				for (int i = 0; i < buildings.Length; ++i)
				{
					buildings[i].DrawGUI(this);
				}
			}
		}

		if (!HUDHelper.Exclusive)
		{
			if (!dayIsChanging)
			{
				containerUI.ShowTraceInfo(currentDay, this);
			}
			else
			{
				// During a day change the game UI is drawn in its reduced form.
				drawFullUI = false;
			}
		}

		if (!playerController.IsControllingVehicle)
		{
			mainUI.DrawGameUI(drawFullUI, this);

			if (showSaveGameName > 0.0f)
			{
				// OnGUI runs for several events per frame, so the banner timer counts down only on
				// Repaint, once per frame.
				if (Event.current.type == EventType.Repaint)
					showSaveGameName -= Time.deltaTime;
				if (contentSaveGame == null)
				{
					// Built once per save and cached with its size, which centers the box at the
					// top of the screen.
					contentSaveGame = new GUIContent("Saved:" + saveGameName);
					sizeSaveGame = GUI.skin.box.CalcSize(contentSaveGame);
				}
				Rect saveGameBox = new Rect(0, 0, sizeSaveGame.x, sizeSaveGame.y);
				saveGameBox.x = 0.5f * (Screen.width - saveGameBox.width);
				GUI.Box(saveGameBox, contentSaveGame);
			}
		}

		if (!dayIsChanging)
		{
			Tutorial.ShowGUI();
		}
	}

	float traceTimer = 0.0f;
	GUIContent contentSaveGame;
	Vector2 sizeSaveGame;
	Transform mouseOverVehicle = null;
	void TraceMouseOver()
	{
		if (traceTimer > 0.0f)
		{
			// Throttles the raycast to one per TRACE_INTERVAL; adding the interval rather than
			// setting it keeps leftover time. Since this runs from OnGUI, the timer drops on each
			// OnGUI call.
			traceTimer -= Time.deltaTime;
		}
		else
		{
			// Cleared on each trace so a vehicle no longer under the mouse can't be clicked.
			mouseOverVehicle = null;
			int mask = Container.MaskLayer;
			mask = mask | VehicleControl.MaskLayer;
			RaycastHit hit;
			Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
			// One ray covers containers and vehicles: a vehicle hit sets mouseOverVehicle, any
			// other hit goes to the container UI, and a miss or a mouse over the HUD clears the
			// trace info.
			if (!HUDHelper.IsMouseOverHUD && Physics.Raycast(r, out hit, float.MaxValue, mask))
			{
				if (hit.collider.gameObject.layer == VehicleControl.Layer)
				{
					mouseOverVehicle = hit.transform;
				}
				else
				{
					containerUI.SetTraceResult(hit);
				}
			}
			else
			{
				containerUI.ResetTraceInfo();
			}

			traceTimer += TRACE_INTERVAL;
		}
	}

	void DoDayChange()
	{
		// All windows close first so nothing stays open across the day change.
		mainUI.CloseContracts();
		containerUI.ResetTraceInfo();

		for (int i = 0; i < buildings.Length; ++i)
		{
			buildings[i].CloseWindow();
		}

		for (int i = 0; i < storageList.Length; ++i)
		{
			storageList[i].OnDayEnd();
		}

		// Cash before the day's payments goes to the finance view. Example: 1000 cash, 300 from
		// finished contracts and 120 vehicle costs leave 1180, and the view gets 1000 to compare.
		long tempCash = cash;
		System.Collections.Generic.List<Logic.Contract> finishedContracts = new System.Collections.Generic.List<Logic.Contract>();
		cash += taskManager.OnDayEnd(finishedContracts);
		cash -= vehicleList.CollectDailyCosts();
		UpdateCurrentCash();

		showFinance = true;
		// The finance view is built before the finished contracts get OnRemove and are dropped.
		mainUI.CreateFinance(this, finishedContracts, tempCash);
		for (int i = 0; i < finishedContracts.Count; ++i)
		{
			finishedContracts[i].OnRemove(false);
			finishedContracts[i] = null;
		}
		finishedContracts.Clear();
		finishedContracts = null;

		// The day advances only when the skydome reaches sunrise and calls SunHasRisen; until then
		// dayIsChanging stays true.
		skydome.FastForward(Skydome.DayTime.Sunrise, SunHasRisen);
		dayIsChanging = true;
	}

	void SunHasRisen()
	{
		Tutorial.OnTrigger(TutorialTrigger.NextDay, null);
		// Incremented before UpdateCurrentDate, so the new task base id is ready for OnDayBegin
		// below.
		currentDay += 1;
		UpdateCurrentDate();
		mainUI.SetNewDay(currentDate);

		Notifications.Task.CreateNewDay(this);

		taskManager.OnDayBegin(taskBaseId, currentDay, storageList);
		administration.SetAvailable(!taskManager.HasCustomContracts);
		// One notification per day: tasks due, no contracts at all (whose callback opens the
		// administration window), or contracts but no tasks today.
		if (taskManager.HasTasksToday)
		{
			Tutorial.OnTrigger(TutorialTrigger.TasksAvailable, null);
		}
		else if (taskManager.ActiveContracts.Count == 0)
		{
			Notifications.Task.CreateNoContracts(OnNoContractsCallback);
		}
		else
		{
			Notifications.Task.CreateNoTasks();
		}

		for (int i = 0; i < storageList.Length; ++i)
		{
			storageList[i].OnDayBegin(this);
		}

		WeatherControl wc = (WeatherControl)FindObjectOfType(typeof(WeatherControl));
		if (wc != null)
			wc.SetNextWeather();

		dayIsChanging = false;
	}

	void OnNoContractsCallback(Notifications.Base notification)
	{
		administration.OpenWindow(administration, this);
	}

	void UpdateCurrentDate()
	{
		// Same offset as FormatDate: day n shows startDate plus n days.
		System.DateTime current = startDate.AddDays(currentDay);
		currentDate = LocaMgr.GetShortDate(current);

		// create new task_base_id
		taskBaseId = (uint)(100 * current.Day);
		// With the line above: day 7 of month 4 gives 700 + 40000 plus 1000000 times the year,
		// leaving the two lowest digits zero.
		taskBaseId += (uint)(10000 * current.Month);
		taskBaseId += (uint)(1000000 * current.Year);
	}
	void UpdateCurrentCash()
	{
		currentCash = new GUIContent(LocaMgr.Format("Text.Currency", cash));
		// The limit is set once, on the first dip below zero: the worth of owned storages, holders
		// and vehicles times negativeCashScale, cut to whole thousands and negated. Example: worth
		// 123456 at a scale of 0.5 gives 61728, then 61, then -61000.
		if (maxNegativeCash == 0 && cash < 0)
		{
			maxNegativeCash = EvaluateWealth();
			maxNegativeCash = Mathf.RoundToInt(GameConfig.Instance.negativeCashScale * maxNegativeCash);
			maxNegativeCash /= 1000;
			maxNegativeCash *= -1000;

			// The warning shows only while cash is within the new limit; if it already falls
			// below, the game-over check further down fires instead.
			if (cash >= maxNegativeCash)
				UI.ModalDialog.Show(LocaMgr.Format("Text.NegativeCash", maxNegativeCash));
		}
		else if (maxNegativeCash < 0 && cash >= 0)
		{
			// Back at zero or above, the limit is dropped, so the next dip computes it again from
			// current worth.
			maxNegativeCash = 0;
		}

		if (maxNegativeCash < 0)
			currentCash.tooltip = LocaMgr.Format("Tooltip.MaxNegative", maxNegativeCash);
		else
			currentCash.tooltip = string.Empty;

		// With -61000 as limit, cash of -61000 is still allowed and -61001 ends the game.
		if (maxNegativeCash < 0 && cash < maxNegativeCash)
		{
			UI.ModalDialog.Show(LocaMgr.GetLocaText("Text.GameOver"), UI.ModalDialog.ButtonState.Ok, OnGameOverCallback);
		}
	}

	void OnGameOverCallback(UI.ModalDialog.Result result, int userData)
	{
		// Any answer returns to the main menu.
		if (SaveGameManager.Instance != null)
		{
			SaveGameManager.Instance.BackToMainMenu();
		}
	}

	void OnGameLoaded(Game.GameData data)
	{
		// The date is restored first so the task base id is set, and cash with its saved limit
		// before UpdateCurrentCash checks it.
		Logic.ContainerInstance.nextContainerId = data.main.nextContainerId;
		startDate = System.DateTime.FromBinary(data.main.startDate);
		currentDay = data.main.day;
		UpdateCurrentDate();

		cash = data.main.cash;
		maxNegativeCash = data.main.maxNegative;
		UpdateCurrentCash();

		cameraControl.OnGameLoaded(ref data.camera);
		SaveGameManager.Instance.DisableTutorial = data.main.tutorialDisabled;
		if (SaveGameManager.Instance.DisableTutorial)
		{
			Tutorial t = (Tutorial)FindObjectOfType(typeof(Tutorial));
			if( t != null)
			{
				UnityEngine.Object.Destroy(t.gameObject);
				t = null;
			}
		}

		// Storages get their saved data in two passes, with the flag false before the task manager
		// loads and true after; saved entries with no storage of that name are skipped, and only
		// matched storages begin the day.
		for (int i = 0; i < data.storages.Length; ++i)
		{
			Storage s = FindByName(data.storages[i].name);
			if (s != null)
			{
				s.OnGameLoaded(ref data.storages[i], false);
			}
		}

		taskManager.OnGameLoaded(ref data.taskManager, currentDay, storageList);

		for (int i = 0; i < data.storages.Length; ++i)
		{
			Storage s = FindByName(data.storages[i].name);
			if (s != null)
			{
				s.OnGameLoaded(ref data.storages[i], true);
				s.OnDayBegin(this);
			}
		}

		vehicleList.LoadVehicles(data.vehicles);
		Tutorial.OnGameLoaded(ref data.tutorial);
	}

	void OnGameSave(Game.GameData data)
	{
		data.main.nextContainerId = Logic.ContainerInstance.nextContainerId;
		data.main.startDate = startDate.ToBinary();
		data.main.day = currentDay;
		data.main.cash = cash;
		data.main.maxNegative = maxNegativeCash;
		data.main.tutorialDisabled = SaveGameManager.Instance.DisableTutorial;

		cameraControl.OnGameSave(ref data.camera);

		// Each entry's name is stored so FindByName can match it on load.
		data.storages = new SaveGameData.SStorage[storageList.Length];
		for (int i = 0; i < storageList.Length; ++i)
		{
			data.storages[i].name = storageList[i].name;
			storageList[i].OnGameSave(ref data.storages[i]);
		}

		taskManager.OnGameSave(ref data.taskManager);
		data.vehicles = vehicleList.GetVehicles();
		Tutorial.OnGameSave(ref data.tutorial);
	}

	Storage FindByName(string name)
	{
		for (int i = 0; i < storageList.Length; ++i)
		{
			if( storageList[i].name == name)
			{
				return storageList[i];
			}
		}

		return null;
	}

	void OnPurchaseDialogResult(UI.ModalDialog.Result result, int userData)
	{
		if (result == UI.ModalDialog.Result.Yes && objectToPurchase != null)
		{
			// OnPurchase returns the amount to pay; only a positive amount is taken from cash.
			int delta = objectToPurchase.OnPurchase(purchaseReference);
			if (delta > 0)
			{
				cash -= delta;
				UpdateCurrentCash();
			}
		}

		objectToPurchase = null;
		purchaseReference = null;
	}

	void OnExitDialog(UI.ModalDialog.Result result, int userData)
	{
		if (result == UI.ModalDialog.Result.Yes && SaveGameManager.Instance != null)
		{
			SaveGameManager.Instance.BackToMainMenu();
		}
	}

	void OnResetVehicleDialog(UI.ModalDialog.Result result, int userData)
	{
		if (result == UI.ModalDialog.Result.Yes && resetVehicle != null)
		{
			Vector3 target;
			// On success the free camera moves to the vehicle's new spot.
			if (vehicleList.ResetVehicle(resetVehicle, out target))
			{
				cameraControl.SetTarget(target);
			}
			resetVehicle = null;
		}
		resetVehicle = null;
	}

	void OnCancelContract(UI.ModalDialog.Result result, int userData)
	{
		if (result == UI.ModalDialog.Result.Yes && cancelContract != null)
		{
			mainUI.CloseContracts();

			// The vehicle list's container-destroy callback is passed in; a positive returned
			// amount is taken from cash as the cancel cost.
			int delta = taskManager.CancelContract(cancelContract, vehicleList.OnContainerDestroyCallback);
			if (delta > 0)
			{
				cash -= delta;
				UpdateCurrentCash();
			}
		}
		cancelContract = null;
	}

	int EvaluateWealth()
	{
		int wealth = 0;
		// Only enabled storages count, and within them only enabled stack and queue holders;
		// vehicle value comes from the vehicle list.
		for (int i = 0; i < storageList.Length; ++i)
		{
			Storage s = storageList[i];

			if (s.enabled)
			{
				wealth += s.BaseCost;

				for (int j = 0; j < s.StackHolder.Count; ++j)
				{
					if (s.StackHolder[j].enabled)
					{
						wealth += s.StackHolder[j].Cost;
					}
				}

				for (int j = 0; j < s.QueueHolder.Count; ++j)
				{
					if (s.QueueHolder[j].enabled)
					{
						wealth += s.QueueHolder[j].Cost;
					}
				}
			}
		}

		wealth += vehicleList.GetVehiclesCost();

		return wealth;
	}

	LogType logType;
	string logString;
	string stackTrace;
	void HandleLog(string logString, string stackTrace, LogType logType)
	{
		// Only exceptions and asserts open the dialog, and messages containing the reload-asset
		// text are ignored. The log is kept in fields for OpenBugTracker; a later one overwrites
		// them.
		if (logType == LogType.Exception || logType == LogType.Assert)
		{
			if (!logString.Contains("Trying to reload asset from disk"))
			{
				string str = string.Format("{0}\n{1}\n{2}\nYes=Send Report & Quit, No=Quit, Cancel=Continue?", logType.ToString(), logString, stackTrace);
				this.logType = logType;
				this.logString = logString;
				this.stackTrace = stackTrace;
				UI.ModalDialog.Show(str, UI.ModalDialog.ButtonState.YesNoCancel, OnDialogResult);
			}
		}
	}

	void OnDialogResult(UI.ModalDialog.Result result, int userData)
	{
		// Yes reports and quits, No quits, Cancel returns to the game.
		switch (result)
		{
			case UI.ModalDialog.Result.Yes:
				OpenBugTracker();
				Application.Quit();
				break;
			case UI.ModalDialog.Result.No:
				Application.Quit();
				break;
			case UI.ModalDialog.Result.Cancel:
				break;
		}
	}

	void OpenBugTracker()
	{
		// Opens a bug-report page in the browser with version and log type as summary, a severity
		// chosen by log type, and the message and stack trace URL-escaped as description.
		StringBuilder url = new StringBuilder("http://bugs.example/mantisbt/bug_report_page.php?project_id=41");
		url.AppendFormat("&summary={0}:{1}", GameConfig.VERSION, logType.ToString());
		if (logType == LogType.Exception)
			url.Append("&severity=70");	// crash
		else
			url.Append("&severity=60");	// major

		url.Append("&description='");
		StringBuilder description = new StringBuilder();
		description.AppendLine(logString);
		description.AppendLine(stackTrace);
		url.Append(WWW.EscapeURL(description.ToString()));

		Application.OpenURL(url.ToString());
	}
}
