/*
 * A Unity component that owns the game's contracts: offers that can be accepted, accepted (active)
 * contracts, and working contracts that are being considered. A shared StorageSchedule holds the
 * active and working contracts, and offers are checked against it with CheckConditions. Initialize
 * runs once at game start and accepts enabled custom contracts. OnDayBegin removes expired offers,
 * generates new ones and starts the active contracts. Stack holder changes only set a flag, which
 * FixedUpdate turns into a completion check. OnDayEnd settles money for finished contracts and
 * shifts the difficulty bias. OnGameSave and OnGameLoaded store and rebuild the seed, the bias and
 * both contract lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;


public class TaskManager : MonoBehaviour
{
	public int randomSeed = 1;
	public Container[] containerPrefabs;

	/// <summary>
	/// Fraction of the day's contract count that may be dropped at random from existing offers when
	/// the offer count differs from it.
	/// </summary>
	public float removeRandomContractsRatio = 0;

	/// <summary>
	/// Starts at -1 and is clamped to -1..1 at each day end; it shifts both offer difficulty and
	/// the displayed range.
	/// </summary>
	private float difficultyBias;

	private AbstractContractGenerator contractGenerator;
	private List<Contract> availableContracts;
	private List<Contract> activeContracts;
	/// <summary>
	/// Contracts added through UpdateSchedule; they are put into the schedule along with the active
	/// ones, and offers in this list are not rechecked.
	/// </summary>
	private List<Contract> workingContracts;
	private StorageSchedule storageSchedule;

	private uint currentDay;
	/// <summary>
	/// Set by events and by cancelling, then cleared in FixedUpdate, so completion is checked at
	/// most once per physics step however many changes came in.
	/// </summary>
	private bool contentChanged = false;
	/// <summary>
	/// Records that finishing the day was blocked, so the CanFinishDay tutorial trigger fires only
	/// when it becomes possible again.
	/// </summary>
	private bool dayChangeWasDisabled;

	public IList<Contract> AvailableContracts
	{
		get
		{
			return availableContracts;
		}
	}

	public IList<Contract> ActiveContracts
	{
		get
		{
			return activeContracts;
		}
	}

	public bool HasTasksToday
	{
		get;
		private set;
	}

	public string Difficulty
	{
		get;
		private set;
	}

	public bool HasCustomContracts
	{
		get;
		private set;
	}

	public bool AllTasksFinished
	{
		get;
		private set;
	}

	public bool ContainersPlaced
	{
		get;
		private set;
	}



    void Awake()
	{
		// init subsystems
		contractGenerator = GetComponentInChildren<AbstractContractGenerator>();
		Debug.Log("ContractGenerator: "+contractGenerator.GetType());

		activeContracts = new List<Contract>();
		availableContracts = new List<Contract>();
		workingContracts = new List<Contract>();
		currentDay = 0;
		HasTasksToday = false;
		// Starting as complete means the first check shows the all-done notification only after
		// something was first unfinished.
		AllTasksFinished = true;
		ContainersPlaced = true;
		dayChangeWasDisabled = false;

		difficultyBias = -1.0f;
		// With a bias of -1 both ends clamp to 0, so Difficulty starts as a single tag.
		UpdateDifficultySettings();

		Random.seed = randomSeed;
    }

	void Start()
	{
		StackHolder.OnGlobalContentChanged += OnContentChanged;
	}

	void OnDestroy()
	{
		StackHolder.OnGlobalContentChanged -= OnContentChanged;
	}

    void Update()
	{
		for (int i = 0; i < activeContracts.Count; ++i)
		{
			var contract = activeContracts[i];
			// Runs every frame; a failed contract gets OnRemove(true) but stays in activeContracts
			// here.
			if (contract.CheckIfContractFailed())
				contract.OnRemove(true);
		}
    }

	void FixedUpdate()
	{
		if (contentChanged)
		{
			CheckTaskCompletion();
			contentChanged = false;
        }
    }

	void UpdateDifficultySettings()
    {
		// For example, a bias of -0.3 gives a range of 0 to 0.7, and a bias of 0.4 gives 0.4 to 1.
		// When both ends map to the same tag, only one is shown.
		float minDifficulty = Mathf.Clamp01(difficultyBias);
		float maxDifficulty = Mathf.Clamp01(1.0f + difficultyBias);
		string minDifficultyTag = contractGenerator.EvaluateDifficulty(minDifficulty);
		string maxDifficultyTag = contractGenerator.EvaluateDifficulty(maxDifficulty);
		if (minDifficultyTag == maxDifficultyTag)
			Difficulty = minDifficultyTag;
		else
			Difficulty = string.Format("{0}-{1}", minDifficultyTag, maxDifficultyTag);
	}

	public void Initialize(uint baseId, uint day, IList<Storage> storageList)
	{
		// Captures the seed now in use so a save stores it.
		randomSeed = Random.seed;
		storageSchedule = new StorageSchedule();

		uint taskId = baseId;
		// Custom contracts are used when there is no save manager or the tutorial is not disabled.
		// An accepted one is disabled so it is not generated again, and taskId advances only for
		// accepted ones, so the day's offers continue from the next free id.
		if (null == SaveGameManager.Instance || SaveGameManager.Instance.DisableTutorial == false)
		{
			var cc = GetComponents<CustomContract>();
			for (int i = 0; i < cc.Length; ++i)
			{
				if (!cc[i].enabled)
					continue;
				var contract = contractGenerator.GenerateContract(taskId, day, cc[i], storageSchedule);
				contract.CheckConditions(storageSchedule);
				if (contract.CanAccept)
				{
					InitAcceptedContract(contract);
					cc[i].enabled = false;
					++taskId;
				}
			}
		}

		OnDayBegin(taskId, day, storageList);
	}

	public void OnDayBegin(uint baseId, uint day, IList<Storage> storageList)
	{
		currentDay = day;
		RemoveExpiredContracts();
		RefreshAvailableContracts(baseId);

		HasTasksToday = false;
		HasCustomContracts = false;
		for (int i = 0; i < activeContracts.Count; ++i)
		{
			if (activeContracts[i].OnDayStart(currentDay, storageList))
				HasTasksToday = true;
			if (activeContracts[i].IsCustomContract)
				HasCustomContracts = true;
		}
		// A second pass, so every contract has run OnDayStart before any runs OnDayStartDone.
		for (int i = 0; i < activeContracts.Count; ++i)
		{
			activeContracts[i].OnDayStartDone(currentDay, storageList);
		}

		CheckTaskCompletion();
	}

	/// <summary>
	/// Ascending comparisons usable with List.Sort; equal values return 0.
	/// </summary>
	private int SortByDifficulty(Contract a, Contract b)
	{
		if (a.Difficulty < b.Difficulty)
			return -1;
		else if (a.Difficulty > b.Difficulty)
			return 1;
		else
			return 0;
	}

	private int SortByDate(Contract a, Contract b)
	{
		if (a.Start < b.Start)
			return -1;
		else if (a.Start > b.Start)
			return 1;
		else
			return 0;
	}


	public long OnDayEnd(List<Contract> finishedContracts)
	{
		long moneyAutoConfirmed = 0;
		// Runs backwards because finished contracts are removed. A done contract whose result is
		// neither Success nor Failed is removed without money and is not reported.
		for (int i = activeContracts.Count - 1; i >= 0; --i)
		{
			activeContracts[i].OnDayEnd(currentDay);

			if (activeContracts[i].IsDone)
			{
				if (activeContracts[i].Result == ContractResult.Success)
				{
					moneyAutoConfirmed += activeContracts[i].RetrievePayment();
					finishedContracts.Add(activeContracts[i]);
				}
				else if (activeContracts[i].Result == ContractResult.Failed)
				{
					moneyAutoConfirmed -= activeContracts[i].GetFine();
					finishedContracts.Add(activeContracts[i]);
				}

				activeContracts[i] = null;
				activeContracts.RemoveAt(i);
			}
		}

		randomSeed = Random.seed;
		// The list's whole count is used, so entries already in it when passed in also raise the
		// bias. With nothing active and nothing finished the bias decays; otherwise the per-day
		// increase is added.
		difficultyBias += GameConfig.Instance.difficultyChange.perContract * finishedContracts.Count;
		if (activeContracts.Count == 0 && finishedContracts.Count == 0)
		{
			difficultyBias -= GameConfig.Instance.difficultyChange.decayZeroContracts;
		}
		else
		{
			difficultyBias += GameConfig.Instance.difficultyChange.perDay;
		}
		difficultyBias = Mathf.Clamp(difficultyBias, -1.0f, 1.0f);
		UpdateDifficultySettings();

		return moneyAutoConfirmed;
	}

	void OnContentChanged(StackHolder stackHolder)
	{
		contentChanged = true;
	}

	void CheckTaskCompletion()
	{
		// Compared with the new state below, so the notification fires only on a change from
		// unfinished to finished.
		bool prevCompleted = AllTasksFinished && ContainersPlaced;
		AllTasksFinished = true;
		for (int i = 0; i < activeContracts.Count; ++i)
		{
			if (!activeContracts[i].CheckCompletedTasks(currentDay))
				AllTasksFinished = false;
		}
		ContainersPlaced = true;
		if (!ContainerInstance.AreAllContainersPlaced())
			ContainersPlaced = false;
		QueueHolder.UpdateDisabledTransports();

		bool newCompleted = AllTasksFinished && ContainersPlaced;
		// Only state changes act: blocked is recorded once, and unblocking fires the tutorial
		// trigger once.
		if (!dayChangeWasDisabled && !newCompleted)
		{
			dayChangeWasDisabled = true;
		}
		else if (dayChangeWasDisabled && newCompleted)
		{
			dayChangeWasDisabled = false;
			Tutorial.OnTrigger(TutorialTrigger.CanFinishDay, null);
		}

		if (!prevCompleted && newCompleted)
		{
			Notifications.Task.CreateAllDone();
		}
	}

	public void UpdateSchedule(Contract contract, bool add)
	{
		// A null contract clears all working contracts instead of adding or removing one.
		if (contract != null)
		{
			if (add)
			{
				workingContracts.Add(contract);
			}
			else
			{
				workingContracts.Remove(contract);
			}
		}
		else
		{
			workingContracts.Clear();
		}

		// The schedule is rebuilt from scratch, first the active and then the working contracts,
		// so a removed contract no longer reserves storage.
		storageSchedule.ResetContracts();
		for (int i = 0; i < activeContracts.Count; ++i)
		{
			storageSchedule.Add(activeContracts[i]);
		}
		for (int i = 0; i < workingContracts.Count; ++i)
        {
			storageSchedule.Add(workingContracts[i]);
		}
		for (int i = 0; i < availableContracts.Count; ++i)
		{
			// Working contracts are already in the schedule, so checking them would test them
			// against their own entries.
			if (!workingContracts.Contains(availableContracts[i]))
				availableContracts[i].CheckConditions(storageSchedule);
        }
    }

	public bool AcceptContract(Contract contract)
	{
		// Only a listed offer that passed its last CheckConditions can be accepted; otherwise
		// nothing changes and false is returned.
		int idx = availableContracts.IndexOf(contract);
		if (idx == -1)
			return false;

		if (!contract.CanAccept)
			return false;

		availableContracts.RemoveAt(idx);
		InitAcceptedContract(contract);
		return true;
	}

	void InitAcceptedContract(Contract contract)
	{
		activeContracts.Add(contract);
		storageSchedule.Add(contract);
        Debug.Log("Accepted contract: " + contract);
		Tutorial.OnTrigger(TutorialTrigger.AcceptContract, null);
	}

	public int CancelContract(Contract contract, ContainerObject.ContainerDestroyCallback callback)
	{
		int fine = 0;
		for (int i = 0; i < activeContracts.Count; ++i)
		{
			if (object.ReferenceEquals(activeContracts[i], contract))
			{
				// Only special contracts carry a cancellation fine; for others the returned value
				// stays 0.
				if (contract.IsSpecialContract)
					fine += contract.GetFine();
				activeContracts[i].OnCancelContract(callback);
				QuestLog.RemoveTask(contract, null);
				activeContracts.RemoveAt(i);
			}
		}
		// The offers are checked again against a schedule without the cancelled contract.
		UpdateSchedule(contract, false);
		// Forces a completion recheck on the next FixedUpdate, since the cancelled contract's
		// tasks no longer count.
		contentChanged = true;
		return fine;
	}

	void RemoveExpiredContracts()
	{
		for (int i = availableContracts.Count - 1; i >= 0; --i)
		{
			if (availableContracts[i].IsExpired(currentDay))
			{
				availableContracts[i].OnRemove(false);
				availableContracts[i] = null;
				availableContracts.RemoveAt(i);
			}
		}
	}

	void RefreshAvailableContracts(uint baseId)
	{
		// For example, Random.value 0.6 with a bias of -0.3 gives a difficulty of 0.3; the result
		// is clamped to 0..1.
		float difficulty = Mathf.Clamp01( Random.value + difficultyBias );
		int numContracts = contractGenerator.InitNewDay(difficulty);
		if (numContracts != availableContracts.Count)
		{
			// For example, a ratio of 0.25 and 8 contracts remove up to 2 offers, but removal
			// stops once the count has dropped to the target.
			int numRemove = Mathf.RoundToInt(removeRandomContractsRatio * numContracts);
			for (int i = 0; i < numRemove && availableContracts.Count > numContracts; ++i)
			{
				int idx = Random.Range(0, availableContracts.Count);
				availableContracts[idx].OnRemove(false);
				availableContracts.RemoveAt(idx);
			}
		
			if (availableContracts.Count < numContracts)
			{
				uint taskId = baseId;
				for (int i = 0; i < numContracts; ++i)
				{
					// Reseeding with each id makes what is generated depend only on the id. An id
					// whose result is null is skipped, and at most numContracts ids are tried, so
					// the list can stay short.
					Random.seed = (int) taskId;
					Contract newContract = contractGenerator.GenerateContract(taskId, currentDay, storageSchedule);
					if (newContract != null)
					{
						availableContracts.Add(newContract);
					}

					++taskId;

					if (availableContracts.Count == numContracts)
						break;
				}
			}
		}

		// Every offer, kept or new, is priced for today and checked against the current schedule.
		for (int i = 0; i < availableContracts.Count; ++i)
		{
			availableContracts[i].EvaluatePayment(currentDay);
			availableContracts[i].CheckConditions(storageSchedule);
		}
	}

	void ResetAllContracts()
	{
		storageSchedule.ResetContracts();
		for (int i = 0; i < activeContracts.Count; ++i)
		{
			activeContracts[i].OnRemove(false);
		}
		activeContracts.Clear();
		for (int i = 0; i < availableContracts.Count; ++i)
		{
			availableContracts[i].OnRemove(false);
		}
		availableContracts.Clear();
	}

	public void OnGameLoaded(ref SaveGameData.STaskManager data, uint day, IList<Storage> storageList)
	{
		storageSchedule = new StorageSchedule();
		// Each removed contract gets OnRemove(false) before the lists are cleared, and the
		// container list is emptied before saved contracts rebuild their containers.
		ResetAllContracts();
		ContainerInstance.ClearList();
		storageSchedule = new StorageSchedule();

		randomSeed = data.seed;
		difficultyBias = data.difficultyBias;
		UpdateDifficultySettings();
		currentDay = day;

		// Active contracts are added to the schedule before the offers are read, so each offer is
		// checked against every active contract.
		for (int i = 0; i < data.activeTasks.Length; ++i)
		{
			var newContract = new Contract(ref data.activeTasks[i], currentDay, contractGenerator.companies, containerPrefabs, storageList);
			activeContracts.Add(newContract);
			storageSchedule.Add(newContract);
		}
		for (int i = 0; i < data.availableTasks.Length; ++i)
		{
			var newContract = new Contract(ref data.availableTasks[i], currentDay, contractGenerator.companies, containerPrefabs, storageList);
			newContract.CheckConditions(storageSchedule);
			availableContracts.Add(newContract);
		}

		HasCustomContracts = false;
		for (int i = 0; i < activeContracts.Count; ++i)
		{
			// Rebuilds each active contract's task list for the loaded day and records whether any
			// custom contract is still running.
			activeContracts[i].UpdateTaskList(day);
			if (activeContracts[i].IsCustomContract)
				HasCustomContracts = true;
		}

		// Completion state is not saved; it is worked out again on the next FixedUpdate.
		contentChanged = true;
	}

	public void OnGameSave(ref SaveGameData.STaskManager data)
	{
		// The seed saved here is the one captured at the last Initialize or OnDayEnd, not Random's
		// current state.
		data.seed = randomSeed;
		data.difficultyBias = difficultyBias;

		data.activeTasks = new SaveGameData.SContract[activeContracts.Count];
		for (int i = 0; i < activeContracts.Count; ++i)
		{
			data.activeTasks[i] = activeContracts[i].GetSaveGameData(contractGenerator.companies);
		}

		data.availableTasks = new SaveGameData.SContract[availableContracts.Count];
		for (int i = 0; i < availableContracts.Count; ++i)
		{
			data.availableTasks[i] = availableContracts[i].GetSaveGameData(contractGenerator.companies);
		}
	}

	public void DumpActiveContracts(System.Text.StringBuilder sb)
	{
		sb.AppendFormat("Active Contracts: {0}", activeContracts.Count);
        sb.AppendLine();
        for (int i = 0; i < activeContracts.Count; ++i)
        {
            activeContracts[i].DumpToLog(sb);
            sb.AppendLine();
        }
    }
}
