/*
 * Tutorial notifications: the text comes from the localization key Tutorial. plus the given id,
 * the TUTOR type gives them the tutor icon, and they stay until clicked.
 */
namespace Notifications
{
    public class Tutor : Base
    {
        #region Public Methods

        public static void Create(string locaId)
        {
            Notifier.Instance.Add(new Tutor(locaId));
        }

        #endregion Public Methods

        #region Protected Methods

        protected override string GetMessage()
        {
            return this.message;
        }

        #endregion Protected Methods

        #region Private Methods

        private Tutor(string locaId) : base(Type.TUTOR)
        {
            this.message = LocaMgr.GetLocaText("Tutorial.{0}", locaId);
        }

        #endregion Private Methods

        #region Members

        private readonly string message;

        #endregion Members
    }
}
