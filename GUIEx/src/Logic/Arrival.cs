/*
 * Handles the arrival (unload) stage of a task: the task's containers are filled into queue
 * holders found among the storages, and those holders' transporters are started one after another.
 * Each completion check drops the holders that no longer queue any of the task's containers. The
 * subtask is complete once no holders remain. Progress is the number of containers that have left
 * every holder's queue. After a load only the holders are looked up again. Two debug paths put
 * containers straight onto stack holders.
 */
using Logic;
using System.Collections.Generic;
using UnityEngine;

namespace Logic
{
	public class Arrival : SubTask
	{
		public Arrival(uint taskId, uint day, Storage.Type storageType, float timer)
			: base(taskId, day, storageType, timer)
		{
		}

		public Arrival(uint taskId, ref SaveGameData.SSubTask task, IList<ContainerInstance> containerList)
			: base(taskId, ref task, containerList)
		{
		}

		public void PlaceContainer(IList<Storage> storageList)
		{
			FindQueueHolders(storageList, false);
			int contPlaced = 0;
			for (int i = 0; i < queueHolder.Count; ++i)
			{
				// Fill returns how many containers it took, so the sum shows whether every
				// container in the task found a place.
				contPlaced += queueHolder[i].Fill(container);
			}
			if (contPlaced != container.Length)
				Debug.LogWarning("PlaceContainer mismatch: task=" + container.Length + ", placed=" + contPlaced);
		}

		public override void ActivateTransporter()
		{
			// prepare the transporters for arrival with staggered timers
			float delay = 0f;
			for (int i = 0; i < queueHolder.Count; ++i)
			{
				queueHolder[i].PrepareForArrival(delay);
				// Start delays grow by 3 seconds per holder: the first starts at 0, the second at
				// 3, the third at 6.
				delay += 3f;
			}
			ActiveToday = true;
			BeginCountdown();
		}

		public override void CheckForCompletion()
		{
			if (IsComplete)
				return;

			// disable transporters if they got their job done
			float delay = TASK_COMPLETE_DELAY;
			// Runs backwards because finished holders are removed inside the loop; a forward loop
			// would skip the holder after each removed one.
			for (int i = queueHolder.Count - 1; i >= 0; --i)
			{
				// IsQueueEmpty: This works, because the container specified in a task is never included in an AvailableBox etc.
				//   As soon as the container arrives, the query returns true
				if (queueHolder[i].IsQueueEmpty(container))
				{
					queueHolder[i].DisableTransports(delay, true, false);
					delay += 3f;
					queueHolder.RemoveAt(i);
				}
			}

			// IsComplete is set before the base check runs, so the base class sees the updated
			// state.
			if (queueHolder.Count == 0)
				IsComplete = true;

			base.CheckForCompletion();
		}

		public override void OnGameLoaded(IList<Storage> storageList)
        {
			// Only the queue holders are rebuilt here; no containers are filled, since loading
			// already supplies them.
			FindQueueHolders(storageList, false);
		}

		protected override string GetTextLocaId()
        {
			return "Quest.Unload";
		}

		protected override int GetProgress()
        {
			// For example, 5 containers with 2 still in some holder give a progress of 3; the
			// break makes sure a container found in two holders is counted once.
			int stillQueued = 0;
			for (int i = 0; i < container.Length; ++i)
			{
				for (int j = 0; j < queueHolder.Count; ++j)
				{
					if (queueHolder[j].Contains(container[i]))
					{
						++stillQueued;
						break;
					}
				}
			}

			return container.Length - stillQueued;
		}

		// debug skip
		public void Skip(IList<Storage> storageList)
		{
			for (int i = 0; i < container.Length; ++i)
			{
				bool positionSet = false;
				// Each container goes on the first enabled stack holder, in any enabled storage,
				// that Dbg_SetStackHolder accepts; a container no holder accepts is left where it
				// is.
				for (int j = 0; j < storageList.Count && !positionSet; ++j)
				{
					Storage storage = storageList[j];
					if (!storage.enabled)
						continue;

					for (int k = 0; k < storage.StackHolder.Count && !positionSet; ++k)
					{
						StackHolder stackHolder = storage.StackHolder[k];
						if (!stackHolder.enabled)
							continue;

						if (container[i].Dbg_SetStackHolder(stackHolder))
						{
							positionSet = true;
							break;
						}
					}
				}
			}
		}

		public override void Dbg_AutoComplete()
		{
			for (int i = 0; i < container.Length; ++i)
			{
				bool positionSet = false;
				for (int j = 0; j < queueHolder.Count && !positionSet; ++j)
				{
					// Unlike Skip, this searches only the storages that own this task's queue
					// holders.
					Storage storage = queueHolder[j].ParentStorage;
					if (!storage.enabled)
						continue;

					for (int k = 0; k < storage.StackHolder.Count && !positionSet; ++k)
					{
						StackHolder stackHolder = storage.StackHolder[k];
						if (!stackHolder.enabled)
							continue;

						if (container[i].Dbg_SetStackHolder(stackHolder))
						{
							positionSet = true;
							break;
						}
					}
				}
			}
			// Clearing the holders makes the next CheckForCompletion find none left and mark the
			// subtask complete.
			for (int i = 0; i < queueHolder.Count; ++i)
			{
				queueHolder[i].Dbg_DisableTransport();
			}
			queueHolder.Clear();
		}
	}
}
