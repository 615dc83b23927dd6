using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The working area of a storage: a box around this transform. Vehicles inside it work with its
/// stack holders and queue holders.
/// </summary>
public class Location : MonoBehaviour
{
    /// <summary>
    /// Size of the area along the local axes, centred on this transform.
    /// </summary>
    public Vector3 areaSize = new Vector3(100f, 50f, 100f);

    /// <summary>
    /// Name of the child of a stack holder that marks it on the ground.
    /// </summary>
    const string STACK_MARKER = "Marker";

    StackHolder[] holders;
    readonly List<StackHolder> activeHolders = new List<StackHolder>();

    /// <summary>
    /// Every holder below this object, queue holders included, found once.
    /// </summary>
    StackHolder[] Holders
    {
        get
        {
            if (holders == null)
                holders = GetComponentsInChildren<StackHolder>(true);
            return holders;
        }
    }

    /// <summary>
    /// The holders in use: enabled, and their storage bought.
    /// </summary>
    public IList<StackHolder> StackHolder
    {
        get
        {
            activeHolders.Clear();
            foreach (StackHolder holder in Holders)
            {
                if (holder.IsActive)
                    activeHolders.Add(holder);
            }
            return activeHolders;
        }
    }

    void Start()
    {
        UpdateStackMarker();
    }

    public bool IsInsideArea(Vector3 position)
    {
        Vector3 local = transform.InverseTransformPoint(position);
        return Mathf.Abs(local.x) <= 0.5f * areaSize.x &&
               Mathf.Abs(local.y) <= 0.5f * areaSize.y &&
               Mathf.Abs(local.z) <= 0.5f * areaSize.z;
    }

    /// <summary>
    /// Shows the ground marker of each holder in use and hides the others.
    /// </summary>
    public void UpdateStackMarker()
    {
        foreach (StackHolder holder in Holders)
        {
            Transform marker = holder.transform.FindChild(STACK_MARKER);
            if (marker != null)
                marker.gameObject.SetActive(holder.IsActive);
        }
    }

    /// <summary>
    /// Sends every transport of the queues away at once, at the end of the day.
    /// </summary>
    public void DeactivateAllTransports()
    {
        foreach (StackHolder holder in Holders)
        {
            QueueHolder queue = holder as QueueHolder;
            if (queue != null)
                queue.Dbg_DisableTransport();
        }
    }
}
