/*
 * Tracks, per storage type and per day, how many containers each queue holder of the scene's
 * storages is booked for, so contracts can be checked and committed against capacity. The
 * constructor snapshots the storages once and builds one Queue per queue holder, grouped by
 * storage type. CheckContract trial-books each passing task into the temporary layer so that later
 * tasks of the same contract see the earlier ones, then clears that layer. Add(Contract) books
 * into the committed layer, and ResetContracts empties it. The other public methods pick random
 * containers and storage types, and sum capacities, from the same snapshot.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Logic
{
    public class StorageSchedule
    {
        /// <summary>
        /// Snapshot of the storages found at construction; nothing refreshes it, so storages
        /// created later are not scheduled.
        /// </summary>
        private IList<Storage> storageList = null;
        /// <summary>
        /// Queues grouped by storage type; a type has an entry only if a storage of that type
        /// existed at construction, which is why lookups by type can fail.
        /// </summary>
        private Dictionary<Storage.Type, List<Queue>> storageQueues = null;

        #region Internal classes
        /// <summary>
        /// One booking in a queue for a single day: the task that opened it and how many containers
        /// it holds.
        /// </summary>
        private class Content
        {
            /// <summary>
            /// Only its runtime type is compared later, so any task of the same SubTask subclass on
            /// that day can share the slot.
            /// </summary>
            public SubTask task;
            public int amount;
        }

        /// <summary>
        /// Booking state of one queue holder, keyed by day, so each queue holds at most one slot
        /// per day in each layer.
        /// </summary>
        private class Queue
        {
            public readonly QueueHolder holder;
            /// <summary>
            /// Committed bookings, filled by Add(Contract) and emptied by ResetContracts.
            /// </summary>
            public Dictionary<uint, Content> content = null;
            /// <summary>
            /// Trial bookings made while checking, emptied by ResetTemporary.
            /// </summary>
            public Dictionary<uint, Content> tempContent = null;

            public Queue(QueueHolder holder)
            {
                this.holder = holder;
                this.content = new Dictionary<uint, Content>();
                this.tempContent = new Dictionary<uint, Content>();
            }
        }
        #endregion

        public StorageSchedule()
        {
            storageQueues = new Dictionary<Storage.Type, List<Queue>>();
            // FindObjectsOfType returns a base object array; the cast relies on Unity returning an
            // array of the requested type.
            storageList = (Storage[])GameObject.FindObjectsOfType(typeof(Storage));
            for (int i=0; i<storageList.Count; i++)
            {
                Storage storage = storageList[i];
                List<Queue> queues = null;
                // Several storages of one type share a single queue list, so their holders are
                // pooled for scheduling.
                if (!storageQueues.TryGetValue(storage.type, out queues))
                {
                    queues = new List<Queue>();
                    storageQueues.Add(storage.type, queues);
                }
                for (int j=0; j<storage.QueueHolder.Count; j++)
                {
                    queues.Add(new Queue(storage.QueueHolder[j]));
                }
            }
        }

        #region Debug
        /// <summary>
        /// Writes committed and temporary bookings per type; a type label appears only when one of
        /// its queues has committed bookings.
        /// </summary>
        private void DumpToLog()
        {
            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<Storage.Type, List<Queue>> kvp in storageQueues)
            {
                IList<Queue> queues = kvp.Value;
                if (queues.Count>0)
                {
                    bool anyContent = false;
                    for (int i = 0; i < queues.Count; i++)
                    {
                        Queue q = queues[i];
                        // A queue with only temporary bookings is skipped entirely, so its
                        // tempContent is not printed.
                        if (q.content.Count == 0) continue;
                        if (!anyContent)
                        {
                            sb.Append(kvp.Key);
                            sb.Append(":");
                            anyContent = true;
                        }
                        foreach (KeyValuePair<uint, Content> kvp2 in q.content)
                        {
                            sb.AppendFormat("{0} [{1}:{2}], ", kvp2.Key, kvp2.Value.task, kvp2.Value.amount);
                        }
                        foreach (KeyValuePair<uint, Content> kvp2 in q.tempContent)
                        {
                            sb.AppendFormat("{0} [{1}:{2}], ", kvp2.Key, kvp2.Value.task, kvp2.Value.amount);
                        }
                    }
                    if (anyContent) sb.AppendLine();
                }
            }
            Debug.Log(sb.ToString());
        }
        #endregion

        /// <summary>
        /// Clears committed bookings only; temporary ones are left for ResetTemporary.
        /// </summary>
        public void ResetContracts()
        {
            foreach (KeyValuePair<Storage.Type, List<Queue>> kvp in storageQueues)
            {
                List<Queue> queues = kvp.Value;
                for (int i = 0; i < queues.Count; i++)
                {
                    queues[i].content.Clear();
                }
            }
        }

        /// <summary>
        /// Books each task in order into the committed layer and stops at the first that does not
        /// fit; tasks booked before it stay booked.
        /// </summary>
        public bool Add(Contract contract)
        {
            for (int i = 0; i < contract.Tasks.Count; i++)
            {
                SubTask task = contract.Tasks[i];
                if (!Add(task, false))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Trial-books one task; the booking lasts until ResetTemp or CheckContract clears the
        /// temporary layer.
        /// </summary>
        public bool AddTemp(SubTask task)
        {
            return Add(task, true);
        }

        public void ResetTemp()
        {
            ResetTemporary();
        }

        /// <summary>
        /// Fills slots for task.day in two phases per round. First it tops up existing slots of the
        /// same runtime task type in every active queue. Then, if containers are left, it opens one
        /// new slot in the first active queue with no entry for that day. Example: two empty queues
        /// of capacity 4 and 6 containers give a slot of 4 in queue 0, then a slot of 2 in queue 1,
        /// and it returns true.
        /// </summary>
        private bool Add(SubTask task, bool temporary)
        {
            // The task's storage type must have an entry here, or the dictionary indexer throws
            // KeyNotFoundException; CheckTask covers this case with TryGetValue instead.
            List<Queue> queues = storageQueues[task.storageType];

            int required = task.container.Length;
            while (required>0)
            {
                int freeIndex = -1;
                for (int k=0; k<queues.Count; k++)
                {
                    // Inactive holders are neither topped up nor chosen for a new slot.
                    if (!queues[k].holder.IsActive) continue;

                    int available = Mathf.Min(required, queues[k].holder.Capacity);
                    Content content = null;

                    Dictionary<uint, Content> target;
                    if (!temporary) target = queues[k].content;
                    else target = queues[k].tempContent;

                    if (target.TryGetValue(task.day, out content))
                    {
                        // A slot held by another task type blocks this queue for the day, and the
                        // queue cannot get a new slot either because the day is taken.
                        if (content.task.GetType() == task.GetType())
                        {
                            // Space left in the slot: capacity 4 holding 3, with 5 still required,
                            // gives min(5,4)=4 and then min(4,1)=1.
                            int space = queues[k].holder.Capacity - content.amount;
                            available = Mathf.Min(available, space);

                            content.amount += available;
                            required -= available;
                        }
                    }
                    else
                    {
                        // Only the first free queue is remembered, so one new slot opens per round
                        // and the next round tops it up or finds the next free queue.
                        if (freeIndex == -1) freeIndex = k;
                    }
                }

                // Top-ups alone may already have covered the requirement, in which case no empty
                // slot is opened.
                if (freeIndex != -1 && required > 0)
                {
                    Content content = new Content();
                    content.task = task;

                    int available = Mathf.Min(required, queues[freeIndex].holder.Capacity);
                    content.amount = available;
                    required -= available;

                    if (!temporary)
                    {
                        queues[freeIndex].content.Add(task.day, content);
                    }
                    else
                    {
                        queues[freeIndex].tempContent.Add(task.day, content);
                    }
                }
                else
                {
                    // No free queue remains and top-ups did not finish, so the loop stops instead
                    // of repeating a round with the same state.
                    if (required > 0)
                    {
                        break;
                    }
                }
            }

            // True only when every container was placed; on false, the partial bookings made so
            // far remain in the chosen layer.
            return (0 == required);
        }

        /// <summary>
        /// Checks every task rather than stopping at the first failure, so result collects a
        /// finding for each failing task index. Passing tasks are trial-booked so later tasks of
        /// the same contract compete only for what remains; the trial bookings are cleared at the
        /// end, leaving committed bookings unchanged.
        /// </summary>
        public bool CheckContract(Contract contract, ContractCheckResult result)
        {
            bool valid = true;
            for (int i = 0; i < contract.Tasks.Count; i++)
            {
                SubTask task = contract.Tasks[i];
                if (!CheckTask(i, task, result))
                {
                    valid = false;
                }
                else
                {
                    // The return value is ignored here because CheckTask has just found enough
                    // summed room.
                    Add(task, true);
                }
            }

            ResetTemporary();

            return valid;
        }

        private void ResetTemporary()
        {
            foreach (KeyValuePair<Storage.Type, List<Queue>> kvp in storageQueues)
            {
                List<Queue> queues = kvp.Value;
                for (int i = 0; i < queues.Count; i++)
                {
                    queues[i].tempContent.Clear();
                }
            }
        }

        /// <summary>
        /// Estimates free room for the task's day across the type's queues, subtracting both
        /// layers, and records why the task fails.
        /// </summary>
        private bool CheckTask(int taskIndex, SubTask task, ContractCheckResult result)
        {
            List<Queue> queues = null;
            if (!storageQueues.TryGetValue(task.storageType, out queues))
            {
                result.SetMissingStorageType(taskIndex, task.storageType);
                return false;
            }

            // Stays true unless some holder of the type reports IsStorageActive, which turns a
            // failure into a capacity problem rather than a missing type.
            bool typeError = true;
            int sizeAvailable = 0;

            for (int i = 0; i < queues.Count; i++)
            {
                if (queues[i].holder.IsStorageActive)
                {
                    typeError = false;
                }

                if (!queues[i].holder.IsActive) continue;

                // Only active holders add capacity. Example: two active holders of 4, one holding
                // 3 of the same task type for the day and the other a different type, give 4+4-3-4
                // = 1 free.
                sizeAvailable += queues[i].holder.Capacity;
                Content content = null;
                if (queues[i].content.TryGetValue(task.day, out content))
                {
                    if (content.task.GetType() == task.GetType())
                    {
                        sizeAvailable -= content.amount;
                    }
                    else
                    {
                        // Not the same type
                        // Ignore queue here
                        sizeAvailable -= queues[i].holder.Capacity;
                    }
                }

                // Trial bookings from earlier tasks of the same contract are subtracted the same
                // way.
                if (queues[i].tempContent.TryGetValue(task.day, out content))
                {
                    if (content.task.GetType() == task.GetType())
                    {
                        sizeAvailable -= content.amount;
                    }
                    else
                    {
                        // Not the same type
                        // Ignore queue here
                        sizeAvailable -= queues[i].holder.Capacity;
                    }
                }
            }

            // This is a sum over queues, so it passes even when no single queue could hold every
            // container; Add spreads them across queues.
            if (sizeAvailable >= task.container.Length)
            {
                return true;
            }

            if (typeError)
            {
                result.SetMissingStorageType(taskIndex, task.storageType);
            }
            else
            {
                result.SetMissingCapacity(taskIndex, task.storageType);
            }
            return false;
        }

        /// <summary>
        /// Picks uniformly at random among the distinct container prefabs assigned to queue
        /// holders; with useExisting, disabled storages and holders are left out. Returns null when
        /// none qualify.
        /// </summary>
        public Container ChoosePrefab(bool useExisting)
        {
            List<Container> tmpList = new List<Container>();
            for (int i=0; i<storageList.Count; i++)
            {
                Storage storage = storageList[i];
                if (useExisting && !storage.enabled) continue;

                for (int k=0; k<storage.QueueHolder.Count; k++)
                {
                    QueueHolder qh = storage.QueueHolder[k];
                    if (useExisting && !qh.enabled) continue;

                    if (!tmpList.Contains(qh.container))
                    {
                        tmpList.Add(qh.container);
                    }
                }
            }

            if (tmpList.Count == 0) return null;
            return tmpList[Random.Range(0, tmpList.Count)];
        }

        /// <summary>
        /// Picks at random among the storage types whose holders use the given container, with the
        /// same useExisting filter as ChoosePrefab; the list index is valid only if at least one
        /// holder matches.
        /// </summary>
        public Storage.Type GetStorageType(Container container, bool useExisting)
        {
            List<Storage.Type> tmpList = new List<Storage.Type>();
            for (int i=0; i<storageList.Count; i++)
            {
                Storage storage = storageList[i];
                if (useExisting && !storage.enabled) continue;

                for (int k=0; k<storage.QueueHolder.Count; k++)
                {
                    QueueHolder qh = storage.QueueHolder[k];
                    if (useExisting && !qh.enabled) continue;

                    if (qh.container != container) continue;

                    if (!tmpList.Contains(storage.type))
                    {
                        tmpList.Add(storage.type);
                    }
                }
            }

            return tmpList[Random.Range(0, tmpList.Count)];
        }

        /// <summary>
        /// Sums holder capacities of the type; useExisting filters on the components' enabled flags
        /// rather than IsActive, and no bookings are subtracted.
        /// </summary>
        public int GetQueueSize(Storage.Type storageType, bool useExisting)
        {
            int count = 0;

            for (int i = 0; i < storageList.Count; i++)
            {
                Storage storage = storageList[i];
                if (useExisting && !storage.enabled) continue;
                if (storage.type != storageType) continue;

                for (int k = 0; k < storage.QueueHolder.Count; k++)
                {
                    QueueHolder qh = storage.QueueHolder[k];
                    if (useExisting && !qh.enabled) continue;

                    count += qh.Capacity;
                }
            }

            return count;
        }

        /// <summary>
        /// Free capacity of the type for the day, subtracting only trial bookings; committed
        /// bookings are not subtracted. With useExisting, inactive holders are skipped; otherwise
        /// every holder counts. Returns 0 for an unknown type.
        /// </summary>
        public int GetAvailableQueueSize(Storage.Type storageType, System.Type tasktype, uint day, bool useExisting)
        {
            List<Queue> queues = null;
            if (!storageQueues.TryGetValue(storageType, out queues))
            {
                // Type not exists at all
                return 0;
            }

            int count = 0;
            for (int i=0; i<queues.Count; i++)
            {
                if (useExisting && !queues[i].holder.IsActive) continue;

                count += queues[i].holder.Capacity;
                Content content = null;
                if (queues[i].tempContent.TryGetValue(day, out content))
                {
                    if (content.task.GetType() == tasktype)
                    {
                        count -= content.amount;
                    }
                    else
                    {
                        // Not the same type
                        // Ignore queue here
                        count -= queues[i].holder.Capacity;
                    }
                }
            }

            return count;
        }


    }





}
