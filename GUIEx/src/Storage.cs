using System;
using System.Collections.Generic;
using GUIEx;
using UnityEngine;

/// <summary>
/// This class defines a warehouse or a train station. A storage is a combination of StackHolder (where container can be stacked) and QueueHolder (where containers
/// can be put into a queue). They also have their own prefabricated collider (to place the storage) and a name.
/// </summary>
public class Storage : Building, IPurchaseable
{
    /// <summary>
    /// Enables the storage and its linked vehicles, refreshes markers and returns BaseCost as the
    /// purchase price.
    /// </summary>
    int IPurchaseable.OnPurchase(UnityEngine.Object reference)
    {
        enabled = true;
        SetAttachedVehicles(true);
        if( Location != null )
        {
            // Update markers when enabled
            Location.UpdateStackMarker();  
        }
        
        Tutorial.OnTrigger(TutorialTrigger.Purchase, this);

        return BaseCost;
    }
    /***********************************************************************/
    
    /// <summary>
    /// Describes the possible types of a storage object
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Train station (stack only)
        /// </summary>
        Transshipment = 0,
        /// <summary>
        /// Port (queue only)
        /// </summary>
        Port = 1,
        /// <summary>
        /// Train depot (queue only)
        /// </summary>
        TrainDepot = 2,
        /// <summary>
        /// Truck stop (queue only)
        /// </summary>
        TruckStop = 3,
        /// <summary>
        /// Warehouse (stack only)
        /// </summary>
        Warehouse = 4
    }
    static Type[] _types;
    public static Type[] Types
    {
        get
        {
            // Cached once and shared, so callers must not modify the returned array.
            if (_types == null)
            {
                _types = (Type[])System.Enum.GetValues(typeof(Type));
            }
            return _types;
        }
    }

    /// <summary>
    /// Registry of every storage that has run OnAwake, including disabled ones. Entries are removed
    /// in OnDestroy.
    /// </summary>
    static List<Storage> _list = new List<Storage>();    
    /// <summary>
    /// Returns the first registered storage of that type, whether enabled or not, in registration
    /// order.
    /// </summary>
    public static Storage FindStorageOfType(Storage.Type type)
    {
        for (int i = 0; i < _list.Count; ++i)
        {
            if (_list[i].type == type)
                return _list[i];
        }
        return null;
    }

    /// <summary>
    /// Get number of container and number of slots in active storages
    /// </summary>
    /// <param name="numContainer">[Out] number of container</param>
    /// <param name="numSlots">[Out] number of slots</param>
    public static void GetContainerSpace(out int numContainer, out int numSlots)
    {
        // Find all active storages
        numContainer = 0;
        numSlots = 0;
        for (int i = 0; i < _list.Count; ++i)
        {
            if (!_list[i].enabled)
                continue;
            IList<StackHolder> stackHolders = _list[i].StackHolder;
            // Search stack holders
            for (int s = 0; s < stackHolders.Count; ++s)
            {
                if (!stackHolders[s].enabled)
                    continue;                    
                numContainer += stackHolders[s].Count;
                numSlots += stackHolders[s].Capacity;
            }
        }
    }

    public Type type;
    public Texture2D transportIcon, transportIconHover;
    public Texture2D thumbNail;
    public int BaseCost = 10000;
    public int StackCost = 2000;
    public int QueueCost = 1500;
    public AudioSource atmoSound;

    /***********************************************************************/

    /// <summary>
    /// Marker position where vehicles will approach 
    /// </summary>
    Location location;
    /// <summary>
    /// Array of all stack holders on this object
    /// </summary>
    StackHolder[] stackHolder;
    /// <summary>
    /// Array of all queue holders on this object
    /// </summary>
    QueueHolder[] queueHolder;
    /// <summary>
    /// Linked vehicle control component, if storage was purchased those vehicles will be enabled
    /// </summary>
    public VehicleControl[] linkedVehicles = new VehicleControl[0];

    /***********************************************************************/

    public override string ToString() => string.Format("{0} [{1}]", name, type);
    public Location Location => location;
    public IList<StackHolder> StackHolder => stackHolder;
    /// <summary>
    /// queueHolder is filled in OnAwake and is null before then.
    /// </summary>
    public bool HasQueue => queueHolder.Length > 0;
    public IList<QueueHolder> QueueHolder => queueHolder;

    protected override void OnAwake()
    {
        _list.Add(this);

        // Get location component and all stack and queue holders on this object
        location = GetComponent<Location>();
        List<StackHolder> tempStackHolder = new List<StackHolder>();
        List<QueueHolder> tempQueueHolder = new List<QueueHolder>();
        // Inactive children are included, so holders that are not yet purchased are found too.
        // QueueHolder derives from StackHolder and is split out below.
        var children = GetComponentsInChildren<StackHolder>(true);        
        // Save data is matched by array index, so this name order must stay stable between saving
        // and loading. string.CompareTo puts "Stack10" before "Stack2".
        Array.Sort(children, SortByName);        
        for (int i = 0; i < children.Length; ++i)
        {
            if (children[i] is QueueHolder )
                tempQueueHolder.Add(children[i] as QueueHolder);
            else
                tempStackHolder.Add(children[i]);
        }        
        stackHolder = tempStackHolder.ToArray();
        queueHolder = tempQueueHolder.ToArray();

        // Attach handler
        for (int s = 0; s < stackHolder.Length; ++s)
            stackHolder[s].OnContentChanged += OnContentChanged;

        objectConnection = GetComponent<ObjectConnection>();

        // Initialize the info
        OnContentChanged(null);
        description.Invalidate();

        // Linked vehicles start in step with the storage's enabled state.
        SetAttachedVehicles(enabled);

        if (atmoSound != null)
        {
            atmoSound.enabled = enabled;
            // Sound volume comes from the "VolumeFX" preference, which defaults to 1.
            atmoSound.volume = PlayerPrefs.GetFloat("VolumeFX", 1.0f);
        }
    }

    protected override BaseWindow OnClick(IGameInterface gameInterface) => 
        new GUIEx.StorageWindow(this, gameInterface);
    protected override bool IsEnabled => enabled;
    /// <summary>
    /// canAfford is refreshed only in OnDayBegin, so it stays false until the first day begins.
    /// </summary>
    protected override bool IsButtonVisible => canAfford || enabled;
    
    int SortByName(StackHolder a, StackHolder b) => a.name.CompareTo(b.name);

    ObjectConnection objectConnection;
    void OnEnable()
    {
        if (objectConnection != null)
            objectConnection.SetEnabled(true);
        description.Invalidate();

        if (atmoSound != null)
        {
            atmoSound.enabled = true;
            atmoSound.Play();
        }
    }
    void OnDisable()
    {
        if (objectConnection != null)
            objectConnection.SetEnabled(false);
        description.Invalidate();

        if (atmoSound != null)
        {
            atmoSound.Stop();
            atmoSound.enabled = false;
        }
    }
    void OnDestroy()
    {
        _list.Remove(this);
        // Unsubscribes so destroyed storages don't stay referenced by their holders.
        for (int s = 0; s < stackHolder.Length; ++s)
            stackHolder[s].OnContentChanged -= OnContentChanged;
    }

    public void SetAttachedVehicles(bool active)
    {
        foreach (var connectedVehicle in linkedVehicles)
        {
            // Every entry must be non-null, or SetActive throws.
            connectedVehicle.gameObject.SetActive(active);
        }
    }

    bool canAfford;
    public void OnDayBegin(IGameInterface gameInterface)
    {
        canAfford = gameInterface.CanAfford(BaseCost);        
    }
    public void OnDayEnd()
    {
        // Unlocks every holder for the next day, then deactivates transports.
        for (int s = 0; s < stackHolder.Length; ++s)
            stackHolder[s].OnDayEnd();
        for (int q = 0; q < queueHolder.Length; ++q)
            queueHolder[q].OnDayEnd();

        if( location != null )
            location.DeactivateAllTransports();
    }

    void OnContentChanged(StackHolder stackHolder)
    {        
        int s = 0;
        for (int h = 0; h < this.stackHolder.Length; ++h)
        {
            if (this.stackHolder[h].enabled)
                ++s;
        }
        // Any content change in any stack holder invalidates the description.
        description.Invalidate();
    }

    public bool CanPurchaseStack()
    {
        // True while at least one stack holder is still disabled, meaning not yet purchased.
        for( int s = 0; s < stackHolder.Length; ++s)
        {
            if (!stackHolder[s].enabled)
                return true;
        }        
        return false;
    }
    public bool CanPurchaseQueue()
    {
        for (int d = 0; d < queueHolder.Length; ++d)
        {
            if (!queueHolder[d].enabled)
                return true;
        }
        return false;
    }

    public void OnGameLoaded(ref SaveGameData.SStorage data, bool placeContainer)
    {
        // enabled is set before the holders, so vehicles and sounds match the saved state.
        enabled = data.enabled;
        SetAttachedVehicles(enabled);        
        for (int i = 0; i < queueHolder.Length; ++i)
        {
            // data.queue and data.stackHolder are indexed by holder position and must have at
            // least as many entries as there are holders, or this throws.
            queueHolder[i].OnGameLoaded(ref data.queue[i], placeContainer);
        }        
        for (int i = 0; i < stackHolder.Length; ++i)
        {
            stackHolder[i].OnGameLoaded(ref data.stackHolder[i], placeContainer);
        }
    }

    public void OnGameSave(ref SaveGameData.SStorage data)
    {
        data.enabled = enabled;
        // Arrays are sized to the current holders so that loading can index them in the same
        // sorted order.
        data.queue = new SaveGameData.SStackHolder[queueHolder.Length];
        for (int i = 0; i < queueHolder.Length; ++i)
        {
            queueHolder[i].OnGameSave(ref data.queue[i]);
        }
        data.stackHolder = new SaveGameData.SStackHolder[stackHolder.Length];
        for (int i = 0; i < stackHolder.Length; ++i)
        {
            stackHolder[i].OnGameSave(ref data.stackHolder[i]);
        }
    }
}
