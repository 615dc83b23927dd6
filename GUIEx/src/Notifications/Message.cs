/*
 * Plain text notifications; the four factories differ only in type, which selects the icon, and
 * none has a display time, so each stays until clicked.
 */
namespace Notifications
{
    public class Message : Base
    {
        #region Public Methods

        public static void Create(string message)
        {
            // Notifier.Instance must have been set by the notifier's Awake before any factory is
            // called.
            Notifier.Instance.Add(new Message(Type.DEFAULT, message));
        }

        public static void CreateOk(string message)
        {
            Notifier.Instance.Add(new Message(Type.OK, message));
        }

        public static void CreateWarning(string message)
        {
            Notifier.Instance.Add(new Message(Type.WARNING, message));
        }

        public static void CreateCritical(string message)
        {
            Notifier.Instance.Add(new Message(Type.CRITICAL, message));
        }

        #endregion Public Methods

        #region Protected Methods

        protected override string GetMessage()
        {
            return this.message;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// No display time is passed, so the message has no timeout until selected.
        /// </summary>
        private Message(Type type, string message) : base(type)
        {
            this.message = message;
        }

        #endregion Private Methods

        #region Members

        private readonly string message;

        #endregion Members
    }
}
