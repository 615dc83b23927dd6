/*
 * Base for one day's part of a contract: a set of container instances bound for one storage type,
 * the queue holders reserved for them, and an optional countdown. A subclass calls
 * FindQueueHolders to reserve queue space for each container and to link it as arrival or
 * departure; OnDayEnd removes those links and releases the holders. Saving turns containers into
 * indices in a shared container list, and the loading constructor maps them back, so both sides
 * must use the same list in the same order. Subclasses supply the text id, the progress and the
 * transporter activation.
 */
using System.Collections.Generic;

namespace Logic
{
    public abstract class SubTask
    {
        public readonly uint contractId;
        public readonly uint day;
        public readonly Storage.Type storageType;
        public readonly float timer;

        /// <summary>
        /// Containers handled by this task; the loops below assume it is set, and ContainerName
        /// also needs at least one element.
        /// </summary>
        public ContainerInstance[] container = null;

        public bool IsComplete { get; protected set; }
        public bool ActiveToday { get; protected set; }

        /// <summary>
        /// Holders reserved in FindQueueHolders, each listed once; cleared at day end and not
        /// saved.
        /// </summary>
        protected List<QueueHolder> queueHolder = null;
        public IList<QueueHolder> QueueHolder { get { return queueHolder; } }
        /// <summary>
        /// Array copy of queueHolder taken after reservation; clearing the list later does not
        /// change it, so it is set to null at day end as well.
        /// </summary>
        protected QueueHolder[] queueHolderBackup = null;
        /// <summary>
        /// Set by FindQueueHolders from the first reserved holder, or "???" when none were found.
        /// </summary>
        protected string transporterName = null;

        private string containerName = null;
        protected string ContainerName {
            get {
                // Cached on first read from the first container.
                if (string.IsNullOrEmpty(containerName))
                {
                    containerName = container[0].ContainerName;
                }
                return containerName;
            }
        }

        // Timer
        private bool recordTime = false;
        /// <summary>
        /// Seconds counted since the countdown began, clamped to timer when it runs out; saved
        /// together with recordTime.
        /// </summary>
        private float activeTime = 0.0f;
        /// <summary>
        /// Cached countdown text; set to null whenever activeTime changes, so Countdown rebuilds
        /// it.
        /// </summary>
        private string szCountdown = null;
        public const float TASK_COMPLETE_DELAY = 3.0f;


        protected SubTask(uint contractId, uint day, Storage.Type storageType, float timer)
        {
            this.contractId = contractId;
            this.day = day;
            this.storageType = storageType;
            this.IsComplete = false;
            this.ActiveToday = false;
            this.queueHolder = new List<QueueHolder>();
            this.timer = timer;
        }

        /// <summary>
        /// Restores a task from save data; each container index is looked up in containerList,
        /// which must match the list passed to GetSaveGameData. Queue holders are not restored, and
        /// ActiveToday starts false.
        /// </summary>
        public SubTask(uint contractId, ref SaveGameData.SSubTask data, IList<ContainerInstance> containerList)
        {
            this.contractId = contractId;

            this.day = data.day;
            this.storageType = data.storageType;
            this.timer = data.timer;
            this.recordTime = data.recordTime;
            this.activeTime = data.activeTime;
            
            this.IsComplete = data.isComplete;

            this.container = new ContainerInstance[data.containerIndices.Length];
            for (int i = 0; i < data.containerIndices.Length; i++)
            {
                this.container[i] = containerList[data.containerIndices[i]];
            }

            this.queueHolder = new List<QueueHolder>();
        }

        public override string ToString()
        {
            return string.Format("{0}[{1}]", GetType().Name, contractId);
        }

        public SaveGameData.SSubTask GetSaveGameData(IList<ContainerInstance> containerList)
        {
            SaveGameData.SSubTask data = new SaveGameData.SSubTask();
            data.day = day;
            data.storageType = storageType;
            data.timer = timer;
            data.recordTime = recordTime;
            data.activeTime = activeTime;
            data.isComplete = IsComplete;

            data.containerIndices = new int[container.Length];
            for (int i = 0; i < container.Length; i++)
            {
                // Stores each container's position in the shared list so the loading constructor
                // can resolve it.
                data.containerIndices[i] = containerList.IndexOf(container[i]);
            }

            return data;
        }

        public void DestroyContainer(bool failed)
        {
            for (int i = 0; i < container.Length; i++)
            {
                container[i].Destroy(failed);
            }
        }

        /// <summary>
        /// Notifies in three passes: containers first, then each reserved holder with the whole
        /// container array, then the containers again with the callback. Every holder has therefore
        /// handled the cancel before any container runs the callback.
        /// </summary>
        public void OnCancelContract(ContainerObject.ContainerDestroyCallback callback)
        {
            for (int i=0; i<container.Length; i++)
            {
                container[i].OnCancelContract();
            }

            for (int i=0; i<queueHolder.Count; i++)
            {
                queueHolder[i].OnCancelContract(container);
            }

            for (int i = 0; i < container.Length; i++)
            {
                container[i].OnContractCancelled(callback);
            }
        }

        public bool HasContainer(ContainerInstance ci)
        {
            for (int i = 0; i < container.Length; i++)
            {
                if (container[i] == ci) return true;
            }
            return false;
        }

        /// <summary>
        /// Can only clear IsComplete, when some container is no longer placed; setting it is left
        /// to subclasses. The quest log is refreshed either way.
        /// </summary>
        public virtual void CheckForCompletion()
        {
            if (IsComplete)
            {
                for (int i = 0; i < container.Length; i++)
                {
                    if (!container[i].IsPlaced)
                    {
                        this.IsComplete = false;
                        break;
                    }
                }
            }

            QuestLog.UpdateTask(this);
        }

        /// <summary>
        /// True when every reserved holder reports arrival, and also when none are reserved.
        /// </summary>
        public bool HasTransporterArrived()
        {
            for (int i = 0; i < queueHolder.Count; i++)
            {
                if (!queueHolder[i].HasTransporterArrived)
                {
                    return false;
                }
            }
            return true;
        }

        public abstract void ActivateTransporter();

        public virtual void OnDayEnd()
        {
            this.ActiveToday = false;

            for (int i=0; i<container.Length; i++)
            {
                container[i].ArrivedFrom = null;
                container[i].DepartureAt = null;
            }

            // Must run before queueHolder is cleared, since it walks that list.
            DisableTransports(0.0f);

            this.queueHolderBackup = null;
            this.queueHolder.Clear();
        }

        public virtual void OnGameLoaded(IList<Storage> storageList)
        {
        }

        /// <summary>
        /// Reserves queue space for each container in enabled storages of this task's type. It
        /// fills each active holder while CanReserve accepts this task's runtime type, then moves
        /// on. Containers are popped from a stack, so the last array element is placed first.
        /// linkToDeparture chooses whether each container records the holder as ArrivedFrom or
        /// DepartureAt. Containers left over are only logged.
        /// </summary>
        protected void FindQueueHolders(IList<Storage> storageList, bool linkToDeparture)
        {
            Stack<ContainerInstance> tmpStack = new Stack<ContainerInstance>(container);

            System.Type type = GetType();

            // Find queue holder
            for (int i = 0; i < storageList.Count && tmpStack.Count > 0; i++)
            {
                Storage storage = storageList[i];

                if (!storage.enabled) continue;

                if (storage.type != this.storageType) continue;

                for (int k = 0; k < storage.QueueHolder.Count && tmpStack.Count > 0; k++)
                {
                    QueueHolder qh = storage.QueueHolder[k];

                    if (!qh.IsActive) continue;

                    while (tmpStack.Count > 0 && qh.CanReserve(type))
                    {
                        ContainerInstance ci = tmpStack.Pop();

                        // Reserve space for container
                        qh.ReserveSpace(ci);
                        if (!queueHolder.Contains(qh)) queueHolder.Add(qh);
                        if (!linkToDeparture)
                            ci.ArrivedFrom = qh;
                        else
                            ci.DepartureAt = qh;
                    }
                }
            }

            if (queueHolder.Count > 0) transporterName = queueHolder[0].TransportName;
            else transporterName = "???";

            if (tmpStack.Count > 0)
            {
                UnityEngine.Debug.LogWarning("Could not place " + tmpStack.Count + " container in queue");
            }

            // Snapshot of the holders reserved in this call.
            this.queueHolderBackup = queueHolder.ToArray();
        }

        /// <summary>
        /// Staggers shutdown: with delay 0.5 the holders get 0.5, 1.0 and 1.5 seconds in list
        /// order, while delay 0 stops all of them at once.
        /// </summary>
        protected void DisableTransports(float delay)
        {
            float cDelay = delay;
            for (int i = 0; i < queueHolder.Count; i++)
            {
                queueHolder[i].DisableTransports(cDelay, false, false);
                cDelay += delay;
            }

        }

        public void WriteDump(System.Text.StringBuilder sb)
        {
            sb.AppendFormat("  Day: {0}  Storage: {1}", day, storageType.ToString());
            sb.AppendLine();
            sb.Append("    ");
            for (int i=0; i<container.Length; i++)
            {
                sb.Append(container[i].ToString());
                sb.Append(",");
            }
        }

        public static int SortByDay(SubTask a, SubTask b)
        {
            // Unsigned subtraction wraps, and the cast back to int recovers the sign: day 3 minus
            // day 5 gives 4294967294, which becomes -2.
            int d = (int)(a.day - b.day);
            if (d == 0 && a.GetType()!=b.GetType())
            {
                // On the same day, Arrival sorts before other task types; two tasks of the same
                // type compare equal.
                return (a is Arrival) ? -1 : 1;
            }
            return d;
        }

        public bool AllContainerPlaced()
        {
            for (int i = 0; i < container.Length; i++)
            {
                if (!container[i].IsPlaced) return false;
            }
            return true;
        }

        public string GenerateText()
        {
            // Arguments in order: transporter name, progress from the subclass, total container
            // count and the cached container name.
            return LocaMgr.Format(GetTextLocaId(), transporterName, GetProgress(), container.Length, ContainerName);
        }

        protected abstract string GetTextLocaId();
        protected abstract int GetProgress();
        public abstract void Dbg_AutoComplete();

        // Timer
        public void BeginCountdown()
        {
            // Starts only when no countdown is running and the timer is positive; a running
            // countdown is not reset.
            if (!recordTime && timer > 0.0f)
            {
                recordTime = true;
                activeTime = 0.0f;
            }
        }

        /// <summary>
        /// Returns false on the single call where time runs out, clamping activeTime and stopping
        /// the count; otherwise it returns true, including when not counting or when already
        /// complete.
        /// </summary>
        public bool UpdateCountdown()
        {
            if (recordTime && !IsComplete)
            {
                activeTime += UnityEngine.Time.deltaTime;
                this.szCountdown = null;
                QuestLog.UpdateTask(this);

                if (activeTime >= timer)
                {
                    activeTime = timer;
                    recordTime = false;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when no container is damaged.
        /// </summary>
        public bool TestForPreciousCargo()
        {
            for (int i=0; i<container.Length; i++)
            {
                if (container[i].IsDamaged)
                {
                    return false;
                }
            }
            return true;
        }

        void UpdateCountdownText()
        {
            // Example: timer 90 and activeTime 14.6 round 75.4 to 75 seconds, shown as 1:15.
            int remainingSeconds = UnityEngine.Mathf.RoundToInt(timer - activeTime);
            int minutes = remainingSeconds / 60;
            int seconds = remainingSeconds - 60 * minutes;
            szCountdown = string.Format("{0:0}:{1:00}", minutes, seconds);
        }

        public string Countdown
        {
            get
            {
                if (string.IsNullOrEmpty(szCountdown))
                {
                    UpdateCountdownText();
                }

                return szCountdown;
            }
        }

        public UnityEngine.Color CountdownColor
        {
            get
            {
                if (!recordTime) return UnityEngine.Color.white;
                // Elapsed fraction: under half is green, under three quarters yellow, then red;
                // white whenever not counting, including after expiry.
                float s = (activeTime / timer);
                if (s < 0.5f) return UnityEngine.Color.green;
                if (s < 0.75f) return UnityEngine.Color.yellow;
                return UnityEngine.Color.red;
            }
        }

        public void HighlightContainer()
        {
            for (int i = 0; i < container.Length; i++)
            {
                container[i].EnableHighlight();
            }
        }

    }
}
