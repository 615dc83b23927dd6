/*
 * Keeps the list of HUD notifications and draws them as a stack of buttons at the lower right of a
 * given rect, oldest on top. Add and Clear reset the cached size, so the next DrawGUI runs
 * DoLayout, which drops expired entries, assigns icons and measures each entry. Clicking an entry
 * selects it, runs its callback and focuses the camera on its reference. Notification factories
 * reach the notifier through the static Instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("PlaWi/UI/Notifier")]
public class Notifier : MonoBehaviour
{
    public delegate bool CompareNotification<T>(T notification);

    #region Public Methods

    private void Awake()
    {
        Notifier.Instance = this;

        this.notifications = new List<Notifications.Base>();
        this.currentRect = new Rect();

        this.enabled = false;
        this.size = Vector2.zero;
    }

    public void Add(Notifications.Base notification)
    {
        // The oldest entries go first to make room: with a limit of 6 and 6 entries, index 0 is
        // removed before the new one is appended.
        while(this.notifications.Count >= this.MessageLimit)
        {
            this.notifications.RemoveAt(0);
        }

        this.notifications.Add(notification);
        this.enabled = true;

        this.size = Vector2.zero;

        UISound.Play(this.notifySound);
    }

    public void ClearAll()
    {
        this.notifications.Clear();
    }

    public void Clear<T>(UnityEngine.Object reference, CompareNotification<T> compareNotification) where T : Notifications.Base
    {
        // Walks backwards so that RemoveAt does not shift entries still to be checked.
        for(int i = this.notifications.Count - 1;i >= 0;--i)
        {
            T notification = this.notifications[i] as T;
            if(null == notification)
            {
                continue;
            }

            if(null != compareNotification &&
                !compareNotification(notification))
            {
                continue;
            }

            // A null reference removes every entry of type T that passes the predicate; otherwise
            // only entries whose Reference is that exact object, which for Container and Task must
            // be the Transform.
            if(null == reference || object.ReferenceEquals(notification.Reference, reference))
            {
                this.notifications.RemoveAt(i);
                // The remaining entries are laid out anew, as after Add.
                this.size = Vector2.zero;
            }
        }
    }

    public void DrawGUI(Rect rectMessage, GUIEx.IGameInterface gameInterface)
    {
        if(0 == this.notifications.Count)
        {
            // Nothing shown: no hit area is left where the last entries were.
            this.currentRect = new Rect();
            return;
        }

        Color prev = GUI.color;

        // Sizes are recomputed only after Add or Clear has reset them; otherwise the cached layout
        // is reused.
        if(0 == this.size.x)
        {
            this.DoLayout(rectMessage.width);
        }

        this.currentRect.width = this.size.x;
        this.currentRect.height = this.size.y;
        // The right and bottom edges match rectMessage; e.g. yMax 600 and a total height of 50
        // start the first entry at 550.
        this.currentRect.x = rectMessage.xMax - this.currentRect.width;
        this.currentRect.y = rectMessage.yMax - this.currentRect.height;

        Rect rect = this.currentRect;
        for(int i = 0;i < this.notifications.Count;++i)
        {
            Notifications.Base notification = this.notifications[i];

            // Every entry spans the full area width, with the height DoLayout measured for it.
            rect.height = notification.Size.y;

            // Clicked untimed entries turn grey, and each entry fades through its Alpha.
            Color fontColor = notification.HasBeenRead ? Color.grey : Color.white;
            fontColor.a = notification.Alpha;

            GUI.color = fontColor;
            if(GUI.Button(rect, notification.Content, this.styleNotifications))
            {
                UISound.Play("Click");

                // OnSelect runs first, so a callback sees the entry already counting down.
                notification.OnSelect();

                if(null != notification.OnNotificationCallback)
                {
                    notification.OnNotificationCallback(notification);
                }

                if(null != notification.Reference)
                {
                    gameInterface.FocusCamera(null, notification.Reference.position);
                }
            }

            // Entries stack downwards; e.g. heights 20 and 30 starting at 550 place the second at
            // 570.
            rect.y += rect.height;
        }

        GUI.color = prev;
    }

    public bool Contains(Vector2 position)
    {
        // Uses the area from the last DrawGUI, which is empty after a draw with no entries.
        return this.currentRect.Contains(position);
    }

    #endregion Public Methods

    #region Public Members

    public Texture2D DefaultIcon;
    public Texture2D OkIcon;
    public Texture2D WarningIcon;
    public Texture2D CriticalIcon;
    public Texture2D Tutor;

    /// <summary>
    /// Maximum number of entries kept; Add evicts the oldest beyond it.
    /// </summary>
    public int    MessageLimit = 6;
    public GUIStyle   styleNotifications;
    public Rect CurrentRect
    {
        get { return this.currentRect; }
    }

    public AudioClip notifySound;

    #endregion Public Members

    #region Private Methods

    private void DoLayout(float maxWidth)
    {
        this.size.x = 0;
        this.size.y = 0;

        // The backward loop lets expired entries be removed in place.
        for(int i = this.notifications.Count - 1;i >= 0;--i)
        {
            Notifications.Base notification = this.notifications[i];
            if(notification.CanBeRemoved())
            {
                this.notifications.RemoveAt(i);
                continue;
            }

            GUIContent content = notification.Content;
            // The icon is set once on the cached content and chosen by type; CUSTOM uses the
            // notification's own icon.
            if(null == content.image)
            {
                switch(notification.NotificationType)
                {
                    case Notifications.Type.OK:
                    {
                        content.image = this.OkIcon;
                        break;
                    }
                    case Notifications.Type.WARNING:
                    {
                        content.image = this.WarningIcon;
                        break;
                    }
                    case Notifications.Type.CRITICAL:
                    {
                        content.image = this.CriticalIcon;
                        break;
                    }
                    case Notifications.Type.CUSTOM:
                    {
                        content.image = notification.CustomIcon;
                        break;
                    }
                    case Notifications.Type.TUTOR:
                    {
                        content.image = this.Tutor;
                        break;
                    }
                    default:
                    {
                        content.image = this.DefaultIcon;
                        break;
                    }
                }
            }

            Vector2 size = this.styleNotifications.CalcSize(content);

            // Entries wider than the space inside the padding are narrowed to it, and their height
            // is recomputed for wrapping; e.g. maxWidth 384 with padding 10 caps the width at 374.
            if(size.x > maxWidth - this.styleNotifications.padding.horizontal)
            {
                size.x = maxWidth - this.styleNotifications.padding.horizontal;
                size.y = this.styleNotifications.CalcHeight(content, size.x);
            }

            notification.Size = size;

            // The total width is the widest entry plus the padding added once, and the height is
            // the sum of all entries.
            this.size.x = Mathf.Max(this.size.x, size.x);
            this.size.y += size.y;
        }

        this.size.x += this.styleNotifications.padding.horizontal;
    }
    #endregion Private Methods

    #region Members

    private List<Notifications.Base> notifications;
    private Rect currentRect;

    private Vector2 size = Vector2.zero;

    #endregion Members
    #region Singleton
    public static Notifier Instance { get; private set; }
    #endregion Singleton

}
