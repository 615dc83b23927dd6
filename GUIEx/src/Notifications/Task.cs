/*
 * Game-flow notifications: a new day, missing tasks or contracts, vehicle arrivals and departures,
 * and contract aborts with their fines. Each factory builds the text through LocaMgr and adds the
 * entry to Notifier.Instance. Arrival-style entries carry a transform for camera focus. The
 * no-contracts entry carries a click callback, and the new-day entry fades out by itself after 5
 * seconds.
 */
using UnityEngine;

namespace Notifications
{
    public class Task : Base
    {
        #region Public Methods

        public static void CreateNewDay(GUIEx.IGameInterface gameInterface)
        {
            Notifier.Instance.Add(new Task(Type.DEFAULT, LocaMgr.Format("Message.NewDay", gameInterface.Date), 5.0f));
        }
        public static void CreateNoTasks()
        {
            Notifier.Instance.Add(new Task(Type.WARNING, LocaMgr.GetLocaText("Message.NoTasks")));
        }

        public static void CreateNoContracts(NotificationCallback callback)
        {
            // The callback runs when the entry is clicked, after its countdown has started.
            Notifier.Instance.Add(new Task(Type.CRITICAL, LocaMgr.GetLocaText("Message.NoContracts"), callback));
        }

        public static void CreateArrival(Transport transporter, Storage storage)
        {
            // Arrival and departure focus the target storage, while the arrived message focuses
            // the transporter.
            Notifier.Instance.Add(new Task("Message.Arrival", "StorageTarget.{0}", transporter, storage, storage.transform));
        }

        public static void CreateArrived(Transport transporter, Storage storage)
        {
            Notifier.Instance.Add(new Task("Message.Arrived", "StorageAt.{0}", transporter, storage, transporter.transform));
        }

        public static void CreateDeparting(Transport transporter, Storage storage)
        {
            Notifier.Instance.Add(new Task("Message.Departing", "Storage.{0}", transporter, storage, storage.transform));
        }

        public static void CreateAllDone()
        {
            // A display time of 0 gives no timeout, so this behaves like an untimed entry.
            Notifier.Instance.Add(new Task(Type.OK, LocaMgr.GetLocaText("Message.AllDone"), 0.0f));
        }

        public static void CreateAbortTimer(Logic.Contract contract, int fine)
        {
            string message = LocaMgr.Format("Message.AbortTimer",
                contract.ID, fine);

            Notifier.Instance.Add(new Task(Type.CRITICAL, message));
        }

        public static void CreateAbortDamage(Logic.Contract contract, int fine)
        {
            string message = LocaMgr.Format("Message.AbortDamage",
                contract.ID, fine);

            Notifier.Instance.Add(new Task(Type.CRITICAL, message));
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// Only the storage-based constructor sets a transform; other tasks return null and get no
        /// camera focus.
        /// </summary>
        public override Transform Reference
        {
            get
            {
                return this.transform;
            }
        }

        public override NotificationCallback OnNotificationCallback
        {
            get
            {
                return this.callback;
            }
        }

        #endregion Properties

        #region Protected Methods

        protected override string GetMessage()
        {
            return this.message;
        }

        #endregion Protected Methods

        #region Private Methods

        private Task(Type type, string message) : base(type)
        {
            this.message = message;
            this.transform = null;
        }

        private Task(Type type, string message, NotificationCallback callback)
            : base(type)
        {
            this.message = message;
            this.transform = null;
            this.callback = callback;
        }

        private Task(Type type, string message, float displayTime)
            : base(type, displayTime)
        {
            this.message = message;
            this.transform = null;
        }

        /// <summary>
        /// The storage part is looked up under the given prefix with the storage type's name, e.g.
        /// StorageTarget.{0}. It is then inserted into the message along with the transporter's
        /// localized name.
        /// </summary>
        private Task(string messageId, string storagePrefix,
            Transport transporter, Storage storage, Transform transform)
            : base(Type.DEFAULT)
        {
            string storageTarget = LocaMgr.GetLocaText(storagePrefix, storage.type.ToString());

            this.message = LocaMgr.Format(messageId, transporter.LocalizedName,
                storageTarget);

            this.transform = transform;
        }

        #endregion Private Methods

        #region Members

        private readonly string message;
        private readonly Transform transform;
        private readonly NotificationCallback callback;

        #endregion Members
    }
}
