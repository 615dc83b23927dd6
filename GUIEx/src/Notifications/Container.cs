/*
 * Critical notifications about a container, holding a reference to it so that clicking the entry
 * focuses the camera on its transform.
 */
using UnityEngine;

namespace Notifications
{
    public class Container : Base
    {
        #region Public Methods

        public static void CreateDamage(ContainerObject container)
        {
            Container notification = new Container(container);
            // The damage text is formatted with the container's condition percent.
            notification.message = LocaMgr.Format("Message.ContainerDamage",
                container.ContainerInstance.ConditionPercent);

            Notifier.Instance.Add(notification);
        }

        public static void CreateBreak(ContainerObject container)
        {
            Container notification = new Container(container);
            notification.message = LocaMgr.Format("Message.ConnectionBroke");

            Notifier.Instance.Add(notification);
        }

        #endregion Public Methods

        #region Properties

        public override Transform Reference
        {
            get
            {
                // Null when no container is held, in which case Notifier skips the camera focus.
                return null != this.container ?
                       this.container.transform :
                       null;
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

        /// <summary>
        /// Private constructor: instances come only from the factories, which set the message and
        /// add the result to Notifier.Instance.
        /// </summary>
        private Container(ContainerObject container) : base(Type.CRITICAL)
        {
            this.container = container;
        }

        #endregion Private Methods

        #region Members

        private string message;
        private readonly ContainerObject container;

        #endregion Members
    }
}
