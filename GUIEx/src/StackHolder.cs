using UnityEngine;

/// <summary>
/// StackHolder defines a 3D grid where containerss can be stored and taken out again
/// </summary>
public class StackHolder : MonoBehaviour, IPurchaseable
{
    /// <summary>
    /// Enables the holder and returns its price to the purchase system. Cost reads
    /// ParentStorage.StackCost, so a parent Storage must exist even though the marker update below
    /// is skipped without one.
    /// </summary>
    int IPurchaseable.OnPurchase(Object reference)
    {
        // On an active GameObject, setting enabled runs OnEnable at once, so content-changed
        // listeners have already fired before the marker is updated.
        enabled = true;
        if( ParentStorage != null && ParentStorage.Location != null )
        {
            // Update marker when enabled
            ParentStorage.Location.UpdateStackMarker();
        }

        Tutorial.OnTrigger(TutorialTrigger.Purchase, this);

        return Cost;
    }

    /// <summary>
    /// The grid width
    /// </summary>
    public int width;
    /// <summary>
    /// The grid height
    /// </summary>
    public int height;
    /// <summary>
    /// The grid length
    /// </summary>
    public int length;
    /// <summary>
    /// Spacing between containers in x (width) and z (length) direction, the height is determined by container object
    /// </summary>
    public Vector2 spacing;
    /// <summary>
    /// Height offset
    /// </summary>
    public float heightOffset;
    /// <summary>
    /// Spacing between containers in height
    /// </summary>
    public float heightSpacing;
    /// <summary>
    /// Whether height is automatically determined by removing previous or each placed container has its own slot
    /// </summary>
    public bool fixedSlots;

    //used container type
    public Container container;

    private Storage parentStorage;
    /// <summary>
    /// Indexed [x, y, z], with y as the height layer. A null entry is an empty slot, and
    /// numContainerInstances must always equal the number of non-null entries.
    /// </summary>
    private Logic.ContainerInstance[,,] containerInstances;
    private int numContainerInstances;    

    #region Event Handling
    public delegate void ContentChanged(StackHolder stackHolder);
    /// <summary>
    /// Raised for every holder in the game, after the per-instance OnContentChanged.
    /// </summary>
    public static ContentChanged OnGlobalContentChanged;
    public ContentChanged OnContentChanged;
    #endregion

    /// <summary>
    /// -1 means the layer has not been looked up yet. NameToLayer also returns -1 for an unknown
    /// layer name, so a missing "Rack" layer is looked up again on every call.
    /// </summary>
    static int layer = -1;
    public static int Layer { get { if (layer == -1) layer = LayerMask.NameToLayer("Rack"); return layer; } }
    public static int MaskLayer { get { return 1 << Layer; } }
    public virtual int Cost => ParentStorage.StackCost;

    /// <summary>
    /// Found lazily and cached. If no Storage is found, the search is repeated on each access.
    /// </summary>
    public Storage ParentStorage
    {
        get
        {
            if( null == parentStorage)
                parentStorage = ToolFunctions.GetComponentInParent<Storage>(transform);
            return parentStorage;
        }
    }

    /// <summary>
    /// Every slot counts, whatever the stacking mode. For example, a 4 x 3 x 2 grid has 24 slots.
    /// </summary>
    public int Capacity => width * height * length;
    public int Count => numContainerInstances;
    /// <summary>
    /// Ignores isLocked, so this can be true while Put and FindEmpty refuse.
    /// </summary>
    public bool HasSpace => Capacity > Count;
    public bool IsActive => enabled && ParentStorage != null && ParentStorage.enabled;
    public bool IsStorageActive => ParentStorage != null && ParentStorage.enabled;

    /// <summary>
    /// Set in Awake and null before it runs.
    /// </summary>
    Transform myTransform;
    /// <summary>
    /// Get the cached transform, we can't use Unity's transform property because that doesn't work outside the main thread
    /// </summary>
    public Transform Transform => myTransform;

    public override string ToString() => string.Format("{0} [{1}]", name, ParentStorage);

    Transform[,,] customTransform;
    void Awake()
    {
        // The grid is sized once here. Changing width, height or length later does not resize it,
        // and indices beyond the original size throw.
        containerInstances = new Logic.ContainerInstance[width, height, length];
        // Create the custom transform grid on Awake
        InitCustomTransform();
        // Cache the transform
        myTransform = GetComponent<Transform>();
        numContainerInstances = 0;
        isLocked = false;
        objectConnection = GetComponent<ObjectConnection>();
    }

    /// <summary>
    /// Without a ContainerPosition component, customTransform stays null and every slot uses the
    /// regular grid. Entries outside the grid are dropped, slots without an entry stay null, and
    /// for duplicate coordinates the last entry wins.
    /// </summary>
    void InitCustomTransform()
    {
        ContainerPosition containerPosition = GetComponent<ContainerPosition>();
        if (null == containerPosition)
            return;
        customTransform = new Transform[width, height, length];
        for (int c = 0; c < containerPosition.customTransform.Length; c++)
        {
            int x = containerPosition.customTransform[c].x;
            int y = containerPosition.customTransform[c].y;
            int z = containerPosition.customTransform[c].z;
            if (IsValidPosition(x, y, z))
            {
                customTransform[x, y, z] = containerPosition.customTransform[c].parent;
            }
        }
    }

    ObjectConnection objectConnection;
    void OnEnable()
    {
        if (objectConnection != null)
            objectConnection.SetEnabled(true);
        NotifyDelegates();
    }
    void OnDisable()
    {
        if (objectConnection != null)
            objectConnection.SetEnabled(false);
        NotifyDelegates();
    }
    void OnDestroy() { }

    /// <summary>
    /// Cleared only in Awake and OnDayEnd here, and protected so subclasses can set it. While set,
    /// FindEmpty, Put, Remove(x, y, z) and GetFreeHeightAt refuse.
    /// </summary>
    protected bool isLocked;
    public virtual void OnDayEnd()
    {
        isLocked = false;
    }
    
    /// <summary>
    /// Check if x, y, z is located at a valid spot
    /// </summary>
    public bool IsValidPosition(int x, int y, int z) => 
        x >= 0 && x < width && y >= 0 && y < height && z >= 0 && z < length;

    /// <summary>
    /// Check if a container instance is located here
    /// </summary>
    public bool Contains(Logic.ContainerInstance ci)
    {
        // Compares references only. Passing null matches any empty slot.
        for (int z = 0; z < length; ++z)
        {
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    if (ReferenceEquals(containerInstances[x, y, z], ci))
                        return true;                        
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Finds an empty space
    /// </summary>
    public bool FindEmpty(out int ix, out int iy, out int iz)
    {
        if (!isLocked)
        {
            // y is the outer loop, so the lowest layer is filled first, then z, then x. In a 2 x 2
            // x 2 grid the order is (0,0,0), (1,0,0), (0,0,1), (1,0,1), then layer 1.
            for (int y = 0; y < height; ++y)
            {
                for (int z = 0; z < length; ++z)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        if(containerInstances[x, y, z] == null)
                        {
                            ix = x;
                            iy = y;
                            iz = z;
                            return true;
                        }
                    }
                }
            }
        }
        else
            Debug.LogWarning("FindEmpty: " + this + " is locked");
        // All three outputs are -1 when the grid is full or locked.
        ix = iy = iz = -1;
        return false;
    }

    /// <summary>
    /// Finds the grid position of the specified container instance
    /// </summary>
    public bool Find(Logic.ContainerInstance ci, out int ix, out int iy, out int iz)
    {
        for (int y = 0; y < height; ++y)
        {
            for (int z = 0; z < length; ++z)
            {
                for (int x = 0; x < width; ++x)
                {
                    if (ReferenceEquals(containerInstances[x, y, z], ci))
                    {
                        ix = x;
                        iy = y;
                        iz = z;
                        return true;
                    }
                }
            }
        }        
        ix = iy = iz = -1;
        return false;
    }

    /// <summary>
    /// Place containre instance at specified position
    /// </summary>
    public bool Put(Logic.ContainerInstance ci, int x, int y, int z)
    {
        if (isLocked)
        {
            Debug.LogWarning("Put: " + ci + " on " + this + ", is locked");
            return false;
        }

        // There is no bounds check, so the coordinates must satisfy IsValidPosition or an
        // IndexOutOfRangeException is thrown.
        if (containerInstances[x, y, z] != null)
        {
            Debug.LogWarning(string.Format("Error, already container at {0},{1},{2}", x, y, z));
            return false;
        }
        int ix, iy, iz;
        // This also rejects a null ci, because Find(null) matches the empty target slot itself.
        if( Find(ci, out ix, out iy, out iz) )
        {
            Debug.LogWarning("Container " + ci + " already in " + this);
            return false;
        }
        // Slots below are not checked, so the caller chooses a valid y, for example via
        // GetFreeHeightAt.
        containerInstances[x, y, z] = ci;
        ++numContainerInstances;

        // The custom transform may be null for a slot without a ContainerPosition entry.
        Transform t = customTransform != null ? customTransform[x, y, z] : null;
        ci.SetStackHolder(this, x, y, z, t);

        // Listeners are notified after the grid and count are updated, so they see the new state.
        NotifyDelegates();

        return true;
    }

    /// <summary>
    /// Remove the container instance at given slot
    /// </summary>
    /// <param name="container">container to remove</param>
    public bool Remove(Logic.ContainerInstance container)
    {
        // Returns false when the instance is not here. The lock is checked only in the coordinate
        // overload.
        int ix, iy, iz;
        if (!Find(container, out ix, out iy, out iz))
            return false;

        return Remove(ix, iy, iz);
    }
    
    /// <summary>
    /// Remove the container instance at given slot
    /// </summary>
    /// <param name="x">x-position of the grid</param>
    /// <param name="y">y-position of the grid</param>
    /// <param name="z">z-position of the grid</param>
    public bool Remove(int x, int y, int z)
    {
        if (isLocked)
        {
            Debug.LogWarning("Remove: " + containerInstances[x, y, z] + " from " + this + ", is locked");
            return false;
        }

        if (containerInstances[x, y, z] == null)
        {
            Debug.LogWarning(string.Format("Error, no container at {0},{1},{2}", x, y, z));
            return false;
        }
        // Remove and "shift" all container instances that are above the removed container one slot down.
        Logic.ContainerInstance ci = containerInstances[x, y, z];
        containerInstances[x, y, z] = null;
        --numContainerInstances;

        // The removed instance is detached (no holder, indices -1) before the column is changed.
        ci.SetStackHolder(null, -1, -1, -1, null);

        for (int t = y; t < height - 1; ++t)
        {
            if (containerInstances[x, t+1, z] != null)
            {
                containerInstances[x, t, z] = containerInstances[x, t + 1, z];
                containerInstances[x, t + 1, z] = null;

                Transform ct = customTransform != null ? customTransform[x, t, z] : null;
                containerInstances[x, t, z].SetStackHolder(this, x, t, z, ct);
            }
        }
        NotifyDelegates();
        return true;
    }

    /// <summary>
    /// Remove all container instances
    /// </summary>
    public void RemoveAll()
    {
		if(containerInstances != null){ //no need to remove if they are empty
			for (int y = 0; y< height; ++y)
	        {
				for (int z = 0; z<length; ++z)
				{
					for (int x = 0; x<width; ++x)    
					{
						if(containerInstances[x,y,z] != null)
						{
							containerInstances[x,y,z] = null;						
						}
					}
				}
			}
		}
		// The count is reset and listeners are notified even when the grid was never allocated.
		numContainerInstances = 0;
        NotifyDelegates();
    }

	/// <summary>
	/// Set all container instances as visible or invisible
    /// This prevents Unity's slow update of inactive Components
	/// </summary>
    public void SetVisible(bool visible)
    {
		if(containerInstances == null)
			return;
		
        for (int y = 0; y < height; ++y)
        {
            for (int z = 0; z < length; ++z)
            {
                for (int x = 0; x<width; ++x)    
                {
					if(containerInstances[x,y,z] != null)
						containerInstances[x,y,z].SetVisible(visible);
				}
			}		
		}
	}	

    /// <summary>
    /// The per-instance handler runs before the global one.
    /// </summary>
    void NotifyDelegates()
    {
        if (OnContentChanged != null)
            OnContentChanged(this);

        if (OnGlobalContentChanged != null)
            OnGlobalContentChanged(this);
    }

    /// <summary>
    /// Get the container instance at specified grid position.
    /// </summary>
    /// <param name="x">x-position of grid</param>
    /// <param name="y">y-position of grid</param>
    /// <param name="z">z-position of grid</param>
    /// <returns></returns>
    public Logic.ContainerInstance GetAt(int x, int y, int z)
    {
        return containerInstances[x, y, z];
    }

    /// <summary>
    /// Enable or disable physics of container objects
    /// </summary>
    /// <param name="enabled">whether to enable physics</param>
    public void SetPhysics(bool enabled)
    {
        for (int y = 0; y < height; ++y)
        {
            for (int z = 0; z < length; ++z)
            {
                for (int x = 0; x<width; ++x)    
                {
                    if(containerInstances[x,y,z] != null)
                        containerInstances[x,y,z].SetPhysics(enabled);
                }
            }
        }
    }

    /// <summary>
    /// Get the position of the lowest free slot at specified x,z position
    /// </summary>
    /// <param name="x">Horizontal index of the stack</param>
    /// <param name="z">Depth index of the stack</param>
    /// <returns>If the slot has free space, return the height of the free slot, -1 otherwise</returns>
    int GetFreeHeightAt(int x, int z)
    {
        // Returns -1 when the holder is locked or the column is full.
        int result = -1;
        if( !isLocked )
        {
            // Find lowest empty slot, scanning from top to bottom
            for (int y = height-1; y >= 0; --y)
            {
                // The scan keeps overwriting result while moving down, so it ends with the lowest
                // empty y. For column [A, empty, C] it returns 1.
                if (containerInstances[x, y, z] == null)
                {
                    result = y;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Trace a position and figure out which stack the position is pointed at and where that stack is located
    /// </summary>
    /// <param name="position">Vector3 containing the position to trace</param>
    /// <param name="offset">[Out] Vector3 containing where the stack is located. Undefined if the function returns false</param>
    /// <param name="name">[Out] Receives the name of the slot</param>
    /// <returns>returns whether the position is pointed at a stack</returns>
    public bool Trace(Vector3 position, out Vector4 offset, out string name)
    {
        // container must be assigned, because slot pitch derives from its size.
        Vector3 csize = container.size;

        int x, z;
        if (customTransform != null)
        {
            // This is a special case for heavily customized containers that are not part of a grid
            for (int iz = 0; iz < length; ++iz)
            {
                for (int ix = 0; ix < width; ++ix)
                {
                    // A slot without its own transform lies on the grid.
                    Vector3 localPosition = customTransform[ix, 0, iz] != null
                        ? customTransform[ix, 0, iz].InverseTransformPoint(position)
                        : myTransform.InverseTransformPoint(position) - GetLocalPosition(ix, 0, iz);
                    // Normalized by container size. With csize.x = 6 and local x = 2.5, the value
                    // is 0.42, which is inside the half-size window.
                    float normalizedX = localPosition.x / csize.x;
                    float normalizedZ = localPosition.z / csize.z;
                    // Check if this position is within 0.5 distance from center of the slot position
                    if (normalizedX >= -.5f && normalizedX <= .5f && normalizedZ >= -.5f && normalizedZ <= .5f)
                    {
                        // Found the matching position
                        x = ix;
                        z = iz;
                        if (IsValidPosition(x, 0, z))
                        {
                            int y = GetFreeHeightAt(x, z);
                            if (y != -1)
                            {
                                Vector3 slotLocalPosition = GetLocalPosition(x, y, z);
                                // For a custom slot GetLocalPosition is zero, so offset is that
                                // slot transform's world origin; a slot without one is on the grid.
                                offset = customTransform[x, y, z] != null ? customTransform[x, y, z].TransformPoint(slotLocalPosition) : myTransform.TransformPoint(slotLocalPosition);
                                name = string.Format("{0}: [{1},{2},{3}]", ParentStorage.description.Name, x, y, z);

                                return true;
                            }
                        }
                    }
                }
            }
        }
        else if (myTransform != null)
        {
            // Turn the position into a local position for faster calculation
            position = myTransform.InverseTransformPoint(position);
            // Slot centers sit at multiples of the pitch, so rounding picks the nearest column.
            // With csize.x 2.5 and spacing.x 0.5, local x 7.2 gives 7.2 / 3 = 2.4, which is column
            // 2.
            x = Mathf.RoundToInt(position.x / (csize.x + spacing.x));
            z = Mathf.RoundToInt(position.z / (csize.z + spacing.y));

            if (IsValidPosition(x, 0, z))
            {
                int y = GetFreeHeightAt(x, z);
                if (y != -1)
                {
                    Vector3 localPosition = GetLocalPosition(x, y, z);
                    offset = myTransform.TransformPoint(localPosition);
                    name = string.Format("{0}: [{1},{2},{3}]", ParentStorage.description.Name, x, y, z);

                    return true;
                }
            }
        }
        // offset is zero and name is empty whenever no free slot is hit.
        offset = Vector4.zero;
        name = string.Empty;
        return false;
    }

    /// <summary>
    /// Translate a given position into a slot in a StackHolder, also consider the height of the stack (true if fixedSlots=false)
    /// </summary>
    /// <param name="position">position to translate into stack slot</param>
    /// <param name="x">[Out] The horizontal index of the slot</param>
    /// <param name="y">[Out] The height of the slot</param>
    /// <param name="z">[Out] The depth index of the slot</param>
    /// <returns>whether or not the position fits into a slot in the StackHolder</returns>
    public bool GetFreeStackPosition(Vector3 position, out int x, out int y, out int z)
    {
        if (!GetStackPosition(position, out x, out y, out z))
            return false;            

        // Auto determine height position
        if (!fixedSlots)
        {            
            int height = GetFreeHeightAt(x, z);
            if (height != -1)
                y = height;
        }
        return true;
    }

    public void GetNearestFreeStackPosition(Vector3 position, out int x, out int y, out int z)
    {
        // The outputs stay -1 when every slot is occupied.
        x = y = z = -1;
        bool valid = false;
        float minDist = float.MaxValue;
        for (int iy = 0; iy < height; ++iy)
        {
            for (int iz = 0; iz < length; ++iz)
            {
                for (int ix = 0; ix < width; ++ix)
                {
                    if (containerInstances[ix, iy, iz] != null)
                        continue;

                    Vector3 slotPosition;
                    if (customTransform != null && customTransform[ix, iy, iz] != null)
                    {                        
                        // use custom transform position if the slot has one defined
                        slotPosition = customTransform[ix, iy, iz].position;
                        slotPosition -= position;
                    }
                    else
                    {                     
                        // Uses Unity's transform property rather than the cached one, so this is
                        // main-thread only.
                        Vector3 localPosition = base.transform.TransformPoint(GetLocalPosition(ix, iy, iz));
                        slotPosition = localPosition - position;
                    }

                    // Compares squared distances, which avoids a square root. With strict
                    // less-than, the first slot in y, z, x order wins a tie.
                    if (slotPosition.sqrMagnitude < minDist)
                    {
                        x = ix;
                        y = iy;
                        z = iz;
                        minDist = slotPosition.sqrMagnitude;
                        valid = true;
                    }
                }
            }
        }

        // Auto determine height position
        if (valid && !fixedSlots)
        {
            // The chosen slot may then move to the lowest free y in its column, which can be
            // farther from position.
            int height = GetFreeHeightAt(x, z);
            if (height != -1)
                y = height;
        }
    }

    /// <summary>
    /// Translate a given position into a slot in a StackHolder, without considering the height, so a y value of 0 would return a slot on the lower floor
    /// </summary>
    /// <param name="position">position to translate into stack slot</param>
    /// <param name="x">[Out] The horizontal index of the slot</param>
    /// <param name="y">[Out] The height of the slot</param>
    /// <param name="z">[Out] The depth index of the slot</param>
    /// <returns>whether or not the position fits into a slot in the StackHolder</returns>
    public bool GetStackPosition(Vector3 position, out int x, out int y, out int z)
    {
        Vector3 csize = container.size;                
        if (customTransform != null)
        {
            // This is a special case for heavily customized containers that are not part of a grid
            for (int iy = 0; iy < height; ++iy)
            {
                for (int iz = 0; iz < length; ++iz)
                {
                    for (int ix = 0; ix < width; ++ix)
                    {
                        // A slot without its own transform is found on the grid below.
                        if (null == customTransform[ix, iy, iz])
                            continue;
                        Vector3 localPosition = customTransform[ix, iy, iz].InverseTransformPoint(position);
                        x = Mathf.RoundToInt(localPosition.x / csize.x);
                        y = Mathf.FloorToInt(localPosition.y / csize.y);
                        z = Mathf.RoundToInt(localPosition.z / csize.z);
                        if( IsValidPosition(x, y, z) )
                        {
                            x = ix;
                            y = iy;
                            z = iz;
                            return true;
                        }
                    }
                }
            }
        }

        // Turn the position into a local position for faster calculation
        position = myTransform.InverseTransformPoint(position);            
        x = Mathf.RoundToInt(position.x / (csize.x + spacing.x));
        // heightOffset is removed first. With csize.y 2.6, heightSpacing 0.1 and heightOffset 0.2,
        // local y 5.6 gives 5.4 / 2.7 = 2.
        y = Mathf.RoundToInt((position.y - heightOffset) / (csize.y + heightSpacing));
        z = Mathf.RoundToInt(position.z / (csize.z + spacing.y));
        return IsValidPosition(x, y, z);
    }

    /// <summary>
    /// Awake does not run in edit mode for this component, so there customTransform is null and the
    /// regular grid is drawn.
    /// </summary>
    void OnDrawGizmos()
    {
        if (null == ParentStorage || !ParentStorage.enabled )
            return;

        Matrix4x4 oldMatrix = Gizmos.matrix;
        Gizmos.color = enabled ? Color.green : Color.black;
        Vector3 csize = container.size;
        for (int iz = 0; iz < length; ++iz)
        {
            for (int iy = 0; iy < height; ++iy)
            {
                for (int ix = 0; ix < width; ++ix)
                {                    
                    if (customTransform != null && null != customTransform[ix, iy, iz])
                    {
                        Gizmos.matrix = customTransform[ix, iy, iz].localToWorldMatrix;
                        // Slot positions are floor centers, so the box is raised by half the
                        // container height.
                        Gizmos.DrawWireCube(Vector3.up * 0.5f * csize.y, csize);
                    }
                    else
                    {
                        Vector3 position = GetLocalPosition(ix, iy, iz);
                        position.y += 0.5f * csize.y;
                        Gizmos.matrix = Matrix4x4.TRS(base.transform.position, base.transform.rotation, Vector3.one);
                        Gizmos.DrawWireCube(position, csize);
                    }
                }
            }
        }
        // Restores the matrix changed per slot so later gizmos are unaffected.
        Gizmos.matrix = oldMatrix;
    }

    /// <summary>
    /// Get the the local position of the given slot. (position is floor center point)
    /// </summary>
    public Vector3 GetLocalPosition(int x, int y, int z)
    {
        // A slot with a custom transform is placed at that transform's own origin. Otherwise, with
        // csize (2.5, 2.6, 6), spacing (0.5, 1), heightOffset 0.2 and heightSpacing 0.1, slot
        // (2,1,3) is at (6, 2.9, 21).
        if (customTransform == null || null == customTransform[x, y, z] )
        {
            Vector3 csize = container.size;
            return new Vector3((csize.x + spacing.x) * x, heightOffset + (csize.y + heightSpacing) * y, (csize.z + spacing.y) * z);
        }
        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Get the world transform (position and rotation) of the specified slot
    /// </summary>
    public void GetWorldTransform(int x, int y, int z, out Vector3 position, out Quaternion rotation)
    {
        Vector3 localPosition = GetLocalPosition(x, y, z);
        if (customTransform != null && customTransform[x, y, z] != null )
        {            
            position = customTransform[x, y, z].TransformPoint(localPosition);
            rotation = customTransform[x, y, z].rotation;
        }
        else
        {            
            position = myTransform.TransformPoint(localPosition);
            rotation = myTransform.rotation;
        }

    }

    /// <summary>
    /// Loading takes two passes. Without placeContainer the grid is cleared and the enabled state
    /// restored. With it, the saved containers are put back.
    /// </summary>
    public virtual void OnGameLoaded(ref SaveGameData.SStackHolder data, bool placeContainer)
    {
        if (!placeContainer)
        {
            RemoveAll();        
            // Changing enabled runs OnEnable or OnDisable, which notify listeners.
            enabled = data.enabled;        
        }
        else
        {
            for (int i = 0; i < data.content.Length; ++i)
            {
                Logic.ContainerInstance ci = Logic.ContainerInstance.Find(data.content[i].contractId, data.content[i].contractIndex);
                // Containers whose contract can't be found are skipped silently. Put failures such
                // as a lock or an occupied slot are only logged.
                if (ci != null)
                {
                    Put(ci, data.content[i].x, data.content[i].y, data.content[i].z);
                }
            }
        }
    }

    public virtual void OnGameSave(ref SaveGameData.SStackHolder data)
    {
        data.enabled = enabled;        
        // Sized from the count, which relies on the count matching the occupied slots. An empty
        // holder saves a zero-length array, not null.
        data.content = new SaveGameData.SStackContent[numContainerInstances];
        if (numContainerInstances > 0)
        {
            int index = 0;
            // Saved in y, z, x order, so lower layers are put back first when loading.
            for (int y = 0; y < height; ++y)
            {
                for (int z = 0; z < length; ++z)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        if (containerInstances[x, y, z] != null)
                        {
                            data.content[index] = new SaveGameData.SStackContent();
                            data.content[index].contractId = containerInstances[x, y, z].ContractId;
                            data.content[index].contractIndex = containerInstances[x, y, z].ContractIndex;
                            data.content[index].x = x;
                            data.content[index].y = y;
                            data.content[index].z = z;
                            ++index;
                        }
                    }
                }
            }
        }
    }
}
