/*
 * Draws the main game HUD each frame: date and cash bars with their menu, next-day and contracts
 * buttons, the vehicle and building rollout menus, notifications, quest log and a mouse tooltip.
 * An open options window replaces all of it until it closes. Finance, contracts and options
 * windows live in fields and are dropped once closed or once their Draw returns false. The
 * component and its rollout menus register with HUDHelper, which hit-tests the date bar, the cash
 * bar and the notification area.
 */
using UnityEngine;

public class MainUI : MonoBehaviour, IHUDElement
{
    #region Constants

    public const int DEPTH_DEFAULT  = 3;
    public const int DEPTH_WINDOW   = 2;
    public const int DEPTH_TUTORIAL = 1;
    public const int DEPTH_TOPMOST  = 0;

    #endregion Constants

    #region Public Methods

    private void Awake()
    {
        // The inspector-set rollout menus are gathered into one array so registration and
        // collapsing can loop over them.
        this.rolloutMenus   = new GUIEx.RolloutMenu[]{ this.rolloutVehicles, this.rolloutBuildings };
        // Starting at Invalid makes the first ShowTopbars call see a change and set the next-day
        // tooltip, unless the game itself reports Invalid.
        this.prevDayState   = Main.DayState.Invalid;
        this.notifier       = this.GetComponent<Notifier>();
        this.questLog       = this.GetComponent<QuestLog>();
    }

    private void Start()
    {
        // Registering in Start, after the scene's Awake calls, finds HUDHelper's registry ready
        // when both load with the scene; the returned ids are not kept because unregistering goes
        // by reference.
        HUDHelper.RegisterHUDElement(this);

        foreach(GUIEx.RolloutMenu menu in this.rolloutMenus)
        {
            HUDHelper.RegisterHUDElement(menu);
        }
    }

    private void OnDestroy()
    {
        HUDHelper.UnregisterHUDElement(this);

        foreach(GUIEx.RolloutMenu menu in this.rolloutMenus)
        {
            HUDHelper.UnregisterHUDElement(menu);
        }
    }

    #region Finance win

    public void CreateFinance(GUIEx.IGameInterface gameInterface,
        System.Collections.Generic.IList<Logic.Contract> contracts, long startMoney)
    {
        // Only one finance window exists at a time; an open one is closed before the new one
        // replaces it.
        if(null != this.financeWindow)
        {
            this.financeWindow.Close();
            this.financeWindow = null;
        }

        this.financeWindow = new GUIEx.Finance(startMoney,
            gameInterface, contracts, "Text.Finance");
    }

    public bool DrawFinance()
    {
        // Returns true while the window is still open; a false Draw result means it closed, so the
        // reference is dropped.
        if(this.financeWindow != null &&
            !this.financeWindow.Draw())
        {
            this.financeWindow = null;
        }

        return null != this.financeWindow;
    }

    #endregion Finance win

    #region GameUI

    public void DrawGameUI(bool enabled, GUIEx.IGameInterface gameInterface)
    {
        // While the options window is open it is the only thing drawn; the frame it reports closed
        // is also skipped, and the HUD returns the next frame.
        if(null != this.optionsWindow)
        {
            if(!this.optionsWindow.Draw())
            {
                this.optionsWindow = null;
            }

            return;
        }

        ShowTopbars(gameInterface, enabled);

        GUI.enabled = !HUDHelper.Exclusive && enabled;

        float x = 0,
               y = Screen.height;

        // Disabling the HUD forces every rollout menu collapsed.
        for(int i = 0;i < this.rolloutMenus.Length;++i)
        {
            if(!enabled)
            {
                this.rolloutMenus[i].IsCollapsed = true;
            }
        }

        // Menus sit side by side from the left edge, each at x advanced by the previous menu's
        // width; the final x is the space they use.
        this.rolloutVehicles.Draw(enabled, gameInterface, x, y, VehicleControl.List);
        x += this.rolloutVehicles.Width;

        this.rolloutBuildings.Draw(enabled, gameInterface, x, y, gameInterface.Buildings);
        x += this.rolloutBuildings.Width;

        if(null != this.contractOverview &&
            !this.contractOverview.Draw())
        {
            this.contractOverview = null;
        }

        // The notification area is a fraction of screen width, e.g. 0.2 of 1920 gives 384, capped
        // by the space the menus leave, so menus 1700 wide leave 220. Its zero height is fine
        // because Notifier places entries from the rect's right and bottom edges.
        Rect event_loc = new Rect(0, 0, Screen.width*eventLogWidth, 0.0f);

        //Make sure there is enough space for everything
        event_loc.width = Mathf.Min(event_loc.width, Screen.width - x);

        ToolFunctions.SetAnchor(ref event_loc, TextAnchor.LowerRight);

        this.notifier.DrawGUI(event_loc, gameInterface);

        questLog.DrawGUI(gameInterface, rectCash);

        ShowTooltip();
    }

    /// <summary>
    /// Reduced HUD with only notifications, quest log and tooltip; rectCash keeps whatever
    /// ShowTopbars last set, as the top bars are not drawn here.
    /// </summary>
    public void DrawVehicleUI(GUIEx.IGameInterface gameInterface)
    {
        GUI.enabled = !HUDHelper.Exclusive;
        
        Rect event_loc = new Rect(0, 0, Screen.width*eventLogWidth, 0.0f);
        ToolFunctions.SetAnchor(ref event_loc, TextAnchor.LowerRight);

        this.notifier.DrawGUI(event_loc, gameInterface);

        questLog.DrawGUI(gameInterface, rectCash);

        ShowTooltip();
    }

    #endregion GameUI

    #region Game Options

    /// <summary>
    /// Works as a toggle: an open contracts overview is closed, otherwise a new one shows the
    /// active contracts.
    /// </summary>
    public void OpenContracts(GUIEx.IGameInterface gameInterface)
    {
        if(null != this.contractOverview)
        {
            CloseContracts();
        }
        else
        {
            this.contractOverview =
                new GUIEx.ContractsOverview(gameInterface, gameInterface.ActiveContracts,
                "Text.ActiveContracts");
        }
    }

    public void CloseContracts()
    {
        if(null != this.contractOverview)
        {
            this.contractOverview.Close();
            this.contractOverview = null;
        }
    }

    #endregion Game Options

    public void SetNewDay(string text)
    {
        this.notifier.ClearAll();
    }

    #endregion Public Methods

    #region Public Members

    public GUIStyle styleDate;
    public GUIStyle styleCash;

    public GUIEx.UIButton buttonNextDay;
    public GUIEx.UIButton buttonContracts;
    

    public GUIEx.UIButton buttonMenu;
    public GUIEx.RolloutMenu rolloutVehicles;
    public GUIEx.RolloutMenu rolloutBuildings;
    GUIEx.RolloutMenu[] rolloutMenus;
    #endregion Public Members

    #region Private Methods

    /// <summary>
    /// Hit test for HUDHelper, using the date and cash rects from the last ShowTopbars call and the
    /// notifier's last drawn area.
    /// </summary>
    bool IHUDElement.IsMouseOver(Vector2 position)
    {
        return this.rectDate.Contains(position) ||
               this.rectCash.Contains(position) ||
               this.notifier.Contains(position);
    }

    private void ShowTopbars(GUIEx.IGameInterface gameInterface, bool drawButtons)
    {
        GUI.enabled = !HUDHelper.Exclusive;
        
        //GameDate/Instruction parsing
        this.rectDate = new Rect(0, 0, this.styleDate.fixedWidth, this.styleDate.fixedHeight);
        ToolFunctions.SetAnchor(ref this.rectDate, TextAnchor.UpperLeft);
        GUI.Box(this.rectDate, gameInterface.Date, this.styleDate);
        
        //Cash
        this.rectCash = new Rect(0, 0, this.styleCash.fixedWidth, this.styleCash.fixedHeight);
        ToolFunctions.SetAnchor(ref this.rectCash, TextAnchor.UpperRight);

        // Negative cash is shown in red; the colour is reset to white after the box so later
        // controls are not tinted.
        if(gameInterface.IsCashNegative)
        {
            GUI.contentColor = Color.red;
        }
        else
        {
            GUI.contentColor = Color.white;
        }

        GUI.Box(this.rectCash, gameInterface.Cash, this.styleCash);
        GUI.contentColor = Color.white;

        if(drawButtons)
        {
            // The menu button is disabled while an options window exists, so only one is ever
            // created.
            GUI.enabled = !HUDHelper.Exclusive && null == this.optionsWindow;

            this.buttonMenu.SetAnchor(TextAnchor.MiddleLeft, this.rectDate, 8.0f, 0.0f);
            if(this.buttonMenu.Draw())
            {
                this.optionsWindow = new GUIEx.OptionsWindow(gameInterface);
            }

            // Next day is allowed only when the day state is Ok and exclusive mode is off.
            GUI.enabled = !HUDHelper.Exclusive && gameInterface.DayState == Main.DayState.Ok;

            // The next-day tooltip changes only when the day state changes: cleared for Ok,
            // otherwise set to the localized text for that state.
            if(this.prevDayState != gameInterface.DayState)
            {
                if(gameInterface.DayState == Main.DayState.Ok)
                {
                    this.buttonNextDay.SetOverrideTooltip(null);
                }
                else
                {
                    this.buttonNextDay.SetOverrideTooltip(LocaMgr.GetLocaText("DayState.{0}", gameInterface.DayState));
                }

                this.prevDayState = gameInterface.DayState;
            }

            this.buttonNextDay.SetAnchor(TextAnchor.MiddleRight, this.rectDate, -6.0f, 0.0f);
            if(this.buttonNextDay.Draw())
            {
                UISound.Play("ChangeDay");
                gameInterface.ChangeDay();
            }

            GUI.enabled = !HUDHelper.Exclusive && gameInterface.ActiveContracts.Count > 0;

            this.buttonContracts.SetAnchor(TextAnchor.MiddleLeft, this.rectCash, 6.0f, 0.0f);
            if(this.buttonContracts.Draw())
            {
                gameInterface.ShowContracts();
            }
        }
    }

    private static void ShowTooltip()
    {
        if(!HUDHelper.Exclusive)
        {
            ShowTooltip(ToolFunctions.ScreenRect);
        }
    }

    private static void ShowTooltip(Rect bounds)
    {
        if((null == Event.current) || (Event.current.type != EventType.Repaint))
        {
            return;
        }

        if(!string.IsNullOrEmpty(GUI.tooltip))
        {
            if(null == MainUI.styleTooltip)
            {
                MainUI.styleTooltip = GUI.skin.GetStyle("_tooltip");
            }

            // The tooltip is measured again only when its text differs from the last one shown.
            if(GUI.tooltip != lastTooltip)
            {
                GUIContent content = new GUIContent(GUI.tooltip);
                Vector2 size = MainUI.styleTooltip.CalcSize(content);

                MainUI.rectToolTip.width = size.x;
                MainUI.rectToolTip.height = size.y;

                MainUI.lastTooltip = GUI.tooltip;
            }

            // The box sits below and to the right of the mouse by half its own height, e.g. 10
            // pixels for a 20-pixel-tall tooltip, then KeepInScreenRect fits it to bounds.
            MainUI.rectToolTip.x = Event.current.mousePosition.x + 0.5f * MainUI.rectToolTip.height;
            MainUI.rectToolTip.y = Event.current.mousePosition.y + 0.5f * MainUI.rectToolTip.height;

            ToolFunctions.KeepInScreenRect(ref MainUI.rectToolTip, bounds);

            //Preserve Color
            Color col = GUI.color;
            GUI.color = Color.white;
            GUI.enabled = true;
            GUI.Box(MainUI.rectToolTip, GUI.tooltip, MainUI.styleTooltip);
            // Clearing GUI.tooltip leaves no text for a later call in the same frame; GUI.color is
            // restored, but GUI.enabled stays true.
            GUI.tooltip = null;
            //Restore Color
            GUI.color = col;
        }
    }

    #endregion Private Methods

    #region Members
    public float eventLogWidth = 0.2f;
    
    private GUIEx.ContractsOverview contractOverview;
    private GUIEx.Finance financeWindow;
    private GUIEx.OptionsWindow optionsWindow;

    private Rect rectDate;
    private Rect rectCash;
    private Main.DayState prevDayState;
    private Notifier notifier;
    private QuestLog questLog;

    private static string lastTooltip = string.Empty;
    private static Rect rectToolTip = new Rect();
    private static GUIStyle styleTooltip;
    #endregion Members
}
