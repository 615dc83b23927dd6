using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a registry of on-screen elements so game input can ask whether the pointer is over the
/// HUD. The most recent Awake owns the static instance.
/// </summary>
public class HUDHelper : MonoBehaviour
{
    #region Singleton
    private static HUDHelper instance { get; set; }
    #endregion Singleton

    #region Monobehaviour Methods

    private void Awake()
    {
        instance = this;

        this.hudElements = new List<IHUDElement>();
        this.freeIds     = new Stack<int>();

        this.mouseOverHUD    = false;
        this.disableHUD      = false;
        this.exclusive       = false;
        HUDHelper.discardMouseClick = false;
    }

    private void OnDestroy()
    {
        this.hudElements.Clear();
        this.freeIds.Clear();

        instance = null;
    }

    private void Update()
    {
        if(Input.GetKeyUp(KeyCode.H))
        {
            this.disableHUD = !this.disableHUD;
        }

        Vector2 mousePos = Input.mousePosition;
        // Input.mousePosition counts y from the bottom, while GUI rectangles count from the top,
        // so y is flipped before hit testing. For example, height 1080 and mouse y 100 gives 980.
        mousePos.y = Screen.height - mousePos.y;
        this.mouseOverHUD = false;
        // While the HUD is hidden with the H key, nothing counts as being under the mouse.
        if(!this.disableHUD)
        {
            foreach(IHUDElement hudElement in this.hudElements)
            {
                // Unregistered slots stay in the list as null so that other elements keep their
                // index.
                if(null == hudElement)
                {
                    continue;
                }

                if(hudElement.IsMouseOver(mousePos))
                {
                    this.mouseOverHUD = true;
                    break;
                }
            }
        }
    }

    #endregion Monobehaviour Methods

    #region Interface

    //! Returns a valid ID or zero if element could not be registered
    public static int RegisterHUDElement(IHUDElement element)
    {
        // Stays -1 without an instance, so the returned id is 0.
        int myId = -1;

        if(null != instance)
        {
            // A slot freed by unregistering is reused before the list grows.
            if(instance.freeIds.Count > 0)
            {
                myId = instance.freeIds.Pop();
                instance.hudElements[myId] = element;
            }
            else
            {
                myId = instance.hudElements.Count;
                instance.hudElements.Add(element);
            }
        }

        // Ids are 1-based so that zero can mean failure; slot 0 returns 1.
        return myId + 1;
    }

    //! Clears the element ('element' has to be the same as 'id' provided at the
    //  time of registration or using this function will have undefined
    //  consequences)
    public static void UnregisterHUDElement(IHUDElement element)
    {
        if(null != instance)
        {
            // Looks up by reference. An element registered twice frees only its first slot per
            // call.
            int id = instance.hudElements.IndexOf(element);

            if(id != -1)
            {
                instance.hudElements[id] = null;
                instance.freeIds.Push(id);
            }
        }
    }

    // Property to check if the mouse is over any of the HUD elements
    public static bool IsMouseOverHUD
    {
        get
        {
            if(null != instance)
            {
                return instance.mouseOverHUD;
            }

            return false;
        }
    }

    // Property that indicates if the HUD has been disabled by user
    public static bool DisableHUD
    {
        get
        {
            if(null != instance)
            {
                return instance.disableHUD;
            }

            return false;
        }
    }

    // Puts the HUD into exclusive mode so HUD elements with a higher priority
    // have no input focus
    public static bool Exclusive
    {
        get
        {
            if(null != instance)
            {
                return instance.exclusive;
            }

            return false;
        }
        set
        {
            if(null != instance)
            {
                instance.exclusive = value;
            }
        }
    }

    // Returns true and discards procession of mouse click if there was a button
    // pushed this frame to prevent multiple processing
    public static bool DiscardMouseClick
    {
        get
        {
            // Reading clears the flag, so only the first reader after it was set sees true.
            bool result = HUDHelper.discardMouseClick;
            HUDHelper.discardMouseClick = false;
            return result;
        }
        set
        {
            HUDHelper.discardMouseClick = value;
        }
    }

    #endregion Interface

    #region Members

    private List<IHUDElement> hudElements;
    private Stack<int> freeIds;

    private bool mouseOverHUD;
    private bool disableHUD;
    private bool exclusive;

    private static bool discardMouseClick;

    #endregion Members
}
