/*
 * Common base for HUD notifications: holds the type that picks the icon, cached text content, the
 * layout size set by Notifier, and a timeout that drives fading and removal. A notification built
 * without a display time stays fully visible until selected, then fades over the last second of a
 * 3-second countdown. One with a display time fades the same way without a click. Subclasses
 * supply the text and may offer a camera target or click callback.
 */
using UnityEngine;

namespace Notifications
{
    public abstract class Base
    {
        #region Delegates

        public delegate void NotificationCallback(Base notification);

        #endregion Delegates

        #region Public Methods

        protected Base(Type type)
        {
            this.NotificationType = type;
            this.timeout          = 0;
            this.autoDisable      = false;
        }

        protected Base(Type type, float displayTime)
        {
            this.NotificationType = type;

            // A display time of zero or less means no timeout, the same as the other constructor;
            // 5 seconds sets timeout to now plus 5.
            if(displayTime > 0.0f)
            {
                this.timeout     = Time.realtimeSinceStartup + displayTime;
                this.autoDisable = true;
            }
            else
            {
                this.timeout     = 0;
                this.autoDisable = false;
            }
        }

        public virtual void OnSelect()
        {
            // Timed notifications ignore selection; for untimed ones a click starts a 3-second
            // countdown, and a repeated click restarts it.
            if(this.autoDisable)
            {
                return;
            }

            this.timeout = Time.realtimeSinceStartup + 3.0f;
        }

        public bool CanBeRemoved()
        {
            // A timeout of zero never expires; otherwise the entry is removable once that time has
            // passed.
            return this.timeout > 0.0f &&
                   this.timeout < Time.realtimeSinceStartup;
        }

        #endregion Public Methods

        #region Properties

        public Type NotificationType { get; private set; }

        public bool HasBeenRead
        {
            get
            {
                // Read means an untimed notification that was clicked, since only OnSelect gives
                // it a timeout.
                return !this.autoDisable && this.timeout > 0.0f;
            }
        }

        public Texture2D CustomIcon { get; protected set; }

        public virtual NotificationCallback OnNotificationCallback
        {
            get
            {
                return null;
            }
        }

        public virtual Transform Reference
        {
            get
            {
                return null;
            }
        }

        public float Alpha
        {
            get
            {
                // Fades linearly over the final second: 2 seconds left gives 1, 0.25 left gives
                // 0.25, and past the timeout 0.
                if(0 >= this.timeout)
                {
                    return 1.0f;
                }

                return Mathf.Clamp01(this.timeout - Time.realtimeSinceStartup);
            }
        }

        public GUIContent Content
        {
            get
            {
                // The content is created once and cached, so the icon Notifier assigns to it
                // persists.
                if(null == this.guiContent)
                {
                    this.guiContent = new GUIContent(this.GetMessage());
                }

                return this.guiContent;
            }
        }

        public Vector2 Size
        {
            get; set;
        }

        #endregion Properties

        #region Protected Methods

        protected abstract string GetMessage();

        #endregion Protected Methods

        #region Members

        private float timeout;
        private readonly bool autoDisable;
        private GUIContent guiContent;

        #endregion Members
    }
}
